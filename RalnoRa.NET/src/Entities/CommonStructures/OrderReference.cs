/*
 * Pairs an order's date with its originating reference string, as a plain value struct.
 */
namespace RalnoRa.Entities.CommonStructures
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Utils;

    public struct OrderReference
    {
        public DateTime OrderDate { get; set; }
        public string OriginatingON { get; set; }
    }
}
