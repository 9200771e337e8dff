/*
 * Plain data holding a card id and a decimal total value.
 */
namespace RalnoRa.Entities.XDPay.DataTypes
{
    public class BlockCardData
    {
        public string CardId { get; set; }

        public decimal TotalValue { get; set; }

        public BlockCardData()
        {
        }
    }
}
