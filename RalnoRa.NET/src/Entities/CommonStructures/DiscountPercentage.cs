/*
 * Holds three discount percentages and a total; nothing here derives TotalPercentage from the
 * other three, so callers set it.
 */
namespace RalnoRa.Entities.CommonStructures
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Utils;

    public struct DiscountPercentage
    {
        public decimal Percentage1 { get; set; }
        public decimal Percentage2 { get; set; }
        public decimal Percentage3 { get; set; }
        public decimal TotalPercentage { get; set; }
    }
}
