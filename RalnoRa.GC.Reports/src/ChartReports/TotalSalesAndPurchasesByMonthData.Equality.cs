/*
 * Gives chart rows value equality on Month, Total and DocumentType, and only when the runtime
 * types match exactly.
 */
using System;

namespace RalnoRa.GC.Reports.ChartReports
{
    public partial class TotalSalesAndPurchasesByMonthData
    {
        public TotalSalesAndPurchasesByMonthData()
        {
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (obj == this)
                return true;

            if (obj.GetType() == this.GetType())
            {
                TotalSalesAndPurchasesByMonthData temp = obj as TotalSalesAndPurchasesByMonthData;
                return Month == temp.Month
                    && Total == temp.Total
                    && DocumentType == temp.DocumentType;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Every instance returns the same hash. That stays consistent with Equals whatever the
            // field values are.
            return "crm_documents_totalperquarter".GetHashCode();
        }
    }

}
