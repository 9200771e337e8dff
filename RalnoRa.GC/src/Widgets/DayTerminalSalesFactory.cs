/*
 * Creates a DayTerminalSales table widget for a dashboard widget entry, copies that entry's
 * parameter values into it, then returns it.
 */
using RalnoRa.Framework;

namespace RalnoRa.GC.Widgets
{
    public class DayTerminalSalesFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            DayTerminalSales widgetData = new DayTerminalSales();
            widgetData.FillWidgetParamValues(widget);
            return widgetData;
        }

    }
}
