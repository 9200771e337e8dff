/*
 * One barcode of an item: the code and its symbology (id and description), the attribute values it
 * stands for, a quantity, and net and retail prices.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ItemBarcodeBE
    {
        public List<ItemAttributeElement> Attributes { get; set; }
        public string Barcode { get; set; }
        public int BarcodeType { get; set; }
        public string BarcodeTypeDescription { get; set; }
        public string Description { get; set; }
        public string ItemKeyId { get; set; }
        public decimal NetPrice { get; set; }
        public int Quantity { get; set; }
        public decimal RetailPrice { get; set; }
    }
}
