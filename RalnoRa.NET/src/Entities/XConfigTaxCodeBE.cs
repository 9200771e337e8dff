/*
 * Holds one tax code: its number, key id, description and TaxCode text, with TypeKeyId naming a
 * tax type by its key. Custom values come from ExtendableObject.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class XConfigTaxCodeBE : ExtendableObject
    {
        public string Description { get; set; }
        public int Id { get; set; }
        public string KeyId { get; set; }
        public string TypeKeyId { get; set; }
        public string TaxCode { get; set; }
    }
}
