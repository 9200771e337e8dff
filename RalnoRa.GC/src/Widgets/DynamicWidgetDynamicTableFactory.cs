/*
 * Builds a dynamic-table widget from a dashboard entry whose ReportId parses as a guid; any other
 * input yields null.
 */
using System;

namespace RalnoRa.GC.Widgets
{
    public class DynamicWidgetDynamicTableFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget)
        {
            Guid reportGuid;

            if (dashboardWidget != null &&
                !string.IsNullOrEmpty(dashboardWidget.ReportId) &&
                Guid.TryParse(dashboardWidget.ReportId, out reportGuid))
            {
                // The entry's Description becomes the widget's name override; parameter values are
                // filled in only after construction.
                var widgetData = new DynamicWidgetDynamicTable(reportGuid, dashboardWidget.Description);
                widgetData.FillWidgetParamValues(dashboardWidget, false);
                return widgetData;
            }
            return null;
        }
    }
}
