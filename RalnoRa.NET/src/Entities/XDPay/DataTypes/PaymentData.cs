/*
 * Holds one XDPay payment: card, document and transaction ids, description, method, amount and
 * currency, the user's VAT number and email, and a refundable flag.
 */
namespace RalnoRa.Entities.XDPay.DataTypes
{
    public class PaymentData
    {
        public string CardId { get; set; }
        public string CommonDocumentId { get; set; }
        public string TransactionId { get; set; }
        public string Description { get; set; }
        public string PaymentMethod { get; set; }
        public decimal TotalAmount { get; set; }
        public string Currency { get; set; }
        public string UserVAT { get; set; }
        public string UserEmail { get; set; }
        public bool IsRefundable { get; set; }
    }
}
