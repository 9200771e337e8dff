/*
 * Creates a new MonthResume for a dashboard entry and applies FillWidgetParamValues with false
 * before returning it.
 */
using System;

namespace RalnoRa.GC.Widgets
{
    public class MonthResumeFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            var monthResume = new MonthResume();
            monthResume.FillWidgetParamValues(widget, false);
            return monthResume;
        }
    }
}
