/*
 * Holds one tax: its number and Tax value, the TaxCode and TaxType it belongs to, the
 * ExemptionKeyId of an exemption, and a description and document description. Custom values come
 * from ExtendableObject.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class XConfigTaxesBE : ExtendableObject
    {
        public string Description { get; set; }
        public string DocumentDescription { get; set; }
        public string ExemptionKeyId { get; set; }
        public int Id { get; set; }
        public decimal Tax { get; set; }
        public string TaxCode { get; set; }
        public string TaxType { get; set; }
    }
}
