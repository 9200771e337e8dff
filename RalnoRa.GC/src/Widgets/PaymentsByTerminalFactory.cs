/*
 * Creates a new PaymentsByTerminal widget for a dashboard entry and applies FillWidgetParamValues
 * with false before returning it.
 */
using System;

namespace RalnoRa.GC.Widgets
{
    public class PaymentsByTerminalFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            var paymentsByTerminal = new PaymentsByTerminal();
            paymentsByTerminal.FillWidgetParamValues(widget, false);
            return paymentsByTerminal;
        }
    }
}
