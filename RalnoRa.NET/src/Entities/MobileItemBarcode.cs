using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A barcode of an item as the handheld sees it.
    /// </summary>
    public class MobileItemBarcode
    {
        public string BarCode { get; set; }
        public string ItemId { get; set; }
        public double Quantity { get; set; }
        public int Type { get; set; }
        public List<ItemAttributeElement> Attributes { get; set; }
        public double Price { get; set; }
    }
}
