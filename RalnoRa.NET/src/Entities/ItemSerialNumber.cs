/*
 * One serial-numbered unit of an item, with up to three identifiers, the warehouse, batch and
 * attribute combination it belongs to, and its available quantity.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ItemSerialNumber : ExtendableObject
    {
        public string AttributeCode { get; set; }
        public int AvailableQuantity { get; set; }
        public Guid BatchGuid { get; set; }
        public ItemSerialNumber Clone()
        {
            // Shallow copy whose custom values get a new case-insensitive dictionary, so they can
            // change without touching the original; the constructor throws if the source holds
            // keys that differ only in case.
            var clone = (ItemSerialNumber)this.MemberwiseClone();
            clone.CustomValues = new Dictionary<string, object>(this.CustomValues, StringComparer.InvariantCultureIgnoreCase);
            return clone;
        }
        public Guid Guid { get; set; }
        public string Identifier1 { get; set; }
        public string Identifier2 { get; set; }
        public string Identifier3 { get; set; }
        public bool IsNew { get; set; }
        public string ItemKeyId { get; set; }
        public SerialNumberType SerialNumberType { get; set; }
        public int WarehouseId { get; set; }
        /// <summary>
        /// Guid of the component line the row belongs to, when it belongs to a component.
        /// </summary>
        public string ComponentBelongs { get; set; }
    }
}
