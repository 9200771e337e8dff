/*
 * Describes one document row of the cashier transactions accountancy view, on top of the amount
 * fields shared through GlobalAccountancyDataBase. It holds the date, document short name, type
 * key, serie and number, the entity key with its VAT number and name, and a hidden document id.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Reports.Accountancy;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation("CsvCashierTransactions")]
    public class GlobalAccountancyData : GlobalAccountancyDataBase
    {
        [DisplayNameLocalized("OrderDateColumnName")]
        public Date Date { get; set; }

        /// <summary>
        /// The short name cell links to the ItemTransactionDocument identified by this row's
        /// DocumentGuid.
        /// </summary>
        [DisplayNameLocalized("TransactionDocDocShotName")]
        [EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        public string DocShotName { get; set; }

        [DisplayNameLocalized("ItemTransactionTypeColumnName")]
        public string DocumentkeyId { get; set; }

        [DisplayNameLocalized("DocumentsBodysSerieColumnName")]
        public int SerieId { get; set; }

        [DisplayNameLocalized("TransactionDocNumber")]
        public int Number { get; set; }

        [DisplayNameLocalized("ReportAccountancyIdentificationColumn")]
        [EntityLinkCellTemplate(typeof(Entity), null)]
        public string EntityKeyId { get; set; }

        /// <summary>
        /// The VAT and name cells use the sensitive-data template for the Entity found through
        /// EntityKeyId.
        /// </summary>
        [DisplayNameLocalized("VatNumber")]
        [SensitiveDataCellTemplate(typeof(Entity), nameof(RalnoRa.Entities.Entity.Vat), "EntityKeyId")]
        public string EntityVat { get; set; }

        [DisplayNameLocalized("DesignationColumnName")]
        [SensitiveDataCellTemplate(typeof(Entity), nameof(RalnoRa.Entities.Entity.Name), "EntityKeyId")]
        public string EntityName { get; set; }

        /// <summary>
        /// Flagged as internal; it carries the document id that the short-name link needs.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.IsInternal)]
        public Guid DocumentGuid { get; set; }
    }
}
