/*
 * Holds one payment's net amount, currency id and rate, payment type id and mechanism text, and
 * its own Guid, plus a DocumentGuid that names a document.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ReceiptPaymentDetailBE
    {
        public int CurrencyId { get; set; }
        public decimal CurrencyRate { get; set; }
        public Guid DocumentGuid { get; set; }
        public Guid Guid { get; set; }
        public decimal NetAmount { get; set; }
        public string PaymentMechanism { get; set; }
        public int PaymentTypeId { get; set; }
    }
}
