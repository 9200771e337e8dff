/*
 * Builds a BarTransactions widget, fills its parameter values from the given dashboard widget and
 * returns it.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
	public class BarTransactionsFactory : ICloudWidgetFactory
	{
		public ICloudWidget CreateWidgetData(DashboardWidget widget)
		{
			BarTransactions cloudWidget = new BarTransactions();
			cloudWidget.FillWidgetParamValues(widget, false);
			return cloudWidget;
		}
	}
}
