/*
 * A sales promotion campaign: its validity dates, the promoted objects and the terminal list kept
 * as a single string.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class SalesPromoBE : Campaign
    {
        public DateTime EndDate { get; set; }
        public DateTime InitialDate { get; set; }
        public List<PromoObject> PromoItems { get; set; }
        public string TerminalList { get; set; }
    }
}
