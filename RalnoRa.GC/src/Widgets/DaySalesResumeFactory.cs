/*
 * Creates a DaySalesResume for a dashboard widget entry, copies that entry's parameter values into
 * it, then returns it.
 */
using RalnoRa.Framework;

namespace RalnoRa.GC.Widgets
{
    public class DaySalesResumeFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            DaySalesResume widgetData = new DaySalesResume();
            widgetData.FillWidgetParamValues(widget);
            return widgetData;
        }

    }
}
