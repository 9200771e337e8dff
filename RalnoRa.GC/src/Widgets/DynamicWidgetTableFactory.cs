/*
 * Builds a table widget for a dashboard entry. It looks up the service registered under the
 * entry's ReportId and uses the first generic type argument of that service's runtime type as the
 * report type. The new table's parameter values are then filled from the entry. It returns null
 * when the entry, its id or the service is missing.
 */
using RalnoRa.Framework;
using RalnoRa.Framework.Services;

namespace RalnoRa.GC.Widgets
{
    public class DynamicWidgetTableFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget)
        {
            if (dashboardWidget == null || string.IsNullOrEmpty(dashboardWidget.ReportId))
            {
                return null;
            }

            var reportFactory = WidgetService.GetService(dashboardWidget.ReportId);

            if (reportFactory == null)
            {
                return null;
            }

            var reportType = reportFactory.GetType().GetGenericArguments()[0];
            if (reportType == null)
            {
                return null;
            }

            var widgetTable = new DynamicWidgetTable(reportType, dashboardWidget.Description);
            widgetTable.FillWidgetParamValues(dashboardWidget, false);

            return widgetTable;
        }
    }
}
