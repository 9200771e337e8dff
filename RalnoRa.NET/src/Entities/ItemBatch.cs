namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ItemBatch : ExtendableObject
    {
        public string AttributeCode { get; set; }
        public BatchType BatchType { get; set; }
        public int BatchTypeId { get; set; }
        public DateTime ExpirationDate { get; set; }
        public Guid Guid { get; set; }
        public string ItemKeyId { get; set; }
        public string KeyId { get; set; }
        public DateTime ProductionDate { get; set; }
        public decimal Quantity { get; set; }
        public DateTime SystemEntryDate { get; set; }
        /// <summary>
        /// Guid of the component line the row belongs to, when it belongs to a component.
        /// </summary>
        public string ComponentBelongs { get; set; }
    }
}
