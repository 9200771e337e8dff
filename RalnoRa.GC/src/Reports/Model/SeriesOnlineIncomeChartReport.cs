/*
 * Builds a bar chart of totals per card series for one session date, shown on a widget. GetQuery
 * first moves the disco session to the chosen day and then selects from xdview_totalbyseries. A
 * private SeriesOnlineIncomeReport turns the rows into SeriesData, and SetValues stores that list,
 * which Values and Series then expose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Widgets;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	/// <summary>
	/// Bar chart of Total per card series; row parsing is delegated to the table report so both
	/// stay in step.
	/// </summary>
	public class SeriesOnlineIncomeChartReport : ChartReport
	{
		private ReportParameter<DateTime> _sessionDate;
		/// <summary>
		/// This report is used only for its row parsing; none of its own parameters are set here.
		/// </summary>
		private SeriesOnlineIncomeReport _report = new SeriesOnlineIncomeReport();
		private List<SeriesData> _values = new List<SeriesData>();

		public SeriesOnlineIncomeChartReport()
		{
			ParameterGroups = new List<ReportParameterGroup>();

			// The default is the moment of construction, but only its date part is used later.
			_sessionDate = new ReportParameter<DateTime>
			{
				Name = "SessionDate",
				Value = DateTime.Now,
				Caption = Language.Translate(45123),
				IsVisibleOnWidget = true
			};

			var group = new ReportParameterGroup
			{
				Parameters = new List<ReportParameter>()
			};
			group.Parameters.Add(_sessionDate);

			ParameterGroups.Add(group);
		}

		public override string ChartName => Language.Translate(45125);

		public override string Description => Language.Translate(45126);

		public override DiagramType DiagramType => DiagramType.XYDiagram;

		public override SeriesType SeriesType => SeriesType.Bar;

		public override string ArgumentDataMember => "SerieName";

		public override string ValueDataMember => "Total";

		public override string DisplayName => Language.Translate(45127);

		/// <summary>
		/// A new list is built on each read, wrapping whatever _values holds at that time, so it
		/// follows a later SetValues.
		/// </summary>
		public override List<ChartSeries> Series => new List<ChartSeries>
		{
			new ChartSeries(this)
			{
				Values =
				new List<object>
				{
					_values,
				},
				DisplayName = "SerieName"
			}
		};
		public override MyNumericFormat MyNumericFormat => MyNumericFormat.Number;

		public override bool ShowSeriesLabel => true;

		public override MyPointView MyPointView => MyPointView.Values;

		public override string Name => Language.Translate(45125);

		public override IList Values => _values;

		public override Type ValuesType => typeof(ChartSeries);

		public override ReportQuery GetQuery()
		{
			// Only the dates are compared, so a different time of day on the same date causes no
			// session switch.
			if (DiscoSessionManager.Instance.Config.SessionDate.Date != _sessionDate.Value.Date)
			{
				DiscoSessionManager.Instance.ChangeSessionDate(_sessionDate.Value);
			}

			var result = new ReportQuery();
			// The day is written as yyyy-MM-dd and matched against date(SessionDate), so every row
			// of that calendar day qualifies.
			result.Sql = $"select Name as SerieName, CardCount as SerieCards, Total as SerieTotal " +
				$"from xdview_totalbyseries " +
				$"where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');";

			return result;
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			return _report.GetValuesFromDataTable(data);
		}

		public override void SetValues(IList values)
		{
			// The cast throws InvalidCastException for any list that is not a List<SeriesData>.
			_values = (List<SeriesData>)values;
		}
	}
}
