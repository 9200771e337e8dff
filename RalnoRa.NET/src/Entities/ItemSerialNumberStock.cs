/*
 * Availability of one serial number in one warehouse, carrying the batch's key and type and the
 * warehouse description beside the Guids, for listing serial stock.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ItemSerialNumberStock : ExtendableObject
    {
        public string AttributeCode { get; set; }
        public int AvailableQuantity { get; set; }
        public Guid BatchGuid { get; set; }
        public string BatchKeyId { get; set; }
        public int BatchTypeId { get; set; }
        /// <summary>The serial number's own Guid (ItemSerialNumber).</summary>
        public Guid Guid { get; set; }
        public ItemSerialNumberStock Clone()
        {
            // Shallow copy: unlike ItemSerialNumber.Clone, no new custom-value dictionary is made,
            // so anything reference-typed the object holds stays shared with the original.
            return (ItemSerialNumberStock)this.MemberwiseClone();
        }
        public string Identifier1 { get; set; }
        public string Identifier2 { get; set; }
        public string Identifier3 { get; set; }
        public string ItemKeyId { get; set; }
        public SerialNumberType SerialNumberType { get; set; }
        public string WarehouseDescription { get; set; }
        public int WarehouseId { get; set; }
    }
}
