/*
 * Holds an ordered list of pairs, each a year label and an amount, used as a report's summary
 * data; the list starts empty.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.GC.Reports.Reports
{
    public class ComparisonLast5YearsSummary
    {
        public List<KeyValuePair<String, decimal>> Values { get; set; }

        public ComparisonLast5YearsSummary()
        {
            this.Values = new List<KeyValuePair<string, decimal>>();
        }
    }
}
