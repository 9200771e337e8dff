namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// What every document line has: the item, the quantity, the warehouse it leaves from and its
    /// issues (batches, serial numbers).
    /// </summary>
    public abstract class DocumentDetail : ExtendableObject
    {
        public ItemBE Item { get; set; }
        public List<ItemIssue> ItemIssues { get; set; }
        public string ItemKeyId { get; set; }
        public int OriginWarehouse { get; set; }
        public decimal Quantity { get; set; }
    }
}
