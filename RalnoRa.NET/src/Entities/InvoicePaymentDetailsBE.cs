/*
 * One payment line of an invoice: the payment type and mechanism, the amount and its currency with
 * the rate, the document type, series and number it belongs to, and optional details for bank,
 * MBWay, Guita, voucher or TPA payments. PaymentType() finds the type by id in the payment types
 * loaded in memory.
 */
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
        public PaymentBankDetail PaymentBankDetail { get; set; }
        public PaymentMBWayDetail PaymentMBWayDetail { get; set; }
        public PaymentGuitaDetail PaymentGuitaDetail { get; set; }
        public VoucherPaymentDetail VoucherPaymentDetail { get; set; }

        /// <summary>
        /// The payment type of the line, from the loaded payment types.
        /// </summary>
        public PaymentTypeBE PaymentType()
        {
            // Gives null when the global list is not loaded or holds no type with this id; the
            // list is searched again on each call.
            return GlobalVars.GlobalListPaymentType?.FirstOrDefault(x => x.Id == this.PaymentTypeId);
        }
        public TPAPaymentDetail TPAPaymentDetail { get; set; }
    }
}
