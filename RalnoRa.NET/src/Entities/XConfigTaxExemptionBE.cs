/*
 * Holds one tax exemption, found by KeyId, with a Description and a separate DocumentDescription.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class XConfigTaxExemptionBE
    {
        public string Description { get; set; }
        public string DocumentDescription { get; set; }
        public string KeyId { get; set; }
    }
}
