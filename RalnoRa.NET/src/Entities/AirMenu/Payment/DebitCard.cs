/*
 * Payment method with the name "debitCard" and an empty Clear.
 */
namespace RalnoRa.Entities.AirMenu.Payment
{
    public class DebitCard : AirMenuPayment
    {
        public DebitCard() : base("debitCard")
        {

        }

        public override void Clear()
        {

        }
    }
}
