/*
 * Fills the widget registry. Register hands WidgetService one factory for each string key, chart
 * widgets first and then table widgets. The two generic factory classes below link each key to a
 * report type through their type argument T. Each factory passes a fixed WidgetTypeId to the
 * WidgetFactory constructor, so the factory class decides the kind of widget and T decides the
 * report. A lookup of any key listed here depends on Register having run first.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.Framework.Services;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// This static holder keeps no state of its own. Calling Register again repeats the same
    /// Register calls, each with a new factory instance.
    /// </summary>
    public static class WidgetServices
    {
        /// <summary>
        /// Each key gets its own new factory instance. Two keys that name the same report class
        /// therefore hold separate factory objects, and ShowLegend or ShowValues set on one does
        /// not reach the other.
        /// </summary>
        public static void Register()
        {
            #region Chart reports
            // Each key is the string a saved widget layout uses to find its factory, so renaming a
            // key stops existing dashboards from resolving it. Keys must stay unique.
            WidgetService.Register("TotalSalesByMonthChartReportWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TotalSalesByMonthChartReport>());
            WidgetService.Register("TotalSalesByYearChartReportWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TotalSalesByYearChartReport>());
            WidgetService.Register("TotalSalesByFamilyChartReportWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TotalSalesByFamilyChartReport>());
            WidgetService.Register("TotalSalesBySalesmanChartReportWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TotalSalesBySalesmanChartReport>());
            WidgetService.Register("TotalSalesByMonthForCustomerChartReportWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TotalSalesByMonthForCustomerChartReport>());
            WidgetService.Register("TotalMonthlySalesChartReportWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TotalMonthlySalesChartReport>());
            WidgetService.Register("TotalReceiptsByMonthForCustomerChartReportWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TotalReceiptsByMonthForCustomerChartReport>());
            // The key's wording differs from the class it maps to,
            // TopSalesByCustomerYearChartReport. The key is the lookup string and is not built
            // from the class name, so it stays exactly as written.
            WidgetService.Register("TopCustomersReportByYearChartWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TopSalesByCustomerYearChartReport>());
            WidgetService.Register("TopCustomersDebitChartReportWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TopCustomersDebitChartReport>());
            WidgetService.Register("TopSuppliersYearChartReportWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TopSuppliersYearChartReport>());
            WidgetService.Register("TopSuppliersDebitChartReportWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TopSuppliersDebitChartReport>());
            // This key points at the global age-balance chart. The per-customer
            // CustomerAgeBalanceReport is registered only as a table widget, under
            // CustomerAgeBalanceReportWidget.
            WidgetService.Register("CustomerAgeBalanceChartWidget", new DynamicWidgetChartFactory<Reports.ChartReports.GlobalCustomerAgeBalanceChartReport>());
            WidgetService.Register("BusinessAccountTopLedgersByHeadingWidget", new DynamicWidgetChartFactory<Reports.ChartReports.BusinessAccountTopLedgersByHeadingChartReport>());
            WidgetService.Register("BusinessAccountTopLedgersByCategoryWidget", new DynamicWidgetChartFactory<Reports.ChartReports.BusinessAccountTopLedgersByCategoryChartReport>());
            WidgetService.Register("TotalSalesAndPurchasesByMonthWidget", new DynamicWidgetChartFactory<Reports.ChartReports.TotalSalesAndPurchasesByMonthChartReport>());

            // These chart widgets are backed by report model types rather than the dedicated chart
            // report classes above.
            WidgetService.Register("TotalSalesPerDay", new DynamicWidgetChartFactory<Reports.Model.TotalSalesPerDayReport>());
            // Keys need no Widget suffix. These are plain strings like every other key.
            WidgetService.Register("TotalPurchasesPerDay", new DynamicWidgetChartFactory<Reports.Model.TotalPurchasesPerDayReport>());

            // These three keys are the same as their report class names. Their table counterparts
            // in the report section add a ReportWidget suffix and use different classes, for
            // example BarsOnlineIncomeReport rather than BarsOnlineIncomeChartReport.
            WidgetService.Register("SeriesOnlineIncomeChartReport", new DynamicWidgetChartFactory<Reports.Model.SeriesOnlineIncomeChartReport>());
            WidgetService.Register("CardOnlineStatusChartReport", new DynamicWidgetChartFactory<Reports.Model.CardOnlineStatusChartReport>());
            WidgetService.Register("BarsOnlineIncomeChartReport", new DynamicWidgetChartFactory<Reports.Model.BarsOnlineIncomeChartReport>());

            #endregion

            #region Report reports
            // A report class may be registered twice: once here as a table widget and once above
            // as a chart widget, under different keys and factory types.
            WidgetService.Register("TopCustomersReportWidget", new DynamicWidgetReportFactory<Reports.Model.TopCustomersReport>());
            WidgetService.Register("TopCustomersReportByYearReportWidget", new DynamicWidgetReportFactory<Reports.ChartReports.TopSalesByCustomerYearChartReport>());
            WidgetService.Register("TopSalesByEntityReportWidget", new DynamicWidgetReportFactory<Reports.Model.TotalSalesByEntityReport>());
            WidgetService.Register("CustomerAgeBalanceReportWidget", new DynamicWidgetReportFactory<Reports.Model.CustomerAgeBalanceReport>());
            WidgetService.Register("GlobalCustomerAgeBalanceReportWidget", new DynamicWidgetReportFactory<Reports.ChartReports.GlobalCustomerAgeBalanceChartReport>());
            WidgetService.Register("TopSuppliersReportWidget", new DynamicWidgetReportFactory<Reports.Model.TopSuppliersReport>());
            WidgetService.Register("TopSuppliersDebitReportWidget", new DynamicWidgetReportFactory<Reports.ChartReports.TopSuppliersDebitChartReport>());
            WidgetService.Register("TotalBalanceBusinessAccountWidget", new DynamicWidgetReportFactory<Reports.Model.BusinessAccountTotalsReport>());
            WidgetService.Register("BusinessAccountLedgerToDepositWidget", new DynamicWidgetReportFactory<Reports.Model.BusinessAccountLedgerToDepositReport>());
            // These report classes sit directly in the Reports namespace rather than
            // Reports.Model. The generic constraint still requires each of them to derive from
            // Reports.Model.ReportBase.
            WidgetService.Register("InterventionReportWidget", new DynamicWidgetReportFactory<Reports.InterventionWidgetReport>());
            // This key ends in Data rather than Widget. That spelling is part of the key itself.
            WidgetService.Register("InterventionByStatusData", new DynamicWidgetReportFactory<Reports.InterventionByStatusReport>());
            WidgetService.Register("ServiceOrderReportWidget", new DynamicWidgetReportFactory<Reports.ServiceOrderWidgetReport>());
            WidgetService.Register("ProductionOrderReportWidget", new DynamicWidgetReportFactory<Reports.Model.ProductionOrderReport>());
            WidgetService.Register("ProductionOrderDetailReportWidget", new DynamicWidgetReportFactory<Reports.Model.ProductionOrderDetailReport>());
            WidgetService.Register("TopCustomersDebitReportWidget", new DynamicWidgetReportFactory<Reports.ChartReports.TopCustomersDebitChartReport>());
            WidgetService.Register("ItemsLeastSoldWidget", new DynamicWidgetReportFactory<Reports.Model.ItemsLeastSoldReport>());
            WidgetService.Register("ItemsGroupsLeastSoldWidget", new DynamicWidgetReportFactory<Reports.Model.ItemsGroupsLeastSoldReport>());
            WidgetService.Register("CustomerReturnRateWidget", new DynamicWidgetReportFactory<Reports.Model.CustomerReturnRateReport>());
            WidgetService.Register("TotalsCashierAccountsWidget", new DynamicWidgetReportFactory<Reports.Model.TotalsCashierAccountsReport>());
            WidgetService.Register("CustomerAccountWidget", new DynamicWidgetReportFactory<Reports.Model.CustomerAccountReport>());
            WidgetService.Register("ListingPendingReportWidget", new DynamicWidgetReportFactory<Reports.Model.ListingPendingReport>());
            WidgetService.Register("BusinessAccountLedgerWidget", new DynamicWidgetReportFactory<Reports.Model.BusinessAccountReport>());
            WidgetService.Register("ItemContractSalesReportWidget", new DynamicWidgetReportFactory<Reports.Model.ItemContractSalesReport>());
            WidgetService.Register("ItemContractDetailSalesReportWidget", new DynamicWidgetReportFactory<Reports.Model.ItemContractDetailSalesReport>());
            WidgetService.Register("VouchersReportWidget", new DynamicWidgetReportFactory<Reports.Model.VoucherReport>());
            WidgetService.Register("IssuedDocumentsReportWidget", new DynamicWidgetReportFactory<Reports.Model.IssuedDocumentsReport>());

            // Report-side counterparts of the online income and status charts registered in the
            // chart section.
            WidgetService.Register("TerminalsOnlineIncomeReportWidget", new DynamicWidgetReportFactory<Reports.Model.TerminalsOnlineIncomeReport>());
            WidgetService.Register("BarsOnlineIncomeReportWidget", new DynamicWidgetReportFactory<Reports.Model.BarsOnlineIncomeReport>());
            WidgetService.Register("CardOnlineStatusReportWidget", new DynamicWidgetReportFactory<Reports.Model.CardOnlineStatusReport>());
            WidgetService.Register("SeriesOnlineIncomeReportWidget", new DynamicWidgetReportFactory<Reports.Model.SeriesOnlineIncomeReport>());
            #endregion
        }
    }
    /// <summary>
    /// Factory for table-style widgets. The type argument fixes which report the widget shows, and
    /// the widget type is always DynamicReport.
    /// </summary>
    public class DynamicWidgetReportFactory<T>: WidgetFactory where T : Reports.Model.ReportBase
    {
        /// <summary>
        /// Every report factory gets WidgetType DynamicReport and, through the one-argument base
        /// constructor, the WidgetKeyId "DynamicReport". WidgetKeyId alone therefore cannot tell
        /// two registrations apart; the key passed to WidgetService.Register does that.
        /// </summary>
        public DynamicWidgetReportFactory() : base(Framework.WidgetTypeId.DynamicReport)
        {
        }

        /// <summary>
        /// The base overload reads a palette only from the two chart config types. A
        /// ReportWidgetConfig therefore leaves the caller's ChartPalette unchanged, and isNew is
        /// passed through as given.
        /// </summary>
        public override IWidget BuildWidget(int ChartPalette =0, bool isNew = false)
        {
            return null;
        }
    }
    /// <summary>
    /// Factory for chart-style widgets. The type argument fixes which report the widget shows, and
    /// the widget type is always DynamicChart.
    /// </summary>
    public class DynamicWidgetChartFactory<T> : WidgetFactory where T : Reports.Model.ReportBase
    {
        /// <summary>
        /// Each chart factory shares the WidgetKeyId "DynamicChart" in the same way. Its ShowLegend
        /// and ShowValues change only when the base config overload is given a chart config.
        /// </summary>
        public DynamicWidgetChartFactory() : base(Framework.WidgetTypeId.DynamicChart)
        {
        }

        /// <summary>
        /// Through the base config overload, a ChartWidgetConfig with ChartPalette 3 turns a call
        /// made with ChartPalette 0 into a call here with 3. If the config is a
        /// ChartWithParamWidgetConfig, its values are the ones that apply.
        /// </summary>
        public override IWidget BuildWidget(int ChartPalette = 0, bool isNew = false)
        {
            return null;
        }

    }
}
