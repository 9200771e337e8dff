/*
 * Plain data pairing a card value with its currency.
 */
namespace RalnoRa.Entities.XDPay.DataTypes
{
    public class ChargeData
    {
        public decimal CardValue { get; set; }

        public string Currency { get; set; }

        public ChargeData()
        {
        }
    }
}
