/*
 * Fixes the group totals report to goods receiving notes, so the base class negates quantity, cost
 * and discounts and removes the credit, debit, profit and margin columns.
 */
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31220)]
    [ReportDataType(typeof(TotalByGroupData))]
    public class TotalPurchasesByGroupReport : TotalByGroupReport
    {

        public TotalPurchasesByGroupReport() : base(EDocumentType.GoodsReceivingNote)
        {

        }

        public override string ReportGuid
        {
            get
            {
                return "E4001B50-BE68-493A-B7F5-75BE2D5E4C90";
            }
        }
    }
}
