/*
 * Exposes the card-status report as a dashboard table widget and its chart variant as a chart
 * widget, each with its own factory. Each factory creates a fresh widget and fills its parameter
 * values from the given dashboard widget, which is null by default.
 */
using System;
using RalnoRa.GC.Widgets;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	[ClassTranslation(45112)]
	public class CardOnlineStatus : DynamicWidgetTable
	{
		public CardOnlineStatus() : base(typeof(CardOnlineStatusReport), Language.Translate(45112)) { }
	}

	public class CardOnlineStatusFactory : ICloudWidgetFactory
	{
		public ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget = null)
		{
			var widget = new CardOnlineStatus();
			widget.FillWidgetParamValues(dashboardWidget);
			return widget;
		}
	}

	[ClassTranslation(45117)]
	public class CardOnlineStatusChart : DynamicWidgetChart
	{
		public CardOnlineStatusChart() : base(typeof(CardOnlineStatusChartReport), Language.Translate(45117)) { }
	}

	public class CardOnlineStatusChartFactory : ICloudWidgetFactory
	{
		public ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget = null)
		{
			var widget = new CardOnlineStatusChart();
			widget.FillWidgetParamValues(dashboardWidget);
			return widget;
		}
	}
}
