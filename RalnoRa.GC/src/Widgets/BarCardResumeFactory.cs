/*
 * Builds a BarCardResume widget and fills its parameter values from the given dashboard widget
 * before returning it.
 */
using Newtonsoft.Json;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
	public class BarCardResumeFactory : ICloudWidgetFactory
	{
		public ICloudWidget CreateWidgetData(DashboardWidget widget)
		{
			BarCardResume cloudWidget = new BarCardResume();
			cloudWidget.FillWidgetParamValues(widget, false);
			return cloudWidget;
		}
	}
}
