/*
 * Describes one item line for delivery: its detail Guid, order, group, production order, status
 * and type. Price and Quantity are held as strings, while QuantityDecimal keeps the quantity as a
 * number.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DeliveryItemBE
    {
        public int DeliveryStatusId { get; set; }
        public string Description { get; set; }
        public Guid DetailGuid { get; set; }
        public int GroupNumber { get; set; }
        public string ItemKeyId { get; set; }
        public int OrderNumber { get; set; }
        public string Price { get; set; }
        public int ProductionOrder { get; set; }
        public string Quantity { get; set; }
        public decimal QuantityDecimal { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
    }
}
