using System;
using RalnoRa.GC.Widgets;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	/// <summary>
	/// Chart widget of the income per card series.
	/// </summary>
	[ClassTranslation(45125)]
	public class SeriesOnlineIncome : DynamicWidgetChart
	{
		public SeriesOnlineIncome() : base(typeof(SeriesOnlineIncomeChartReport), Language.Translate(45125)) { }
	}

	/// <summary>
	/// Builds the series income chart widget and applies saved dashboard parameters;
	/// dashboardWidget may be null.
	/// </summary>
	public class SeriesOnlineIncomeFactory : ICloudWidgetFactory
	{
		public ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget = null)
		{
			var widget = new SeriesOnlineIncome();

			widget.FillWidgetParamValues(dashboardWidget);
			return widget;
		}
	}
}
