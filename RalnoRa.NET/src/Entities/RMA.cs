/*
 * Holds one RMA record on top of ExtendableObject: the component and the supplier, each both as a
 * loaded object and as a key string, the service order by Guid and designation, and the quantity,
 * reason, type and status, along with warranty and usage flags.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class RMA : ExtendableObject
    {
        /// <summary>
        /// Component and ComponentKeyId are separate settable properties, and nothing here keeps
        /// them in step.
        /// </summary>
        public ItemBE Component { get; set; }
        public string ComponentKeyId { get; set; }
        public DateTime Date { get; set; }
        public int EquipmentId { get; set; }
        public Guid Guid { get; set; }
        public bool InappropriateUsage { get; set; }
        public bool ItemNotModified { get; set; }
        public string Observations { get; set; }
        public int Quantity { get; set; }
        public string ReturnReason { get; set; }
        public string ReturnType { get; set; }
        public string RmaId { get; set; }
        public RMAType RmaType { get; set; }
        public string ServiceOrderDesignation { get; set; }
        public Guid ServiceOrderGuid { get; set; }
        public string Status { get; set; }
        public Entity Supplier { get; set; }
        public string SupplierKey { get; set; }
        public bool WarrantyValid { get; set; }
    }
}
