/*
 * Exposes a BarCardResumeReport as an HTML dashboard widget. Report and Values both read the one
 * report instance the widget holds, so the widget shows whatever rows that report produced when it
 * last loaded. ValuesConfiguration lays those rows out as a grid of four lines with two cells
 * each. Every cell names a value key taken from a BarCardResumeData field.
 */
using System;
using System.Collections.Generic;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
	public class BarCardResume : CloudWidgetBase
	{
		#region Properties
		/// <summary>
		/// Created with the widget and never replaced, so Report, the base class's Refresh and
		/// Values all work on this same instance.
		/// </summary>
		private BarCardResumeReport report = new BarCardResumeReport();

		public override ReportBase Report => report;

		public override Framework.WidgetTypeId Type => Framework.WidgetTypeId.HTML;

		/// <summary>
		/// Built anew on every read. Each inner list is one display line, and each Name uses nameof
		/// so it follows a rename of the BarCardResumeData field it points at.
		/// </summary>
		public override List<List<IWidgetValueConfiguration>> ValuesConfiguration => new List<List<IWidgetValueConfiguration>>()
		{
			new List<IWidgetValueConfiguration>()
			{
				new WidgetValueConfiguration()
				{
					// No label here: the two caption cells show their own string values as titles,
					// paid first and unpaid second, the same order as the lines below.
					DisplayName = null,
					DataType = WidgetValueDataKind.String,
					DataFormat = null,
					Name = nameof(BarCardResumeData.paid_caption),
					DisplayType = WidgetValueDisplayKind.Title,
					ShowEmpty = true
				},
				new WidgetValueConfiguration()
				{
					DisplayName = null,
					DataType = WidgetValueDataKind.String,
					DataFormat = null,
					Name = nameof(BarCardResumeData.unpaid_caption),
					DisplayType = WidgetValueDisplayKind.Title,
					ShowEmpty = true
				}
			},
			new List<IWidgetValueConfiguration>()
			{
				new WidgetValueConfiguration()
				{
					// The card counts pair paid with the Green kind and unpaid with the Red kind.
					DisplayName = null,
					DataType = WidgetValueDataKind.Decimal,
					DataFormat = "1.0-0",
					Name = nameof(BarCardResumeData.paid_cards),
					DisplayType = WidgetValueDisplayKind.Green,
					ShowEmpty = true
				},
				new WidgetValueConfiguration()
				{
					DisplayName = null,
					DataType = WidgetValueDataKind.Decimal,
					DataFormat = "1.0-0",
					Name = nameof(BarCardResumeData.unpaid_cards),
					DisplayType = WidgetValueDisplayKind.Red,
					ShowEmpty = true
				}
			},
			new List<IWidgetValueConfiguration>()
			{
				new WidgetValueConfiguration()
				{
					DisplayName = null,
					DataType = WidgetValueDataKind.Currency,
					DataFormat = "EUR",
					Name = nameof(BarCardResumeData.paid_cards_value),
					DisplayType = WidgetValueDisplayKind.Title,
					ShowEmpty = true
				},
				new WidgetValueConfiguration()
				{
					DisplayName = null,
					DataType = WidgetValueDataKind.Currency,
					DataFormat = "EUR",
					Name = nameof(BarCardResumeData.unpaid_cards_value),
					DisplayType = WidgetValueDisplayKind.Title,
					ShowEmpty = true
				}
			},
			new List<IWidgetValueConfiguration>()
			{
				new WidgetValueConfiguration()
				{
					// Only this last line carries translated labels; the lines above show bare
					// values.
					DisplayName = Language.Translate(45317),
					DataType = WidgetValueDataKind.Currency,
					DataFormat = "EUR",
					Name = nameof(BarCardResumeData.card_average),
					DisplayType = WidgetValueDisplayKind.Title,
					ShowEmpty = true
				},
				new WidgetValueConfiguration()
				{
					DisplayName = Language.Translate(31087),
					DataType = WidgetValueDataKind.Decimal,
					DataFormat = "1.0-0",
					Name = nameof(BarCardResumeData.total_items),
					DisplayType = WidgetValueDisplayKind.Title,
					ShowEmpty = true
				}
			},
		};

		public override List<Dictionary<string, object>> Values => report.WidgetValues;

		public override string Name => Language.Translate(14191);

		public override IWidgetConfiguration Configuration => new WidgetConfiguration()
		{
			ShowLabel = true,
			SupportsConfig = false,
			SupportsRefresh = true
		};
		#endregion
	}
}
