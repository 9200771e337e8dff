/*
 * Fixes the group totals report to sales invoices, which keeps every column and the unsigned sums,
 * and gives it its own constant ReportGuid.
 */
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31220)]
    [ReportDataType(typeof(TotalByGroupData))]
    public class TotalSalesByGroupReport : TotalByGroupReport
    {

        public TotalSalesByGroupReport() : base(EDocumentType.SalesInvoice)
        {

        }

        public override string ReportGuid
        {
            get
            {
                return "F33E9BEF-96E3-46FA-9AD6-5873015947E7";
            }
        }
    }
}
