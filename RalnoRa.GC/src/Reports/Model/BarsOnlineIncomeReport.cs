/*
 * Builds per-bar income figures for one session date, both as a table report and as a bar chart.
 * Both reports query the same view for the chosen day, after first moving the shared session
 * manager to that date if it differs. The table report turns each result row into a
 * TotalPerBarData and keeps a dictionary form of it for widget display. The chart report hands row
 * parsing to an inner table report and plots Total against BarId. SetValues in either report
 * expects the list that GetValuesFromDataTable returned, because it casts back to
 * List<TotalPerBarData>.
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
	/// Row shape shared by both reports; the parser stores every amount already rounded to two
	/// decimals.
	/// </summary>
	public class TotalPerBarData
	{
		[DisplayNameLocalized(35100)]
		public string BarId { get; set; }

		[AmountCellTemplateAttribute]
		[DisplayNameLocalized(14431)]
		public decimal TotalInternal { get; set; }

		[AmountCellTemplateAttribute]
		[DisplayNameLocalized(15020)]
		public decimal TotalOffers { get; set; }

		[AmountCellTemplateAttribute]
		public decimal Total { get; set; }
	}

	public class BarsOnlineIncomeReport : ReportBase
	{
		/// <summary>
		/// Visible on the widget but not configurable (AllowConfig false); it starts at the current
		/// time, and only its day part reaches the SQL filter.
		/// </summary>
		private ReportParameter<DateTime> _sessionDate;
		private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();
		private List<TotalPerBarData> _values = new List<TotalPerBarData>();

		public BarsOnlineIncomeReport()
		{
			ParameterGroups = new List<ReportParameterGroup>();

			_sessionDate = new ReportParameter<DateTime>
			{
				Name = "sessionDate",
				Value = DateTime.Now,
				Caption = Language.Translate(45106),
				IsVisibleOnWidget = true,
				AllowConfig = false
			};

			var group = new ReportParameterGroup
			{
				Parameters = new List<ReportParameter>()
			};
			group.Parameters.Add(_sessionDate);

			ParameterGroups.Add(group);
		}

		public List<Dictionary<string, object>> WidgetValues => _widgetValues;

		public override string Name => Language.Translate(45107);

		public override IList Values => _values;

		public override Type ValuesType => typeof(TotalPerBarData);

		public override ReportQuery GetQuery()
		{
			// The session manager holds a shared current date, and it is moved to this report's
			// date before querying. Full DateTime values are compared here, so a different time of
			// day also triggers the change.
			if (DiscoSessionManager.Instance.Config.SessionDate != _sessionDate.Value)
			{
				DiscoSessionManager.Instance.ChangeSessionDate(_sessionDate.Value);
			}

			// The date is formatted as yyyy-MM-dd and wrapped in SQL date(), so the filter matches
			// on the day only. The parser reads the columns back by name: Bar, TotalInternal,
			// TotalOffers, Total.
			var sql = $@"
						select
							Bar, TotalInternal, TotalOffers, Total
							from xdview_totalsbybar
							where
								date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}')";

			return new ReportQuery
			{
				Sql = sql
			};
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			var result = new List<TotalPerBarData>();

			// Rebuilt on every call so that dictionaries from an earlier result never pile up; an
			// empty table leaves it empty.
			_widgetValues = new List<Dictionary<string, object>>();

			// Each amount goes through its string form into Convert.ToDecimal, then Math.Round to
			// two places using the default to-even rule: 12.345 becomes 12.34, while 12.355
			// becomes 12.36.
			for (var i = 0; i < data.Rows.Count; i++)
			{
				// Columns are read by name; a null amount cell is read as zero.
				var objData = new TotalPerBarData
				{
					BarId = data.Rows[i]["Bar"].ToString(),
					TotalInternal = data.Rows[i].IsNull("TotalInternal") ? 0m : Math.Round(Convert.ToDecimal(data.Rows[i]["TotalInternal"].ToString()), 2),
					TotalOffers = data.Rows[i].IsNull("TotalOffers") ? 0m : Math.Round(Convert.ToDecimal(data.Rows[i]["TotalOffers"].ToString()), 2),
					Total = data.Rows[i].IsNull("Total") ? 0m : Math.Round(Convert.ToDecimal(data.Rows[i]["Total"].ToString()), 2)
				};

				result.Add(objData);

				// The dictionary form of the same object feeds WidgetValues, which keeps it in the
				// same row order as the returned list.
				_widgetValues.Add(objData.ToDictionary());
			}

			return result;
		}

		public override void SetValues(IList values)
		{
			// Casts back to the concrete list type; passing any other IList type throws
			// InvalidCastException.
			_values = (List<TotalPerBarData>)values;
		}
	}

	public class BarsOnlineIncomeChartReport : ChartReport
	{
		private ReportParameter<DateTime> _sessionDate;
		/// <summary>
		/// Inner table report used only for row parsing; its own parameters and session date are
		/// never consulted.
		/// </summary>
		private BarsOnlineIncomeReport _report = new BarsOnlineIncomeReport();
		private List<TotalPerBarData> _values = new List<TotalPerBarData>();

		public BarsOnlineIncomeChartReport()
		{
			ParameterGroups = new List<ReportParameterGroup>();

			// Named "SessionDate" here, unlike "sessionDate" in the table report, and AllowConfig
			// is not set here.
			_sessionDate = new ReportParameter<DateTime>
			{
				Name = "SessionDate",
				Value = DateTime.Now,
				Caption = Language.Translate(45106),
				IsVisibleOnWidget = true
			};

			var group = new ReportParameterGroup
			{
				Parameters = new List<ReportParameter>()
			};
			group.Parameters.Add(_sessionDate);

			ParameterGroups.Add(group);
		}

		public override string ChartName => Language.Translate(45108);

		public override string Description => Language.Translate(45109);

		public override DiagramType DiagramType => DiagramType.XYDiagram;

		public override SeriesType SeriesType => SeriesType.Bar;

		/// <summary>
		/// Both data members name TotalPerBarData properties, so each bar is a BarId with its Total
		/// as the value.
		/// </summary>
		public override string ArgumentDataMember => "BarId";

		public override string ValueDataMember => "Total";

		public override string DisplayName => Language.Translate(45110);

		/// <summary>
		/// A new single-series list is built on every read and wraps the current _values, so it
		/// reflects the latest SetValues.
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
				DisplayName = "BarId"
			}
		};
		public override MyNumericFormat MyNumericFormat => MyNumericFormat.Number;

		public override bool ShowSeriesLabel => true;

		public override MyPointView MyPointView => MyPointView.Values;

		public override string Name => Language.Translate(45108);

		public override IList Values => _values;

		public override Type ValuesType => typeof(ChartSeries);

		public override ReportQuery GetQuery()
		{
			// Same session-date sync and day-only query as the table report.
			if (DiscoSessionManager.Instance.Config.SessionDate != _sessionDate.Value)
			{
				DiscoSessionManager.Instance.ChangeSessionDate(_sessionDate.Value);
			}

			var sql = $@"
						select
							Bar, TotalInternal, TotalOffers, Total
							from xdview_totalsbybar
							where
								date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}')";

			return new ReportQuery
			{
				Sql = sql
			};
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			// Parsing also rebuilds the inner report's WidgetValues, which this chart never reads.
			return _report.GetValuesFromDataTable(data);
		}

		public override void SetValues(IList values)
		{
			_values = (List<TotalPerBarData>)values;
		}
	}
}
