using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// One line of the global stock report: an item (and attribute combination) with its prices,
    /// its quantities summed over the warehouses and the stock value at last cost (PCU) and at
    /// average cost (PCM). InventoryUtils.FillDataFromDataTable builds the lines; the per-warehouse
    /// cost state it keeps while summing is in InfoAverageAndLastCostPriceByWarehouse.
    /// </summary>
    public class InventoryGlobalExistenceData
    {
        private string _itemKeyId;
        private string _attributeCode;
        private List<ItemAttributeElement> _attributes;

        public InventoryGlobalExistenceData()
        {
            InfoAverageAndLastCostPriceByWarehouse = new Dictionary<int, InfoAverageAndLastCostPrice>();
        }

        public string ItemKeyId
        {
            get { return _itemKeyId; }
            set
            {
                _itemKeyId = value;
                ItemBE item = null;
                if (value != null && GlobalVars.GlobalDictionaryItems != null)
                    GlobalVars.GlobalDictionaryItems.TryGetValue(value, out item);
                Item = item;
            }
        }

        public string ItemShortName { get; set; }
        public string ItemDescription { get; set; }

        /// <summary>
        /// The attribute combination, as its code; empty for the item itself.
        /// </summary>
        public string AttributeCode
        {
            get { return _attributeCode; }
            set
            {
                _attributeCode = value;
                _attributes = string.IsNullOrEmpty(value) ? null : ItemAttributeElement.FromKey(value);
            }
        }

        public string Barcode { get; set; }
        public int FamilyId { get; set; }
        public string FamilyDescription { get; set; }
        public int UnitOfSale { get; set; }
        public int StockType { get; set; }

        public decimal PurchasePrice { get; set; }
        public decimal PurchaseNetPrice { get; set; }
        public decimal RetailPrice1 { get; set; }
        public decimal RetailPrice2 { get; set; }
        public decimal RetailPrice3 { get; set; }
        public decimal RetailPrice4 { get; set; }
        public decimal RetailPrice5 { get; set; }
        public decimal NetPrice1 { get; set; }
        public decimal NetPrice2 { get; set; }
        public decimal NetPrice3 { get; set; }
        public decimal NetPrice4 { get; set; }
        public decimal NetPrice5 { get; set; }

        public decimal AvailableQuantity { get; set; }
        public decimal CustomerOrderQuantity { get; set; }
        public decimal CustomerConsignmentQuantity { get; set; }
        public decimal SupplierOrderQuantity { get; set; }
        public decimal SupplierConsignmentQuantity { get; set; }
        public decimal AverageCostPrice { get; set; }
        public decimal LastCostPrice { get; set; }
        public decimal PCMValueExisting { get; set; }
        public decimal PCUValueExisting { get; set; }

        /// <summary>
        /// The cached item of ItemKeyId; null when it is not loaded.
        /// </summary>
        [Browsable(false)]
        public ItemBE Item { get; private set; }

        [Browsable(false)]
        public List<ItemAttributeElement> Attributes
        {
            get { return _attributes; }
        }

        [Browsable(false)]
        public int WarehouseId { get; set; }

        [Browsable(false)]
        public int BodyId { get; set; }

        [Browsable(false)]
        public DateTime TaxPointDate { get; set; }

        /// <summary>
        /// Set on a movement whose cost prices do not count (the outgoing leg of a transfer).
        /// </summary>
        [Browsable(false)]
        public bool IgnoreCostPrices { get; set; }

        [Browsable(false)]
        public Dictionary<int, InfoAverageAndLastCostPrice> InfoAverageAndLastCostPriceByWarehouse { get; private set; }

        /// <summary>
        /// The item and its attribute combination, "KEYID|CODE".
        /// </summary>
        public string ItemUniqueKey()
        {
            return (_itemKeyId ?? string.Empty) + "|" + (_attributeCode ?? string.Empty);
        }
    }

    /// <summary>
    /// The stock and cost state of an item in one warehouse while the movements are summed: the
    /// latest movement seen (BodyId, MaxTaxPointDate), the quantity so far and the costs it left.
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
