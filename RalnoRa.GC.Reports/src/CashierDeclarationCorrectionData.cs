/*
 * Row type for a cashier declaration correction listing. Each property becomes a column headed by
 * a localized text: the session and cashier, the original and corrected amounts, who made the
 * change and when, the payment group, type and currency, and the reason.
 */
using System;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    public class CashierDeclarationCorrectionData
    {
        [DisplayNameLocalized(46935 /*Identificador de Sesión*/)]
        public int SessionId { get; set; }

        [DisplayNameLocalized(46408 /*Nombre cuenta cajero*/)]
        public string AccountName { get; set; }

        [DisplayNameLocalized(35103 /*Fecha*/)]
        public DateTime CorrectedDate { get; set; }

        [DisplayNameLocalized(32044 /*Usuario*/)]
        public string CorrectedUser { get; set; }

        /// <summary>
        /// Both amount columns refer to the Currency property through a string literal rather than
        /// nameof, so renaming Currency means editing these two attributes as well.
        /// </summary>
        [DisplayNameLocalized(46958 /*Cantidad Original*/)]
        [AmountWithCurrencyFieldCellTemplate("Currency")]
        public decimal OriginalAmount { get; set; }

        [DisplayNameLocalized(46959 /*Cantidad Corregida*/)]
        [AmountWithCurrencyFieldCellTemplate("Currency")]
        public decimal CorrectedAmount { get; set; }

        [DisplayNameLocalized(46960 /*Agrupador de Pago*/)]
        public string PaymentGroup { get; set; }

        [DisplayNameLocalized(30571 /*Medio de Pago*/)]
        public string PaymentType { get; set; }

        [DisplayNameLocalized(30584 /*Divisa*/)]
        public string Currency { get; set; }

        [DisplayNameLocalized(46947 /*Razón de Corrección*/)]
        public string CorrectionReason { get; set; }
    }
}
