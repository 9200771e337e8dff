namespace RalnoRa.GC.Widgets
{
    public class DaySalesmanTransactionFactory : ICloudWidgetFactory
    {
        /// <summary>
        /// The second argument to FillWidgetParamValues is passed as false for this widget.
        /// </summary>
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            var cw = new DaySalesmanTransaction();
            cw.FillWidgetParamValues(widget, false);
            return cw;
        }
    }
}
