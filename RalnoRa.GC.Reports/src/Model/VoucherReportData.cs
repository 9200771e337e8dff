/*
 * Holds one row of a voucher report: document keys, dates, amounts, currency and state flags, plus
 * the Voucher entity. Attributes give each property its localized caption and cell template. Two
 * read-only properties are derived from the others: DocHolder builds the document label from the
 * type key in the global document type list and the series and number, and AvailableValue
 * subtracts the spent amount from the total.
 */
using System;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    public class VoucherReportData
    {
        #region Properties

        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.NeverMerge | BrowsableFlagTypes.NeverSerialize)]
        public Guid DocGuid { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.NeverMerge | BrowsableFlagTypes.NeverSerialize)]
        public int DocTypeId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.NeverMerge | BrowsableFlagTypes.NeverSerialize)]
        public int DocSerieId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.NeverMerge | BrowsableFlagTypes.NeverSerialize)]
        public int DocNumber { get; set; }

        /// <summary>
        /// The link template receives the names of the type, series and number properties, which
        /// together identify the document.
        /// </summary>
        [DisplayNameLocalized(32029)]
        [EntityLinkCellTemplate("DocTypeId", DocTypeField.DocType, "DocSerieId", "DocNumber")]
        public string DocHolder
        {
            get
            {
                // FirstOrDefault returns null when DocTypeId is not in the global document type
                // list, and the type key is then left empty. Example: type key "FT", series 2, number 15
                // gives "FT 2/15".
                return GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == DocTypeId)?.KeyId + " " + DocSerieId + "/" + DocNumber;
            }
        }

        [DisplayNameLocalized(33460)]
        public DateTime CreationDate { get; set; }

        [DisplayNameLocalized(37364)]
        public DateTime UsageDate { get; set; }

        [DisplayNameLocalized(37363)]
        public DateTime ExpirationDate { get; set; }

        [DisplayNameLocalized(37365)]
        [AmountCellTemplate]
        public decimal TotalValue { get; set; }

        [DisplayNameLocalized(37366)]
        [AmountCellTemplate]
        public decimal SpentValue{ get; set; }

        [DisplayNameLocalized(37367)]
        [AmountCellTemplate]
        public decimal AvailableValue
        {
            get
            {
                // Worked example: total 50 and spent 20 give 30; nothing bounds the result, so
                // spending more than the total gives a negative amount.
                return TotalValue - SpentValue;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.NeverMerge | BrowsableFlagTypes.NeverSerialize)]
        public int CurrencyId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.NeverMerge | BrowsableFlagTypes.NeverSerialize)]
        public decimal CurrencyRate { get; set; }

        [DisplayNameLocalized(37369)]
        public bool Expired { get; set; }

        [DisplayNameLocalized(30791)]
        public bool Deleted { get; set; }

        /// <summary>
        /// Keeps the entity the row was built from, next to the copied fields.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.NeverMerge | BrowsableFlagTypes.NeverSerialize)]
        public Entities.Voucher VoucherData { get; set; }

        #endregion
    }
}
