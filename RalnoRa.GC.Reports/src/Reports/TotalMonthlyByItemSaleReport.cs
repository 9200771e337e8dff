/*
 * Ties the shared monthly-by-item report to sales and to purchases: each subclass passes its base
 * type to the shared constructor, which picks the document type and title, and returns its own
 * fixed report identifier.
 */
using System;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(39400)]
    [ReportDataType(typeof(TotalMonthlyByItemReportData))]
    public class TotalMonthlyByItemSalesReport : TotalMonthlyByItemReport
    {
        public TotalMonthlyByItemSalesReport() : base(RalnoRa.Utils.EntityBaseType.Sale)
        {
        }

        public override string ReportGuid => "BCED479E-40DB-49E6-B934-30BB3BD25CA8";
    }

    [ClassTranslation(46211)]
    [ReportDataType(typeof(TotalMonthlyByItemReportData))]
    public class TotalMonthlyByItemPurchaseReport : TotalMonthlyByItemReport
    {
        public TotalMonthlyByItemPurchaseReport() : base(RalnoRa.Utils.EntityBaseType.Purchase)
        {
        }

        public override string ReportGuid => "A3E15744-9771-4C20-AFD0-E1DBF9CB74A4";
    }
}
