/*
 * Tabulates nine card-status totals for one session date. GetQuery moves the shared session
 * manager to the report's day if needed and returns a batch of nine statements, each against its
 * own view. Refresh runs the batch as one multi-table query, GetValuesFromDataSet maps each result
 * table to a labelled StatusCards row, and SetValues stores the list. Every row reports a card
 * count and an income total taken from the first row of its table. Listeners are notified after
 * each Refresh, even when no data came back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Widgets;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	/// <summary>
	/// One labelled status line; the chart report fills the same shape for two of these statuses.
	/// </summary>
	public class StatusCards
	{
		[DisplayNameLocalized(14544)]
		public string CardStatus { get; set; }

		[DisplayNameLocalized(30826)]
		public int TotalCards { get; set; }

		[AmountCellTemplateAttribute]
		[DisplayNameLocalized(35244)]
		public decimal TotalIncome { get; set; }
	}

	public class CardOnlineStatusReport : ReportBase
	{
		/// <summary>
		/// Null until the first SetValues, so Values returns null before any Refresh that returns
		/// data.
		/// </summary>
		private List<StatusCards> _values;
		private ReportParameter<DateTime> _sessionDate;

		public CardOnlineStatusReport()
		{
			ParameterGroups = new List<ReportParameterGroup>();

			_sessionDate = new ReportParameter<DateTime>
			{
				Name = "SessionDate",
				Value = DateTime.Now,
				Caption = Language.Translate(45111),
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

		public override string Name => Language.Translate(45112);

		public override IList Values => _values;

		public override Type ValuesType => typeof(StatusCards);

		public override ReportQuery GetQuery()
		{
			// Compares and changes by date only, which keeps the session manager on the same day
			// as the filter below.
			if (DiscoSessionManager.Instance.Config.SessionDate.Date != _sessionDate.Value.Date)
			{
				DiscoSessionManager.Instance.ChangeSessionDate(_sessionDate.Value.Date);
			}

			var result = new ReportQuery();
			// Statement order defines the table indexes read later: 0 entrance, 1 paid, 2 not
			// paid, 3 locked, 4 signed, 5 minimum consumptions, 6 paid entrances, 7 cloaks, 8
			// internals. Adding or reordering statements shifts these indexes.
			result.Sql =
				$"select cardcount, total from  xdview_totalentrance where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');" +
				$" select cardcount, total from  xdview_totalpaid where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');" +
				$"select cardcount, total from  xdview_totalnotpaid where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');" +
				$"select cardcount, total from  xdview_totallocked where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');" +
				$"select cardcount, total from  xdview_totalsigned where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');" +
				$"select cardcount, total from  xdview_totalminconsumptions where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');" +
				$"select cardcount, total from  xdview_totalpaidentrances where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');" +
				$"select cardcount, total from  xdview_totalcloaks where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');" +
				$"select cardcount, total from  xdview_totalinternals where date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');";

			return result;
		}

		public override void Refresh()
		{
			// ExecuteMultipleQuery returns one DataSet for the whole batch; a null result skips
			// the update, but the notifications below still fire.
			var data = ReportDataProvider.GetInstance().ExecuteMultipleQuery(GetQuery(), ParameterGroups);

			if (data != null)
			{
				SetValues(GetValuesFromDataSet(data));
			}

			// Raised on every Refresh, whether or not the values were replaced.
			RaisePropertyChanged("Values");
			ReportRefreshed?.Invoke(this, EventArgs.Empty);
		}

		public IList GetValuesFromDataSet(DataSet data)
		{
			var result = new List<StatusCards>();

			// Every row starts at zero, so a status with no data still appears with zero totals.
			var entrances = new StatusCards
			{
				CardStatus = Language.Translate(15015),
				TotalCards = 0,
				TotalIncome = 0
			};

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

			var lockedCards = new StatusCards
			{
				CardStatus = Language.Translate(15018),
				TotalCards = 0,
				TotalIncome = 0
			};

			var consumptions = new StatusCards
			{
				CardStatus = Language.Translate(15019),
				TotalCards = 0,
				TotalIncome = 0
			};

			var signedCards = new StatusCards
			{
				CardStatus = Language.Translate(45113),
				TotalCards = 0,
				TotalIncome = 0
			};

			var minConsumptions = new StatusCards
			{
				CardStatus = Language.Translate(45114),
				TotalCards = 0,
				TotalIncome = 0
			};

			var paidEntrances = new StatusCards
			{
				CardStatus = Language.Translate(45115),
				TotalCards = 0,
				TotalIncome = 0
			};

			var cloakCards = new StatusCards
			{
				CardStatus = Language.Translate(45116),
				TotalCards = 0,
				TotalIncome = 0
			};

			// Indexes follow the query order; each label reads its own view. The consumptions
			// label reads the internal consumptions view, the last of the batch.
			FillCardTotals(data, 0, ref entrances);
			FillCardTotals(data, 1, ref paid);
			FillCardTotals(data, 2, ref notPaid);
			FillCardTotals(data, 3, ref lockedCards);
			FillCardTotals(data, 8, ref consumptions);
			FillCardTotals(data, 4, ref signedCards);
			FillCardTotals(data, 5, ref minConsumptions);
			FillCardTotals(data, 6, ref paidEntrances);
			FillCardTotals(data, 7, ref cloakCards);

			// Output order differs from table order: consumptions comes fifth here although it is
			// read from table 8, followed by signed, minimum consumptions, paid entrances and
			// cloaks.
			result.Add(entrances);
			result.Add(paid);
			result.Add(notPaid);
			result.Add(lockedCards);
			result.Add(consumptions);
			result.Add(signedCards);
			result.Add(minConsumptions);
			result.Add(paidEntrances);
			result.Add(cloakCards);

			return result;
		}

		/// <summary>
		/// Uses the same first-row parsing as the chart report: column 0 is the count and column 1
		/// the total, and an empty table or a null or unparsable cell gives 0. For example, a null
		/// total reads as an empty string and fails decimal.TryParse. Totals round half away from
		/// zero, so 7.125 becomes 7.13. All nine tables must be present, or the Tables indexer
		/// throws.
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

		/// <summary>
		/// Returns null; this report reads a DataSet through Refresh rather than a single table.
		/// </summary>
		public override IList GetValuesFromDataTable(DataTable data)
		{
			return null;
		}
	}
}
