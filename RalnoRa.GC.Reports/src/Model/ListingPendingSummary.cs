/*
 * Holds six settable decimal totals and has no logic of its own. Callers fill and read them.
 */
using System;

namespace RalnoRa.GC.Reports.Model
{

    public class ListingPendingSummary
    {
        public Decimal Balance { get; set; }
        public Decimal Unexpired { get; set; }
        public Decimal Due0To30Days { get; set; }
        public Decimal Due30To60Days { get; set; }
        public Decimal Due60To90Days { get; set; }
        public Decimal DueMore90Days { get; set; }
    }
}
