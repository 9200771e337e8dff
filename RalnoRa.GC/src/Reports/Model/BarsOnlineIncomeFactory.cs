/*
 * Two factory and widget pairs, one for a table widget and one for a chart widget. Each widget
 * hands its base class the report type it runs and a translated title. Each factory builds a fresh
 * widget, then lets it fill its parameter values from the given dashboard widget.
 */
using System;
using RalnoRa.GC.Widgets;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	public class BarsOnlineIncomeFactory : ICloudWidgetFactory
	{
		public ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget = null)
		{
			var widget = new BarsOnlineIncome();

			// dashboardWidget may be null, as the default argument allows; it is passed on
			// unchanged.
			widget.FillWidgetParamValues(dashboardWidget);
			return widget;
		}
	}

	[ClassTranslation(45107)]
	public class BarsOnlineIncome : DynamicWidgetTable
	{
		public BarsOnlineIncome() : base(typeof(BarsOnlineIncomeReport), Language.Translate(45107)) { }
	}

	[ClassTranslation(45108)]
	public class BarsOnlineIncomeChart : DynamicWidgetChart
	{
		public BarsOnlineIncomeChart() : base(typeof(BarsOnlineIncomeChartReport), Language.Translate(45108)) { }
	}

	public class BarsOnlineIncomeChartFactory : ICloudWidgetFactory
	{
		public ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget = null)
		{
			var widget = new BarsOnlineIncomeChart();

			widget.FillWidgetParamValues(dashboardWidget);
			return widget;
		}
	}
}
