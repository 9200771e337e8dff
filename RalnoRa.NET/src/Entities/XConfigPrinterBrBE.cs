/*
 * Holds one printer configuration as int settings such as IncludeOrderNumber,
 * PaperCutAutomatically, InformCpfBeforeInvoice and TaxWaiterType. The code here gives no meaning
 * to their numbers.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class XConfigPrinterBrBE
    {
        public int Id { get; set; }
        public int IncludeOrderNumber { get; set; }
        public int IncludeTaxWaiter { get; set; }
        public int InformCpfBeforeInvoice { get; set; }
        public int PaperCutAutomatically { get; set; }
        public int ReductionZonClosingDay { get; set; }
        public int TaxWaiterType { get; set; }
    }
}
