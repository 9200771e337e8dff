using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A supplier price of an item as the handheld sees it; CostPriceDate is Unix seconds.
    /// </summary>
    public class MobileItemSupplier
    {
        public long CostPriceDate { get; set; }
        public string ItemId { get; set; }
        public double NetPrice { get; set; }
        public double RetailPrice { get; set; }
        public string SupplierItemId { get; set; }
        public string SupplierId { get; set; }
        public List<ItemAttributeElement> ItemAttributes { get; set; }
    }
}
