/*
 * Adds to ReportBase an abstract list of pivot grid fields.
 */
using System.Collections.Generic;
using RalnoRa.Framework;

namespace RalnoRa.GC.Reports.Model
{
    public abstract class PivotReportBase : ReportBase
    {
        public abstract List<PivotGridField> Fields { get; }
    }
}
