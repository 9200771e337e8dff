/*
 * A plain settings record for a sale zone area object: an id, two printer ids and twenty on/off
 * printer flags, with no logic of its own.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class SaleZoneAreaObjectConfigBE
    {
        /// <summary>
        /// Printer ids are kept as plain integers with no default set here, so an unset one reads
        /// 0.
        /// </summary>
        public int FContaPrinterId { get; set; }
        public int Id { get; set; }
        public int SContaPrinterId { get; set; }
        public bool XPrinter1 { get; set; }
        /// <summary>
        /// The twenty XPrinter flags are declared in the text order of their names (1, 10 to 19, 2,
        /// 20, 3 to 9), not in numeric order; each is false until set.
        /// </summary>
        public bool XPrinter10 { get; set; }
        public bool XPrinter11 { get; set; }
        public bool XPrinter12 { get; set; }
        public bool XPrinter13 { get; set; }
        public bool XPrinter14 { get; set; }
        public bool XPrinter15 { get; set; }
        public bool XPrinter16 { get; set; }
        public bool XPrinter17 { get; set; }
        public bool XPrinter18 { get; set; }
        public bool XPrinter19 { get; set; }
        public bool XPrinter2 { get; set; }
        public bool XPrinter20 { get; set; }
        public bool XPrinter3 { get; set; }
        public bool XPrinter4 { get; set; }
        public bool XPrinter5 { get; set; }
        public bool XPrinter6 { get; set; }
        public bool XPrinter7 { get; set; }
        public bool XPrinter8 { get; set; }
        public bool XPrinter9 { get; set; }
    }
}
