namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ServiceOrderDetail
    {
        public int DefaultTaxId { get; set; }
        public string Description { get; set; }
        public Guid DocumentGuid { get; set; }
        public Guid Guid { get; set; }
        public string Imei { get; set; }
        public ItemBE Item { get; set; } = new ItemBE();
        public ItemGroupBE ItemGroup { get; set; }
        /// <summary>
        /// The line's item key: the key of Item, which the providers set either from the cached item
        /// or from the stored key alone, and which they write back.
        /// </summary>
        public string ItemKeyId
        {
            get { return Item?.KeyId; }
            set
            {
                if (Item == null) Item = new ItemBE();
                Item.KeyId = value;
            }
        }
        public Price Price { get; set; }
        public decimal Quantity { get; set; }
        public string SerialNumber { get; set; }
        public DetailStateType State { get; set; }
        public TaxValue TaxValue { get; set; } = new TaxValue();
    }
}
