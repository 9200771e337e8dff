/*
 * Defines a plain row type for a payment-details report: each property becomes a column, with its
 * heading taken from the translation id in DisplayNameLocalized and its cell look set by the
 * template attributes. Browsable(false) hides the numeric ids from view while the link templates
 * still read them.
 */
using System;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Framework;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;
using System.ComponentModel;

namespace RalnoRa.GC.Reports.Model
{
    public class GlobalPaymentDetailsData
    {
        /// <summary>
        /// The link cell resolves the document from the DocumentTypeId, SerieId and Number columns
        /// of the same row.
        /// </summary>
        [DisplayNameLocalized(32029)]
        [EntityLinkCellTemplate("DocumentTypeId", DocTypeField.Id, "SerieId", "Number")]
        public string DocumentIdentifier { get; set; }

        [Browsable(false)]
        public int DocumentTypeId { get; set; }

        [DisplayNameLocalized(30977)]
        public string DocumentTypeDescription { get; set; }

        [DisplayNameLocalized(31129)]
        public int SerieId { get; set; }

        [DisplayNameLocalized(32026)]
        public int Number { get; set; }

        /// <summary>
        /// Both the key and the name use sensitive-data templates keyed by this row's EntityKeyId.
        /// </summary>
        [DisplayNameLocalized(30007)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "EntityKeyId")]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(31914)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityDescription { get; set; }

        [DisplayNameLocalized(30543)]
        [DateCellTemplate]
        public DateTime Date { get; set; }

        [DisplayNameLocalized(36935)]
        [AmountCellTemplate(true)]
        public decimal Total { get; set; }

        [Browsable(false)]
        public int PaymentTypeId { get; set; }

        /// <summary>
        /// The link for the payment type uses the hidden PaymentTypeId.
        /// </summary>
        [DisplayNameLocalized(30571)]
        [EntityLinkCellTemplate(typeof(PaymentTypeBE),"PaymentTypeId")]
        public string PaymentTypeDescription { get; set; }

        [DisplayNameLocalized(31267)]
        public string BankKeyId { get; set; }

        [DisplayNameLocalized(31266)]
        public string BankDescription { get; set; }

        [DisplayNameLocalized(38082)]
        public string AccountNumber { get; set; }

        [DisplayNameLocalized(38083)]
        public string CheckSequenceNumber { get; set; }

        [DisplayNameLocalized(34624)]
        [AmountCellTemplate(true)]
        public decimal Amount { get; set; }

        /// <summary>
        /// Nullable, so a payment without a deferred date carries no value here.
        /// </summary>
        [DisplayNameLocalized(32054)]
        [DateCellTemplate]
        public DateTime? DeferredDate { get; set; }

        [DisplayNameLocalized(30696)]
        public string Observation { get; set; }
    }
}
