/*
 * Charts paid against not-paid card totals for one session date as a pie. GetQuery returns a
 * two-statement batch, and Refresh runs it as one multi-table query. GetValuesFromDataSet then
 * reads table 0 as paid and table 1 as not paid, each from its first row. Refresh stores the
 * resulting two-item list and raises the Values change and ReportRefreshed whether or not data
 * came back.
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
	public class CardOnlineStatusChartReport : ChartReport
	{
		private ReportParameter<DateTime> _sessionDate;
		private CardOnlineStatusReport _report = new CardOnlineStatusReport();
		private List<StatusCards> _values = new List<StatusCards>();

		public CardOnlineStatusChartReport()
		{
			ParameterGroups = new List<ReportParameterGroup>();

			_sessionDate = new ReportParameter<DateTime>
			{
				Name = "SessionDate",
				Value = DateTime.Now,
				Caption = Language.Translate(45111),
				IsVisibleOnWidget = true
			};

			var group = new ReportParameterGroup
			{
				Parameters = new List<ReportParameter>()
			};
			group.Parameters.Add(_sessionDate);

			ParameterGroups.Add(group);
		}

		public override string ChartName => Language.Translate(45117);

		public override string Description => Language.Translate(45118);

		public override DiagramType DiagramType => DiagramType.XYDiagram;

		public override SeriesType SeriesType => SeriesType.Pie;

		public override string ArgumentDataMember => "CardStatus";

		public override string ValueDataMember => "TotalIncome";

		public override string DisplayName => Language.Translate(45119);

		public override List<ChartSeries> Series => new List<ChartSeries>
		{
			new ChartSeries(this)
			{
				Values =
				new List<object>
				{
					_values,
				},
				DisplayName = "CardStatus"
			}
		};
		public override MyNumericFormat MyNumericFormat => MyNumericFormat.Number;

		public override bool ShowSeriesLabel => true;

		public override MyPointView MyPointView => MyPointView.Values;

		public override string Name => "CardOnlineStatusChartReport";

		public override IList Values => _values;

		public override Type ValuesType => typeof(ChartSeries);

		public override ReportQuery GetQuery()
		{
			// Compared and changed by calendar day only, so the time of day on the parameter never
			// triggers a change.
			if (DiscoSessionManager.Instance.Config.SessionDate.Date != _sessionDate.Value.Date)
			{
				DiscoSessionManager.Instance.ChangeSessionDate(_sessionDate.Value.Date);
			}

			var result = new ReportQuery();
			// Statement order fixes the table indexes: the paid view is table 0 and the not-paid
			// view is table 1.
			result.Sql = $"select cardcount, total from  xdview_totalpaid where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');" +
				$"select cardcount, total from  xdview_totalnotpaid where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');";

			return result;
		}

		public IList GetValuesFromDataSet(DataSet data)
		{
			var result = new List<StatusCards>();

			// Both rows start at zero, so a missing result still yields a labelled entry with zero
			// totals.
			var paid = new StatusCards
			{
				CardStatus = Language.Translate(15016),
				TotalCards = 0,
				TotalIncome = 0
			};

			var notPaid = new StatusCards
			{
				CardStatus = Language.Translate(15017),
				TotalCards = 0,
				TotalIncome = 0
			};

			FillCardTotals(data, 0, ref paid);
			FillCardTotals(data, 1, ref notPaid);
			
			result.Add(paid);
			result.Add(notPaid);

			return result;
		}

		/// <summary>
		/// Reads only the first row, taking column 0 as the card count and column 1 as the total. A
		/// null cell becomes an empty string and fails parsing, and so does a count like "3.0";
		/// either way the value is 0. The total is rounded half away from zero, so 12.345 becomes
		/// 12.35. The set must contain the requested table index, or the Tables indexer throws.
		/// </summary>
		private void FillCardTotals(DataSet set, int tableIndex, ref StatusCards card)
		{
			var dt = set.Tables[tableIndex];

			int totalCards;
			decimal total;

			if (dt.Rows.Count > 0)
			{
				if (!int.TryParse(dt.Rows[0][0].ToString(), out totalCards))
				{
					totalCards = 0;
				}

				if (!decimal.TryParse(dt.Rows[0][1].ToString(), out total))
				{
					total = 0;
				}
			}
			else
			{
				totalCards = 0;
				total = 0;
			}

			card.TotalCards = totalCards;
			card.TotalIncome = Math.Round(total, 2, MidpointRounding.AwayFromZero);
		}

		public override void SetValues(IList values)
		{
			_values = (List<StatusCards>)values;
		}

		public override void Refresh()
		{
			// A null DataSet leaves the previous values in place, but listeners are still notified
			// below.
			var data = ReportDataProvider.GetInstance().ExecuteMultipleQuery(GetQuery(), ParameterGroups);

			if (data != null)
			{
				SetValues(GetValuesFromDataSet(data));
			}

			RaisePropertyChanged("Values");
			ReportRefreshed?.Invoke(this, EventArgs.Empty);
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			// Rows come from GetValuesFromDataSet instead; this single-table path yields null.
			return null;
		}
	}
}
