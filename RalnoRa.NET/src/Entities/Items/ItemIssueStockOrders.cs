/*
 * Carries one stock movement of an item: the source and destination warehouses, the document and
 * line it comes from, and the quantities, including customer and supplier consignment. It also
 * holds the stock flow, the stock behaviour, an entity type, the tax point date and flags for
 * transfer, undo and inventory.
 */
using System;

namespace RalnoRa.Entities.Items
{
    public class ItemIssueStockOrders
    {
        public Guid ItemIssueGuid { get; set; }
        public string ItemIssueId { get; set; }
        public string ItemKeyId { get; set; }
        public int WarehouseId { get; set; }
        public int DestinationWarehouseId { get; set; }
        public Guid DocumentGuid { get; set; }
        public Guid DetailGuid { get; set; }
        public decimal Quantity { get; set; }
        public decimal CustomerConsignmentQuantity { get; set; }
        public decimal SupplierConsignmentQuantity { get; set; }
        public StockFlow StockFlow { get; set; }
        public StockBehaviour StockBehaviour { get; set; }
        public int EntityType { get; set; }
        public DateTime TaxPointDate { get; set; }
        public bool IsTransfer { get; set; }
        public bool IsUndoOperation { get; set; }
        public bool IsInventory { get; set; }
        /// <summary>
        /// Returns a field-by-field copy; the Guid, decimal, DateTime, int, bool and string fields
        /// can be changed on the copy without affecting the original.
        /// </summary>
        public ItemIssueStockOrders Clone()
        {
            return (ItemIssueStockOrders)MemberwiseClone();
        }
    }
}
