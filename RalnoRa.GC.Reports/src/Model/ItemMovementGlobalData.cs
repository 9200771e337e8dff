/*
 * Describes one row of the global item movement report as a property bag. Attributes set each
 * column's translated caption, width, cell template and visibility. The document type, series and
 * number stay hidden and are shown together through DocumentInfo, which links to the document by
 * DocumentGuid. Warehouse and entity columns link the same way through their own ids, and the full
 * item object is kept but excluded from export.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Adds item, document, stock, price, warehouse and entity fields to what ItemAttributesHolder
    /// provides.
    /// </summary>
    [ClassTranslation(40317)]
    public class ItemMovementGlobalData : ItemAttributesHolder
    {
        /// <summary>
        /// Links to the item and ties the column to ItemBE through ItemStockOrders.ItemKeyId,
        /// edited with a combo box.
        /// </summary>
        [EntityLinkCellTemplate(typeof(ItemBE))]
        [EntityType(typeof(ItemBE), "ItemStockOrders.ItemKeyId", isComboEditor: true)]
        [DisplayNameLocalized(32098)]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(31314)]
        public string ItemDescription { get; set; }

        /// <summary>
        /// Hidden from the grid; kept so DocumentInfo can build the document identifier.
        /// </summary>
        [Browsable(false)]
        [DisplayNameLocalized(32193)]
        [ColumnWidth(150)]
        [DocumentTypesCellTemplateAttribute]
        public int DocumentTypeId { get; set; }

        [Browsable(false)]
        [DisplayNameLocalized(32192)]
        [ColumnWidth(150)]
        [DocumentSeriesCellTemplateAttribute]
        public int SerieId { get; set; }

        [Browsable(false)]
        [DisplayNameLocalized(32184)]
        [ColumnWidth(100)]
        public int Number { get; set; }

        [DisplayNameLocalized(32204)]
        [ColumnWidth(150)]
        [EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        public string DocumentInfo
        {
            // Computed on every read from DocumentTypeId, SerieId and Number, so it follows any
            // later change to those three.
            get
            {
                DocumentIdentifier identifier = new DocumentIdentifier(DocumentTypeId, SerieId, Number);
                return identifier.StringIdentifier;
            }

        }

        /// <summary>
        /// Not shown; the key DocumentInfo's link uses to open the document.
        /// </summary>
        [Browsable(false)]
        public Guid DocumentGuid { get; set; }

        [DisplayNameLocalized(32185)]
        [ColumnWidth(100)]
        [DateCellTemplateAttribute(withDays: true, withTime: false)]
        public DateTime StockDate { get; set; }

        /// <summary>
        /// Flow and behaviour columns show enum values but cannot be grouped or filtered.
        /// </summary>
        [DisplayNameLocalized(32189)]
        [EnumCellTemplateAttribute(typeof(StockFlow), isGroupable: false, isFilterable: false)]
        [ColumnWidth(150)]
        public StockFlow StockFlow { get; set; }

        [DisplayNameLocalized(37147)]
        [EnumCellTemplateAttribute(typeof(StockBehaviour), isGroupable: false, isFilterable: false)]
        [ColumnWidth(150)]
        public StockBehaviour StockBehaviour { get; set; }

        [DisplayNameLocalized(32190)]
        [ColumnWidth(150)]
        [QuantityCellTemplateAttribute(EDocumentType.BackOffice)]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Each customer and supplier order or consignment quantity comes paired with its balance,
        /// all in the back-office quantity format.
        /// </summary>
        [DisplayNameLocalized(32118)]
        [QuantityCellTemplateAttribute(EDocumentType.BackOffice)]
        public decimal CustomerOrderQuantity { get; set; }

        [DisplayNameLocalized(37148)]
        [QuantityCellTemplateAttribute(EDocumentType.BackOffice)]
        public decimal CustomerOrderBalance { get; set; }

        [DisplayNameLocalized(32119)]
        [QuantityCellTemplateAttribute(EDocumentType.BackOffice)]
        public decimal CustomerConsignmentQuantity { get; set; }

        [DisplayNameLocalized(37149)]
        [QuantityCellTemplateAttribute(EDocumentType.BackOffice)]
        public decimal CustomerConsignmentBalance { get; set; }

        [DisplayNameLocalized(32120)]
        [QuantityCellTemplateAttribute(EDocumentType.BackOffice)]
        public decimal SupplierOrderQuantity { get; set; }

        [DisplayNameLocalized(37150)]
        [QuantityCellTemplateAttribute(EDocumentType.BackOffice)]
        public decimal SupplierOrderBalance { get; set; }

        [DisplayNameLocalized(32121)]
        [QuantityCellTemplateAttribute(EDocumentType.BackOffice)]
        public decimal SupplierConsignmentQuantity { get; set; }

        [DisplayNameLocalized(37151)]
        [QuantityCellTemplateAttribute(EDocumentType.BackOffice)]
        public decimal SupplierConsignmentBalance { get; set; }

        [DisplayNameLocalized(32206)]
        [ColumnWidth(150)]
        [AmountCellTemplateAttribute()]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Hidden at run time but still the key for the WarehouseDescription link.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.RUN_TIME_HIDE)]
        public int WarehouseId { get; set; }

        [DisplayNameLocalized(32191)]
        [EntityLinkCellTemplate(typeof(WarehouseBE), "WarehouseId")]
        public string WarehouseDescription { get; set; }

        [DisplayNameLocalized(32208)]
        [ColumnWidth(150)]
        [AmountCellTemplateAttribute(true)]
        public decimal AverageCostPrice { get; set; }

        [DisplayNameLocalized(32237)]
        [PercentageCellTemplateAttribute()]
        [ColumnWidth(150)]
        public decimal MarginPCM { get; set; }

        [DisplayNameLocalized(32236)]
        [ColumnWidth(150)]
        [AmountCellTemplateAttribute(true)]
        public decimal LastCostPrice { get; set; }

        [DisplayNameLocalized(32238)]
        [PercentageCellTemplateAttribute()]
        [ColumnWidth(150)]
        public decimal MarginPCU { get; set; }


        /// <summary>
        /// Both entity columns use the sensitive-data template keyed by EntityKeyId, reading KeyId
        /// and Name of Entity respectively.
        /// </summary>
        [DisplayNameLocalized(32198)]
        [ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(Entity), "EntityKeyId")]
        [SensitiveDataCellTemplateAttribute(typeof(Entity), "KeyId", "EntityKeyId")]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(32199)]
        [ColumnWidth(200)]
        [SensitiveDataCellTemplateAttribute(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityName { get; set; }

        [DisplayNameLocalized(32200)]
        [ColumnWidth(100)]
        public int Terminal { get; set; }

        /// <summary>
        /// Full item object kept with the row but left out of exports.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.DO_NOT_EXPORT)]
        [DisplayNameLocalized(30129)]
        public ItemBE Item { get; set; }

    }
}
