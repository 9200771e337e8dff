/*
 * Returns a new MonthAnalysis for any dashboard widget, ignoring the argument, so each call gets
 * its own report.
 */
using Newtonsoft.Json;

using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class MonthAnalysisFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            return new MonthAnalysis();
        }
    }
}
