/*
 * Widget identifiers with explicit values from 3 to 32. Zero, 1 and 2 name no member, so
 * Enum.ToString on an unset WidgetID returns "0".
 */
namespace RalnoRa.Framework
{
    public enum WidgetID
    {
        /// <summary>
        /// NewsFeed is 3 here but 7 in WidgetTypeId, and Image is 7 here but 5 there, so never
        /// convert between the two enums by number.
        /// </summary>
        NewsFeed = 3,
        TotalSalesByMonthChartReport = 4,
        TotalSalesByFamilyChartReport = 5,
        TotalSalesBySalesmanChartReport = 6,
        Image = 7,
        TotalSalesByMonthForCustomerChartReport = 8,
        TotalSalesByYearChartReport = 9,
        TotalReceiptsByMonthForCustomerChartReport = 10,
        WebPage = 11,
        TopCustomersReport = 12,
        TopCustomersDebitReport = 13,
        TopCustomersReportByYearChart = 14,
        TopCustomersReportByYearReport = 15,
        TopCustomersDebitChartReport = 16,
        CustomerAgeBalanceChart = 17,
        CustomerAgeBalanceReport = 18,
        TotalMonthlySalesChartReport = 19,
        TopSuppliersDebitReport = 20,
        TopSuppliersReport = 21,
        TopSuppliersDebitChartReport = 22,
        TopSuppliersYearChartReport = 23,
        /// <summary>
        /// DynamicChart is 24 here but 3 in WidgetTypeId, and DynamicReport is 25 here but 4 there.
        /// A numeric cast from one enum to the other would therefore give the wrong member.
        /// </summary>
        DynamicChart = 24,
        DynamicReport = 25,
        MenuWidget = 26,
        TotalBalanceBusinessAccountWidget = 27,
        BusinessAccountLedgerToDepositWidget = 28,
        BusinessAccountTopLedgersByHeadingWidget = 29,
        BusinessAccountTopLedgersByCategoryWidget = 30,
        ServiceOrderReportWidget = 31,
        InterventionReportWidget = 32
    }
}
