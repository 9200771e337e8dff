/*
 * Purchase variant of the five-year per-item totals report: it passes EntityBaseType.Purchase to
 * the shared base, which selects purchase documents and negates their sums, and it supplies its
 * own ReportGuid.
 */
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(46214)]
    [ReportDataType(typeof(TotalYearlyByItemReportData))]
    public class TotalYearlyByItemPurchaseReport : TotalYearlyByItemReport
    {
        public TotalYearlyByItemPurchaseReport()
            : base(EntityBaseType.Purchase)
        {
        }

        public override string ReportGuid
        {
            get { return "3A05D5C3-64FC-4E2A-ABAC-03BE72CB835E"; }
        }
    }
}
