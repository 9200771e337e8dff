/*
 * Carries one text value, Type, for a report header.
 */
using System;

namespace RalnoRa.GC.Reports.Model
{

    public class ListingPendingHeaderParameters
    {
        public String Type { get; set; }
    }
}
