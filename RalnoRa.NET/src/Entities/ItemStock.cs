/*
 * Stock of one item and attribute combination in one warehouse: quantities available, in
 * consignment and on order, restock levels, cost prices and the last entry and exit dates.
 * GetUniqueKey builds the string that tells such rows apart, with or without the warehouse.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ItemStock
    {
        public string AttributeCode { get; set; }
        public List<ItemAttributeElement> Attributes { get; set; }
        public decimal AvailableQuantity { get; set; }
        public decimal AverageCostPrice { get; set; }
        public decimal CustomerConsignmentQuantity { get; set; }
        public decimal CustomerOrderQuantity { get; set; }
        /// <summary>
        /// Item and attribute combination; the warehouse is part of the key only when asked for.
        /// </summary>
        public string GetUniqueKey(bool includeWarehouse)
        {
            // Pipe-joined, with a null AttributeCode counted as empty: item "A1", no attribute,
            // warehouse 2 gives "A1|", or "A1||2" with the warehouse. A null ItemKeyId also
            // concatenates as empty.
            var key = this.ItemKeyId + "|" + (this.AttributeCode ?? string.Empty);
            return includeWarehouse ? key + "|" + this.WarehouseId : key;
        }
        public bool IsNew { get; set; }
        public string ItemKeyId { get; set; }
        public decimal LastCostPrice { get; set; }
        public DateTime LastEntrance { get; set; }
        public DateTime LastExit { get; set; }
        public decimal MinimumQuantity { get; set; }
        public decimal RestockQuantity { get; set; }
        public decimal SupplierConsignmentQuantity { get; set; }
        public decimal SupplierOrderQuantity { get; set; }
        public string WarehouseDescription { get; set; }
        public int WarehouseId { get; set; }
        public string WarehouseLocation { get; set; }
    }
}
