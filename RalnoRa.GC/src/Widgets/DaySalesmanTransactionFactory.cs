/*
 * Creates a new DaySalesmanTransaction for a dashboard widget, fills its parameters from that
 * widget and returns it.
 */
namespace RalnoRa.GC.Widgets
{
    public class DaySalesmanTransactionFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            var cloudWidget = new DaySalesmanTransaction();
            cloudWidget.FillWidgetParamValues(widget, false);
            return cloudWidget;
        }
    }
}
