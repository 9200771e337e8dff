using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The stock of an item in a warehouse as the handheld sees it; LastEntrance is Unix seconds.
    /// </summary>
    public class MobileItemStock
    {
        public double AvailableQuantity { get; set; }
        public long LastEntrance { get; set; }
        public string ItemId { get; set; }
        public int WarehouseId { get; set; }
        public List<ItemAttributeElement> Attributes { get; set; }
    }
}
