namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class InvoicePaymentDetailsBE
    {
        public Guid ChildGuid { get; set; }
        public int CurrencyId { get; set; }
        public decimal CurrencyRate { get; set; }
        public int DocumentTypeId { get; set; }
        public int Id { get; set; }
        public int InvoiceNumber { get; set; }
        public bool IsChange { get; set; }
        public bool IsCheckingAccount { get; set; }
        public string PaymentMechanism { get; set; }
        public int PaymentTypeId { get; set; }
        public int SerieId { get; set; }
        public decimal Total { get; set; }
    }
}
