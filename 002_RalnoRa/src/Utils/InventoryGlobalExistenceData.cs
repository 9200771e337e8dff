namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using RalnoRa.Utils;

    /// <summary>
    /// One row of the global inventory (InventoryUtils.FillDataFromDataTable): an item and
    /// attribute combination with its stock summed over the warehouses, its prices and its stock
    /// value at last cost (PCU) and at average cost (PCM). The per-row fields (BodyId,
    /// TaxPointDate, WarehouseId, IgnoreCostPrices) hold the movement being read; the costs per
    /// warehouse are kept in InfoAverageAndLastCostPriceByWarehouse.
    /// </summary>
    [ClassTranslation(32127)]
    public class InventoryGlobalExistenceData : ItemAttributesHolder
    {
        private string _itemKeyId;
        private ItemBE _item;

        /// <summary>
        /// Setting the key also takes the item from the global item dictionary (null when it is
        /// not there).
        /// </summary>
        [EntityLinkCellTemplateAttribute(typeof(ItemBE))]
        [EntityType(typeof(ItemBE), nameof(ItemBE.KeyId))]
        [DisplayNameLocalized(35197)]
        [ColumnWidth(150)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.ByPrimitive)]
        public string ItemKeyId
        {
            get { return _itemKeyId; }
            set
            {
                _itemKeyId = value;
                if (!string.IsNullOrWhiteSpace(value) && GlobalVars.GlobalDictionaryItems != null && GlobalVars.GlobalDictionaryItems.ContainsKey(value))
                {
                    _item = GlobalVars.GlobalDictionaryItems[value];
                }
                else
                {
                    _item = null;
                }
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.AdvancedDetails)]
        public ItemBE Item
        {
            get { return _item; }
        }

        [DisplayNameLocalized(35198)]
        [ColumnWidth(300)]
        public string ItemDescription { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [ColumnWidth(150)]
        public string ItemShortName { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [ColumnWidth(130)]
        public string Barcode { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        public int UnitOfSale { get; set; }

        [DisplayNameLocalized(35199)]
        [EntityType(typeof(ItemGroupBE), "GroupId")]
        public int FamilyId { get; set; }

        [DisplayNameLocalized(35200)]
        [ColumnWidth(200)]
        public string FamilyDescription { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        public int StockType { get; set; }

        [DisplayNameLocalized(35201)]
        [QuantityCellTemplate]
        public decimal AvailableQuantity { get; set; }

        [DisplayNameLocalized(40229)]
        [QuantityCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedReviewOnly)]
        public decimal CustomerOrderQuantity { get; set; }

        [DisplayNameLocalized(40230)]
        [QuantityCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedReviewOnly)]
        public decimal CustomerConsignmentQuantity { get; set; }

        [DisplayNameLocalized(40231)]
        [QuantityCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedReviewOnly)]
        public decimal SupplierOrderQuantity { get; set; }

        [DisplayNameLocalized(40232)]
        [QuantityCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedReviewOnly)]
        public decimal SupplierConsignmentQuantity { get; set; }

        [DisplayNameLocalized(40233)]
        [AmountCellTemplate(true)]
        public decimal LastCostPrice { get; set; }

        [DisplayNameLocalized(40234)]
        [AmountCellTemplate(true)]
        public decimal AverageCostPrice { get; set; }

        /// <summary>
        /// Stock value at last cost price.
        /// </summary>
        [DisplayNameLocalized("PCU")]
        [AmountCellTemplate]
        public decimal PCUValueExisting { get; set; }

        /// <summary>
        /// Stock value at average cost price.
        /// </summary>
        [DisplayNameLocalized("PCM")]
        [AmountCellTemplate]
        public decimal PCMValueExisting { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal PurchasePrice { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal PurchaseNetPrice { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal RetailPrice1 { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal RetailPrice2 { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal RetailPrice3 { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal RetailPrice4 { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal RetailPrice5 { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal NetPrice1 { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal NetPrice2 { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal NetPrice3 { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal NetPrice4 { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [AmountCellTemplate(true)]
        public decimal NetPrice5 { get; set; }

        [Browsable(false)]
        public int WarehouseId { get; set; }

        [Browsable(false)]
        public int BodyId { get; set; }

        [Browsable(false)]
        public DateTime TaxPointDate { get; set; }

        /// <summary>
        /// The row is the outgoing leg of a transfer: it moves quantity but its costs are not the
        /// warehouse's.
        /// </summary>
        [Browsable(false)]
        public bool IgnoreCostPrices { get; set; }

        [Browsable(false)]
        public Dictionary<int, InfoAverageAndLastCostPrice> InfoAverageAndLastCostPriceByWarehouse { get; } = new Dictionary<int, InfoAverageAndLastCostPrice>();

        /// <summary>
        /// The item and attribute combination, e.g. "A001|" or "A001||1:2|".
        /// </summary>
        public string ItemUniqueKey()
        {
            return ItemKeyId + "|" + (AttributeCode ?? string.Empty);
        }
    }

    /// <summary>
    /// The costs of an item in one warehouse as its movements are read: the quantity so far, and
    /// the costs of the latest movement (by date, then by BodyId).
    /// </summary>
    public class InfoAverageAndLastCostPrice
    {
        public InfoAverageAndLastCostPrice(int bodyId, DateTime maxTaxPointDate, decimal currentQuantity, decimal averageCostPrice, decimal lastCostPrice)
        {
            BodyId = bodyId;
            MaxTaxPointDate = maxTaxPointDate;
            CurrentQuantity = currentQuantity;
            AverageCostPrice = averageCostPrice;
            LastCostPrice = lastCostPrice;
        }

        public int BodyId { get; set; }

        public DateTime MaxTaxPointDate { get; set; }

        public decimal CurrentQuantity { get; set; }

        public decimal AverageCostPrice { get; set; }

        public decimal LastCostPrice { get; set; }
    }
}
