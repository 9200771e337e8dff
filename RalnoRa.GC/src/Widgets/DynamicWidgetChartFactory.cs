/*
 * Resolves a dashboard widget's ReportId to a registered widget service and builds a
 * DynamicWidgetChart for the report type that service is generic over.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class DynamicWidgetChartFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget)
        {
            if (dashboardWidget != null && !string.IsNullOrEmpty(dashboardWidget.ReportId))
            {
                var factory = Framework.Services.WidgetService.GetService(dashboardWidget.ReportId);
                if (factory != null)
                {
                    // The report type is the first generic argument of the service's runtime type,
                    // so the service must be a constructed generic type.
                    Type type = factory.GetType().GetGenericArguments()[0];

                    if (type != null)
                    {
                        var widgetData = new DynamicWidgetChart(type, dashboardWidget.Description);
                        widgetData.FillWidgetParamValues(dashboardWidget);

                        return widgetData;
                    }
                }

            }

            return null;
        }
    }

}
