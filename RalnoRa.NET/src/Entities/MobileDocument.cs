using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A stock document made on a handheld (table MobileInventory): a count, adjustment, entry or
    /// exit (Type, a StockOperation value) in a warehouse, with its lines. The dates are the
    /// device's tick counts. It travels from the device as JSON (PostInventoryMessage).
    /// </summary>
    public class MobileDocument
    {
        public Guid Guid { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int WarehouseId { get; set; }
        public long CreateDate { get; set; }
        public long CloseDate { get; set; }
        public int Type { get; set; }
        public string AdditionalInfo { get; set; }
        public string EntityKeyId { get; set; }
        public List<MobileDocumentDetail> Items { get; set; }
    }
}
