/*
 * Defines one row of a free-detail sales report. Each public property becomes a grid column, and
 * its attributes give the localized caption, width, cell template and entity links. The amount
 * columns name CurrencyId through nameof, so every row shows its money in its own currency. The
 * entity and user columns use sensitive-data templates keyed by EntityKeyId or CreationUserId.
 * Three trailing properties are hidden and serve only as keys.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(37322)]
    public class XDFreeDetailSalesData
    {
        /// <summary>
        /// The link uses TypeKeyId and the Guid property to reach the document. nameof keeps the
        /// TypeKeyId reference valid if that property is renamed.
        /// </summary>
        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate(nameof(TypeKeyId), DocTypeField.Guid, "Guid")]
        public string DocShortName { get; set; }

        /// <summary>
        /// Series links to the document-series entity by its integer value.
        /// </summary>
        [DisplayNameLocalized(35047), ColumnWidth(50)]
        [EntityLinkCellTemplate(typeof(Entities.XConfigDocumentsSeriesBE))]
        public int Series { get; set; }
        
        [DisplayNameLocalized(35044), ColumnWidth(50)]
        public string TypeKeyId { get; set; }
        
        [DisplayNameLocalized(35046), ColumnWidth(50)]
        public int Number { get; set; }
        
        /// <summary>
        /// EntityType ties the item key to ItemBE, so the cell can resolve and link to the item.
        /// </summary>
        [EntityType(typeof(Entities.ItemBE), nameof(ItemKeyId))]
        [EntityLinkCellTemplate(typeof(Entities.ItemBE))]
        [DisplayNameLocalized(35088), ColumnWidth(80)]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(35089), ColumnWidth(150)]
        public string ItemDescription { get; set; }

        [QuantityCellTemplate]
        [DisplayNameLocalized(35093), ColumnWidth(60)]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Each amount template reads CurrencyId by name from the same row. Renaming or removing
        /// CurrencyId breaks every amount column.
        /// </summary>
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        [DisplayNameLocalized(35097), ColumnWidth(80)]
        public decimal NetPrice { get; set; }

        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        [DisplayNameLocalized(35094), ColumnWidth(80)]
        public decimal RetailPrice { get; set; }

        /// <summary>
        /// Discount is a string, while DiscountPercent1 to 3 are decimals; all four use the
        /// percentage template.
        /// </summary>
        [PercentageCellTemplate]
        [DisplayNameLocalized(35096), ColumnWidth(60)]
        public string Discount { get; set; }

        [PercentageCellTemplate]
        [DisplayNameLocalized(35245), ColumnWidth(60)]
        public decimal DiscountPercent1 { get; set; }

        [PercentageCellTemplate]
        [DisplayNameLocalized(35246), ColumnWidth(60)]
        public decimal DiscountPercent2 { get; set; }

        [PercentageCellTemplate]
        [DisplayNameLocalized(35247), ColumnWidth(60)]
        public decimal DiscountPercent3 { get; set; }

        /// <summary>
        /// TaxValue uses the percentage template, so it is displayed as a rate rather than as an
        /// amount.
        /// </summary>
        [PercentageCellTemplate]
        [DisplayNameLocalized(35095), ColumnWidth(80)]
        public decimal TaxValue { get; set; }

        [DisplayNameLocalized(35090), ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(Entities.ItemGroupBE))]
        public int ItemGroupId { get; set; }

        [DisplayNameLocalized(35091)]
        public string ItemGroupDescription { get; set; }

        /// <summary>
        /// Numeric custom sort orders the string keys by number, so "9" comes before "10". The
        /// sensitive-data template looks up the entity's KeyId through EntityKeyId.
        /// </summary>
        [EntityType(typeof(Entities.Entity), nameof(EntityKeyId))]
        [EntityLinkCellTemplate(typeof(Entities.Entity))]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Numeric)]
        [DisplayNameLocalized(35060), ColumnWidth(60)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), "KeyId", "EntityKeyId")]
        public string EntityKeyId { get; set; }

        /// <summary>
        /// The name is shown through the sensitive-data template, keyed by the same EntityKeyId
        /// column.
        /// </summary>
        [DisplayNameLocalized(35061), ColumnWidth(120)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), "Name", "EntityKeyId")]
        public string EntityDescription { get; set; }

        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        [DisplayNameLocalized(35244)]
        public decimal TotalGrossAmount { get; set; }

        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        [DisplayNameLocalized(35067)]
        public decimal DiscountValue { get; set; }

        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        [DisplayNameLocalized(35070)]
        public decimal TotalDiscounts { get; set; }

        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        [DisplayNameLocalized(35068)]
        public decimal TotalNetAmount { get; set; }

        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        [DisplayNameLocalized(35069)]
        public decimal TotalTaxAmount { get; set; }

        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        [DisplayNameLocalized(35071)]
        public decimal Total { get; set; }

        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        [DisplayNameLocalized(35098)]
        public decimal TotalAmount { get; set; }

        [DisplayNameLocalized(35323), ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(Entities.SalesZone))]
        public int SalesZoneId { get; set; }
        [DisplayNameLocalized(35324), ColumnWidth(250)]
        public string SalesZoneName { get; set; }

        [DisplayNameLocalized(35048)]
        [EntityLinkCellTemplate(typeof(Entities.TerminalBE))]
        public int Terminal { get; set; }
        [DisplayNameLocalized(35092)]
        public int ItemType { get; set; }

        /// <summary>
        /// CreationUserId and CreationUserName are both resolved through the CreationUserId column.
        /// </summary>
        [DisplayNameLocalized(35054)]
        [EntityLinkCellTemplate(typeof(Entities.UserBE))]
        [SensitiveDataCellTemplate(typeof(Entities.UserBE), "Id", "CreationUserId")]
        public int CreationUserId { get; set; }
        [DisplayNameLocalized(35055)]
        [SensitiveDataCellTemplate(typeof(Entities.UserBE), "Name", "CreationUserId")]
        public string CreationUserName { get; set; }

        [DisplayNameLocalized(35045)]
        public string TypeDescription { get; set; }
        [DisplayNameLocalized(35053)]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// The VAT number is also read through EntityKeyId, like the entity's key and name.
        /// </summary>
        [DisplayNameLocalized(35066)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), "Vat", "EntityKeyId")]
        public string EntityVat { get; set; }

        [DisplayNameLocalized(35072), EntityLinkCellTemplate(typeof(Entities.PaymentTypeBE))]
        public int PaymentTypeId { get; set; }
        [DisplayNameLocalized(35073)]
        public string Observations { get; set; }
        [DisplayNameLocalized(35080)]
        public decimal HoldingTaxValue { get; set; }
        [DisplayNameLocalized(35081)]
        public decimal TotalHoldingTaxes { get; set; }
        [DisplayNameLocalized(35082)]
        public decimal DueValue { get; set; }
        [DisplayNameLocalized(35083)]
        public decimal PaidAmount { get; set; }
        [DisplayNameLocalized(35099)]
        public string PaymentTypeDescription { get; set; }

        /// <summary>
        /// This is the currency that all AmountWithCurrency columns in the row read.
        /// </summary>
        [DisplayNameLocalized(35042)]
        [EntityLinkCellTemplate(typeof(Entities.DocumentCurrencyBE))]
        public int CurrencyId { get; set; }

        /// <summary>
        /// Hidden from the grid; it is the target field of the DocShortName link.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public Guid Guid { get; set; }

        /// <summary>
        /// Hidden, like Guid, and not shown as a column.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public string BaseTypeName { get; set; }

        /// <summary>
        /// Hidden, like Guid and BaseTypeName, and not shown as a column.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int ExtraFieldRegistryId { get; set; }
    }
}
