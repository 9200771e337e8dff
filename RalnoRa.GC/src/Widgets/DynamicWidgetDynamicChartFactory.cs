using System;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class DynamicWidgetDynamicChartFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget)
        {
            // Only a valid GUID report id builds the widget; anything else returns null.
            if (dashboardWidget != null && !string.IsNullOrEmpty(dashboardWidget.ReportId) && Guid.TryParse(dashboardWidget.ReportId, out Guid guid))
            {
                var widgetData = new DynamicWidgetDynamicChart(guid, dashboardWidget.Description);
                widgetData.FillWidgetParamValues(dashboardWidget);

                return widgetData;
            }

            return null;
        }
    }

}
