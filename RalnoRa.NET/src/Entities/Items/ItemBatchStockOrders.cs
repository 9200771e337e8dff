using System;

namespace RalnoRa.Entities.Items
{
    /// <summary>
    /// One stock movement of a batch (table ItemBatchStockOrders): the quantity a document line
    /// moves in or out of a warehouse for that batch.
    /// </summary>
    public class ItemBatchStockOrders
    {
        public int Id { get; set; }
        public Guid BatchGuid { get; set; }
        public Guid DocumentGuid { get; set; }
        public Guid DetailGuid { get; set; }
        public int WarehouseId { get; set; }
        public decimal Quantity { get; set; }
        public decimal CustomerConsignmentQuantity { get; set; }
        public decimal SupplierConsignmentQuantity { get; set; }
        public StockFlow StockFlow { get; set; }
        public DateTime TaxPointDate { get; set; }

        /// <summary>
        /// Every member is a value type, so the copy can be changed without touching the source.
        /// </summary>
        public ItemBatchStockOrders Clone()
        {
            return (ItemBatchStockOrders)MemberwiseClone();
        }
    }
}
