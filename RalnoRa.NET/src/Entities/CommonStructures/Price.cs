/*
 * Keeps a price both without tax and with tax included; neither is derived from the other.
 */
namespace RalnoRa.Entities.CommonStructures
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Utils;

    public struct Price
    {
        public decimal NetPrice { get; set; }
        public decimal TaxIncludedPrice { get; set; }
    }
}
