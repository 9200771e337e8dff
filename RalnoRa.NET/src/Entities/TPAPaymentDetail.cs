namespace RalnoRa.Entities
{
    using System;

    /// <summary>
    /// A payment made on a payment terminal (table TPAPaymentDetail), with the receipts the
    /// terminal printed.
    /// </summary>
    public class TPAPaymentDetail
    {
        public Guid Guid { get; set; }
        public int DocumentTypeId { get; set; }
        public int DocumentSerieId { get; set; }
        public int DocumentNumber { get; set; }
        public int PaymentTypeId { get; set; }
        public DateTime DeferredDate { get; set; }
        public decimal Amount { get; set; }
        public string PaymentIdentification { get; set; }
        public string MerchantReceipt { get; set; }
        public string CustomerReceipt { get; set; }
    }
}
