using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A line of a handheld stock document (table MobileInventoryItem), with the serial numbers
    /// and batches read on the device.
    /// </summary>
    public class MobileDocumentDetail
    {
        public Guid Guid { get; set; }
        public Guid DocumentGuid { get; set; }
        public int Id { get; set; }
        public string ItemId { get; set; }
        public double Quantity { get; set; }
        public double Price { get; set; }
        public long LastChange { get; set; }
        public string AttributeCode { get; set; }
        public List<ItemSerialNumber> ItemSerialNumbers { get; set; }
        public List<ItemBatch> Batches { get; set; }
    }
}
