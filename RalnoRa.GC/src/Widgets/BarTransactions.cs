/*
 * Exposes a BarTransactionsReport as an HTML dashboard widget, with one row in Values for each bar
 * the report's query returns. The layout has three lines: the bar number with its net total, the
 * quantity with its offers total, and a progress cell driven by BarRatio, which is that bar's
 * share of all bars' totals.
 */
using System;
using System.Collections.Generic;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
	public class BarTransactions : CloudWidgetBase
	{
		#region Properties
		private BarTransactionsReport report = new BarTransactionsReport();

		public override ReportBase Report => report;

		public override string Name => Language.Translate(45331);

		public override Framework.WidgetTypeId Type => Framework.WidgetTypeId.HTML;

		public override IWidgetConfiguration Configuration => new WidgetConfiguration()
		{
			ShowLabel = true,
			SupportsConfig = false,
			SupportsRefresh = true
		};

		public override List<List<IWidgetValueConfiguration>> ValuesConfiguration => new List<List<IWidgetValueConfiguration>>()
		{
			new List<IWidgetValueConfiguration>()
			{
				new WidgetValueConfiguration()
				{
					// A space here, and ": " on the quantity label below, is appended to the
					// translated text so the label sits apart from its value.
					DisplayName = Language.Translate(35100) + " ",
					DataType = WidgetValueDataKind.String,
					Name = nameof(BarTransactionsData.Bar),
					DisplayType = WidgetValueDisplayKind.Title,
					ShowEmpty = true
				},
				new WidgetValueConfiguration()
				{
					DataType =  WidgetValueDataKind.Currency,
					DataFormat = "EUR",
					Name = nameof(BarTransactionsData.TotalNet),
					DisplayType =  WidgetValueDisplayKind.Title,
					ShowEmpty = true
				}
			},
			new List<IWidgetValueConfiguration>()
			{
				new WidgetValueConfiguration()
				{
					DisplayName = Language.Translate(36490) + ": ",
					DataType = WidgetValueDataKind.String,
					Name = nameof(BarTransactionsData.Quantity),
					DisplayType = WidgetValueDisplayKind.Title,
					ShowEmpty = true
				},
				new WidgetValueConfiguration()
				{
					DataType =  WidgetValueDataKind.Currency,
					DataFormat = "EUR",
					Name = nameof(BarTransactionsData.TotalOffers),
					DisplayType =  WidgetValueDisplayKind.Title,
					ShowEmpty = true
				}
			},
			new List<IWidgetValueConfiguration>()
			{
				new WidgetValueConfiguration()
				{
					// This is the only cell without ShowEmpty or DataFormat set, so those take
					// WidgetValueConfiguration's defaults.
					DataType = WidgetValueDataKind.Percentage,
					Name = nameof(BarTransactionsData.BarRatio),
					DisplayType = WidgetValueDisplayKind.Progress,
				}
			}
		};

		/// <summary>
		/// Reads the report's property on each access, so the list rebuilt by
		/// GetValuesFromDataTable is seen without copying.
		/// </summary>
		public override List<Dictionary<string, object>> Values => report.WidgetValues;
		#endregion
	}
}
