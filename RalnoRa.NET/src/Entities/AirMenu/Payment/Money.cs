/*
 * Payment method with the name "money" and an empty Clear.
 */
namespace RalnoRa.Entities.AirMenu.Payment
{
    public class Money : AirMenuPayment
    {
        public Money() : base("money")
        {

        }

        public override void Clear()
        {

        }
    }
}
