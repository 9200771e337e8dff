/*
 * Creates a new DocumentSeries widget for a dashboard widget entry and copies that entry's
 * parameter values into it before returning it.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class DocumentSeriesFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            var widgetData = new DocumentSeries();
            widgetData.FillWidgetParamValues(widget);

            return widgetData;
        }
    }
}
