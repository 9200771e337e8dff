/*
 * Defines the row type of a customer account report and a per-customer summary holder. The
 * attributes on CustomerAccountData set the localized column headers, widths, amount formatting,
 * entity links and sensitive-data display used when the rows are shown. CustomerAccountSummary
 * carries no attributes or logic; it only pairs a customer entity with a balance and due amounts
 * split into buckets.
 */
using System;
using System.ComponentModel;

using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31526)]
    public class CustomerAccountData
    {
        [DisplayNameLocalized(35213)]
        public int Id { get; set; }

        [DisplayNameLocalized(35216)]
        [ColumnWidth(80)]
        public DateTime RegisterDate { get; set; }

        [DisplayNameLocalized(35217)]
        [ColumnWidth(80)]
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// The link cell is built from the DocAcronym, SerieId and DocNumber properties by name,
        /// and nameof keeps those references in step if the properties are renamed.
        /// </summary>
        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate(nameof(DocAcronym), DocTypeField.Id, nameof(SerieId), nameof(DocNumber))]
        public string DocShotName { get; set; }

        [DisplayNameLocalized(35220)]
        [BrowsableFlags(BrowsableFlagTypes.Grid)]
        public int InternalNumber { get; set; }

        [DisplayNameLocalized(32071)]
        public string DocReference { get; set; }

        [DisplayNameLocalized(35221)]
        [ColumnWidth(150)]
        public string Description { get; set; }

        [DisplayNameLocalized(35227)]
        [AmountCellTemplate()]
        public decimal MovementDebt { get; set; }

        [DisplayNameLocalized(35228)]
        [AmountCellTemplate()]
        public decimal MovementCredit { get; set; }

        [DisplayNameLocalized(35229)]
        [AmountCellTemplate()]
        public decimal BalanceDebt { get; set; }

        [DisplayNameLocalized(35230)]
        [AmountCellTemplate()]
        public decimal BalanceCredit { get; set; }

        [DisplayNameLocalized(35269)]
        [ColumnWidth(50)]
        public string DocAcronym { get; set; }

        [DisplayNameLocalized(35218)]
        [ColumnWidth(50)]
        [EntityLinkCellTemplate(typeof(XConfigDocumentsSeriesBE))]
        public int SerieId { get; set; }

        [DisplayNameLocalized(35219)]
        [ColumnWidth(70)]
        public int DocNumber { get; set; }

        [DisplayNameLocalized(35270)]
        [AmountCellTemplate()]
        public decimal DueValue { get; set; }

        [DisplayNameLocalized(35242)]
        public decimal CurrencyRate { get; set; }

        [DisplayNameLocalized(35271)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        public int CloseUserId { get; set; }

        [DisplayNameLocalized(35272)]
        public DateTime SyncStamp { get; set; }

        /// <summary>
        /// The cell shows CustomerKeyId through the sensitive-data template, which matches
        /// Entity.KeyId to this row's CustomerKeyId; it also links to the entity and is sorted
        /// directly.
        /// </summary>
        [DisplayNameLocalized(31913)]
        [EntityType(typeof(Entity), nameof(CustomerKeyId), true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.SortDirect)]
        [SensitiveDataCellTemplate(typeof(Entity), nameof(Entity.KeyId), nameof(CustomerKeyId))]
        public string CustomerKeyId { get; set; }

        /// <summary>
        /// The name is shown through the same template, keyed by CustomerKeyId but showing
        /// Entity.Name, so the key and the name are handled the same way.
        /// </summary>
        [DisplayNameLocalized(31914)]
        [SensitiveDataCellTemplate(typeof(Entity), nameof(Entity.Name), nameof(CustomerKeyId))]
        public string CustomerName { get; set; }

        /// <summary>
        /// Computed on every read and has no setter, so row mapping cannot assign it; with Total
        /// 100 and TotalHoldingTaxes 5 it returns 105.
        /// </summary>
        [DisplayNameLocalized(40067)]
        [AmountCellTemplate()]
        public decimal TotalDocument => Total + TotalHoldingTaxes;

        [DisplayNameLocalized(40068)]
        [AmountCellTemplate()]
        public decimal TotalHoldingTaxes { get; set; }

        [DisplayNameLocalized(35222)]
        [AmountCellTemplate()]
        public decimal Total { get; set; }

        /// <summary>
        /// The amount is shown with the currency found in this row's CurrencyId property, unlike
        /// the other amounts, which use AmountCellTemplate with no currency field.
        /// </summary>
        [DisplayNameLocalized(42938)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        [BrowsableFlags(BrowsableFlagTypes.ColumnSelection)]
        public decimal FinancialDiscount { get; set; }

        [DisplayNameLocalized(35239)]
        public string Type { get; set; }

        [DisplayNameLocalized(35240)]
        [EntityLinkCellTemplate(typeof(DocumentCurrencyBE))]
        public int CurrencyId { get; set; }

        [DisplayNameLocalized(35241)]
        [EntityLinkCellTemplate(typeof(XConfigDocumentsTypesBE))]
        public int DocumentTypeId { get; set; }

        /// <summary>
        /// Carries no display name, unlike every other property of this class.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Grid)]
        public int DocumentId { get; set; }
    }

    public class CustomerAccountSummary
    {
        public Entity Customer { get; set; }
        public decimal Balance { get; set; }
        public decimal Unexpired { get; set; }
        public decimal Due0To30Days { get; set; }
        public decimal Due30To60Days { get; set; }
        public decimal Due60To90Days { get; set; }
        public decimal DueMore90Days { get; set; }
    }
}
