using System;
using RalnoRa.GC.Widgets;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	/// <summary>
	/// Builds the terminal income table widget and applies saved dashboard parameters;
	/// dashboardWidget may be null.
	/// </summary>
	public class TerminalsOnlineIncomeFactory : ICloudWidgetFactory
	{
		public ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget = null)
		{
			var widget = new TerminalsOnlineIncome();

			widget.FillWidgetParamValues(dashboardWidget);
			return widget;
		}
	}

	[ClassTranslation(45121)]
	public class TerminalsOnlineIncome : DynamicWidgetTable
	{
		public TerminalsOnlineIncome() : base(typeof(TerminalsOnlineIncomeReport), Language.Translate(45121)) { }
	}
}
