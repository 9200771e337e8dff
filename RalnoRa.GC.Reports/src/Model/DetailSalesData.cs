/*
 * A plain data row for sales-document line reports, with no logic of its own beyond what
 * ItemAttributesHolder brings. Each auto-property carries one value per line: document identity,
 * warehouses, item, quantity, prices, discounts, taxes, totals, entity, users, session and payment
 * data. Attributes on each property hold a translation id for its display name and, on many
 * properties, a column width and a cell template. Some template attributes name other properties
 * of this class by string, so those properties are tied together. For example, DocShortName names
 * DocumentGuid, and EntityDescription names EntityData.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31528)]
    [ExtendableObjectEquivalent(typeof(SalesDocumentDetail))]
    public class DetailSalesData : ItemAttributesHolder
    {
        /// <summary>
        /// The link template names TypeKeyId and DocumentGuid as plain strings, not via nameof. If
        /// either property is renamed, these strings must change with it.
        /// </summary>
        [DisplayNameLocalized(35268), EntityLinkCellTemplate("TypeKeyId", DocTypeField.Guid, "DocumentGuid")]
        public string DocShortName { get; set; }
        [DisplayNameLocalized(35047)]
        [ColumnWidth(50)]
        [EntityLinkCellTemplate(typeof(XConfigDocumentsSeriesBE), null)]
        public int Series { get; set; }
        [DisplayNameLocalized(35044)]
        [ColumnWidth(50)]
        public string TypeKeyId { get; set; }
        [DisplayNameLocalized(35046)]
        [ColumnWidth(50)]
        public int Number { get; set; }
        [DisplayNameLocalized(35056)]
        [ColumnWidth(80)]
        public DateTime CloseDate { get; set; }
        /// <summary>
        /// The origin and destination warehouse ids both point at WarehouseBE and differ only by
        /// the key string given to EntityType.
        /// </summary>
        [EntityType(typeof(WarehouseBE), "OriginWarehouse", true), EntityLinkCellTemplate(typeof(WarehouseBE), null), DisplayNameLocalized(37545)]
        public int WarehouseId { get; set; }
        [EntityType(typeof(WarehouseBE), "DestinationWarehouse", true), EntityLinkCellTemplate(typeof(WarehouseBE), null), DisplayNameLocalized(37546)]
        public int DestinationWarehouseId { get; set; }
        /// <summary>
        /// Unlike SalesZoneId further down, this id has no link template, so it stays a bare number
        /// in the row.
        /// </summary>
        [DisplayNameLocalized(35051)]
        public int SaleZoneAreaObjectId { get; set; }
        [EntityType(typeof(ItemBE), "ItemKeyId"), EntityLinkCellTemplate(typeof(ItemBE), null), DisplayNameLocalized(35088), ColumnWidth(80)]
        public string ItemKeyId { get; set; }
        [DisplayNameLocalized(35089)]
        [ColumnWidth(150)]
        public string ItemDescription { get; set; }
        [DisplayNameLocalized(12370)]
        public string Barcode { get; set; }
        /// <summary>
        /// Quantity is a decimal, so fractional units can be held, and it defaults to 0 when no
        /// value is set.
        /// </summary>
        [QuantityCellTemplate]
        [DisplayNameLocalized(35093)]
        [ColumnWidth(60)]
        public decimal Quantity { get; set; }
        [AmountCellTemplate]
        [DisplayNameLocalized(35097)]
        [ColumnWidth(80)]
        public decimal NetPrice { get; set; }
        [AmountCellTemplate]
        [DisplayNameLocalized(35094)]
        [ColumnWidth(80)]
        public decimal RetailPrice { get; set; }
        /// <summary>
        /// Discount and the three DiscountPercent columns use the percentage template, so they hold
        /// percent values rather than amounts.
        /// </summary>
        [PercentageCellTemplate]
        [DisplayNameLocalized(35096)]
        [ColumnWidth(60)]
        public decimal Discount { get; set; }
        [PercentageCellTemplate]
        [DisplayNameLocalized(38895)]
        [ColumnWidth(60)]
        public decimal DiscountPercent1 { get; set; }
        [PercentageCellTemplate]
        [DisplayNameLocalized(38896)]
        [ColumnWidth(60)]
        public decimal DiscountPercent2 { get; set; }
        [PercentageCellTemplate]
        [DisplayNameLocalized(38897)]
        [ColumnWidth(60)]
        public decimal DiscountPercent3 { get; set; }
        [PercentageCellTemplate]
        [DisplayNameLocalized(35095)]
        [ColumnWidth(80)]
        public decimal TaxValue { get; set; }
        [DisplayNameLocalized(35090), EntityLinkCellTemplate(typeof(ItemGroupBE), null)]
        [ColumnWidth(60)]
        public int ItemGroupId { get; set; }
        [DisplayNameLocalized(35091)]
        public string ItemGroupDescription { get; set; }
        /// <summary>
        /// DefaultSupplierKeyId and EntityKeyId both use the Entity link with key "EntityKeyId".
        /// Only EntityKeyId also has the entity custom sort.
        /// </summary>
        [EntityType(typeof(Entity), "EntityKeyId"), EntityLinkCellTemplate(typeof(Entity), null), DisplayNameLocalized(31883)]
        [ColumnWidth(60)]
        public string DefaultSupplierKeyId { get; set; }
        [DisplayNameLocalized(46285)]
        public string DefaultSupplierName { get; set; }
        [EntityType(typeof(Entity), "EntityKeyId"), EntityLinkCellTemplate(typeof(Entity), null), ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Entity), DisplayNameLocalized(35060)]
        [ColumnWidth(60)]
        public string EntityKeyId { get; set; }
        /// <summary>
        /// EntityData is hidden from browsing but must stay. The sensitive-data templates on
        /// EntityDescription and EntityVat name it by string and read Name and Vat from it.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.NoBrowsable)]
        [DisplayNameLocalized(32019)]
        public Entity EntityData { get; set; }
        [DisplayNameLocalized(35061)]
        [ColumnWidth(120)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityData")]
        public string EntityDescription { get; set; }
        [AmountCellTemplate]
        [DisplayNameLocalized(35244)]
        public decimal TotalGrossAmount { get; set; }
        /// <summary>
        /// DiscountValue uses the percentage template, while TotalDiscounts uses the amount
        /// template. One is a rate and the other is a money total.
        /// </summary>
        [PercentageCellTemplate]
        [DisplayNameLocalized(35067)]
        public decimal DiscountValue { get; set; }
        [AmountCellTemplate]
        [DisplayNameLocalized(35070)]
        public decimal TotalDiscounts { get; set; }
        [AmountCellTemplate]
        [DisplayNameLocalized(35068)]
        public decimal TotalNetAmount { get; set; }
        [AmountCellTemplate]
        [DisplayNameLocalized(35069)]
        public decimal TotalTaxAmount { get; set; }
        [AmountCellTemplate]
        [DisplayNameLocalized(35071)]
        public decimal Total { get; set; }
        [AmountCellTemplate]
        [DisplayNameLocalized(35098)]
        public decimal TotalAmount { get; set; }
        [DisplayNameLocalized(35323), EntityLinkCellTemplate(typeof(SalesZone), null)]
        [ColumnWidth(100)]
        public int SalesZoneId { get; set; }
        [DisplayNameLocalized(35324)]
        [ColumnWidth(250)]
        public string SalesZoneName { get; set; }
        /// <summary>
        /// The sensitive template on CloseUserId names CloseUserId itself as the source of the
        /// UserBE Id. CloseUserName below names the same property to get the Name.
        /// </summary>
        [DisplayNameLocalized(35057)]
        [EntityLinkCellTemplate(typeof(UserBE), null), EntityType(typeof(UserBE), "CloseUserId"), SensitiveDataCellTemplate(typeof(UserBE), "Id", "CloseUserId")]
        public int CloseUserId { get; set; }
        [DisplayNameLocalized(35058), SensitiveDataCellTemplate(typeof(UserBE), "Name", "CloseUserId")]
        public string CloseUserName { get; set; }
        [DisplayNameLocalized(35048), EntityLinkCellTemplate(typeof(TerminalBE), null)]
        public int Terminal { get; set; }
        [DisplayNameLocalized(35049)]
        public int Shift { get; set; }
        [DisplayNameLocalized(35050)]
        public int Session { get; set; }
        [DisplayNameLocalized(35092)]
        public int ItemType { get; set; }
        [UnitOfSaleItemCellTemplate("ShortName")]
        [DisplayNameLocalized(31345)]
        public int UnitOfSale { get; set; }
        /// <summary>
        /// The creation-user pair mirrors the close-user pair. Both CreationUserId and
        /// CreationUserName point their sensitive templates at "CreationUserId".
        /// </summary>
        [DisplayNameLocalized(35054), EntityLinkCellTemplate(typeof(UserBE), null), SensitiveDataCellTemplate(typeof(UserBE), "Id", "CreationUserId")]
        public int CreationUserId { get; set; }
        [DisplayNameLocalized(35055), SensitiveDataCellTemplate(typeof(UserBE), "Name", "CreationUserId")]
        public string CreationUserName { get; set; }
        [DisplayNameLocalized(32176)]
        public string TypeDescription { get; set; }
        /// <summary>
        /// The time of day is kept apart from CreateDate as a TimeSpan.
        /// </summary>
        [DisplayNameLocalized(35310)]
        public TimeSpan Time { get; set; }
        [DisplayNameLocalized(35053)]
        public DateTime CreateDate { get; set; }
        [DisplayNameLocalized(35066), SensitiveDataCellTemplate(typeof(Entity), "Vat", "EntityData")]
        public string EntityVat { get; set; }
        [DisplayNameLocalized(35072), EntityLinkCellTemplate(typeof(PaymentTypeBE), null)]
        public int PaymentTypeId { get; set; }
        [DisplayNameLocalized(35073)]
        public string Observations { get; set; }
        [DisplayNameLocalized(35074)]
        public int ShopId { get; set; }
        /// <summary>
        /// The full attribute class names used here are the same attributes as the short forms used
        /// on other properties.
        /// </summary>
        [PercentageCellTemplateAttribute]
        [DisplayNameLocalized(35080)]
        public decimal HoldingTaxValue { get; set; }
        [AmountCellTemplateAttribute]
        [DisplayNameLocalized(35081)]
        public decimal TotalHoldingTaxes { get; set; }
        /// <summary>
        /// DueValue and PaidAmount carry no amount template or width, unlike the other money
        /// columns.
        /// </summary>
        [DisplayNameLocalized(35082)]
        public decimal DueValue { get; set; }
        [DisplayNameLocalized(35083)]
        public decimal PaidAmount { get; set; }
        [AmountCellTemplate]
        [DisplayNameLocalized(35676)]
        [ColumnWidth(80)]
        public decimal LastCostPrice { get; set; }
        [AmountCellTemplate]
        [DisplayNameLocalized(35677)]
        [ColumnWidth(80)]
        public decimal AverageCostPrice { get; set; }
        /// <summary>
        /// DeletedDate is a non-nullable DateTime, so it holds DateTime.MinValue when never set.
        /// The Deleted flag is what tells whether the line was deleted.
        /// </summary>
        [DisplayNameLocalized(35086)]
        public bool Deleted { get; set; }
        [DisplayNameLocalized(35087)]
        public DateTime SessionDate { get; set; }
        [DisplayNameLocalized(35099)]
        public string PaymentTypeDescription { get; set; }
        [DisplayNameLocalized(35101)]
        public DateTime DeletedDate { get; set; }
        [DisplayNameLocalized(35102)]
        public bool IsOffer { get; set; }
        [CurrencyKeyCellTemplate]
        [DisplayNameLocalized(35042)]
        public int CurrencyId { get; set; }
        /// <summary>
        /// Browsable(false) keeps both guids out of the visible property set. DocumentGuid is still
        /// needed because DocShortName's link template refers to it.
        /// </summary>
        [Browsable(false)]
        public string DocumentGuid { get; set; }
        [Browsable(false)]
        public string Guid { get; set; }
    }
}
