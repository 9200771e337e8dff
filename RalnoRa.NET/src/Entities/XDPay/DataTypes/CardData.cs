/*
 * Plain data describing one card: id, active flag, card and entity descriptions, minimum amount
 * and currency.
 */
namespace RalnoRa.Entities.XDPay.DataTypes
{

    public class CardData
    {
        public string CardId { get; set; }

        public bool CardIsActive { get; set; }

        public string CardDescription { get; set; }

        public string EntityDescription { get; set; }

        public decimal MinimumAmount { get; set; }

        public string Currency { get; set; }

        public CardData()
        {
        }
    }
}
