/*
 * Creates a new MonthDailySales widget for a dashboard entry and applies FillWidgetParamValues
 * with false before returning it.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Widgets
{
    public class MonthDailySalesFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            var monthDailySales = new MonthDailySales();
            monthDailySales.FillWidgetParamValues(widget, false);
            return monthDailySales;
        }
    }
}
