/*
 * Holds a delivery region with an id, a description, an integer type and a decimal value, with no
 * logic of its own.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DeliveryRegionBE
    {
        public string Description { get; set; }
        public int Id { get; set; }
        public int Type { get; set; }
        public decimal Value { get; set; }
    }
}
