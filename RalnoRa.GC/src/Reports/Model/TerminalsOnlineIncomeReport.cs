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
	/// One table row per cashier terminal; amounts are rounded to two decimals when read.
	/// </summary>
	public class TotbyTerminalData
	{
		[DisplayNameLocalized(4034)]
		public string TerminalId { get; set; }

		[AmountCellTemplateAttribute]
		public decimal Total { get; set; }
	}

	/// <summary>
	/// Table report of the cards paid at each cashier terminal for one session date; also feeds
	/// WidgetValues as dictionaries for the widget.
	/// </summary>
	public class TerminalsOnlineIncomeReport : ReportBase
	{
		private ReportParameter<DateTime> _sessionDate;
		private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();
		private List<TotbyTerminalData> _values = new List<TotbyTerminalData>();

		public TerminalsOnlineIncomeReport()
		{
			ParameterGroups = new List<ReportParameterGroup>();

			_sessionDate = new ReportParameter<DateTime>
			{
				Name = "SessionDate",
				Value = DateTime.Now,
				Caption = Language.Translate(45120),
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

		public override string Name => Language.Translate(45121);

		public override IList Values => _values;

		public override Type ValuesType => typeof(TotbyTerminalData);

		/// <summary>
		/// Switches the disco session to the chosen day, by date only, before the query is built.
		/// </summary>
		public override ReportQuery GetQuery()
		{
			if (DiscoSessionManager.Instance.Config.SessionDate.Date != _sessionDate.Value.Date)
			{
				DiscoSessionManager.Instance.ChangeSessionDate(_sessionDate.Value);
			}

			var sql = $@"
						select
							Cashier, Total
							from xdview_totalsbycashier
							where
								date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}')";

			return new ReportQuery
			{
				Sql = sql
			};
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			var result = new List<TotbyTerminalData>();

			_widgetValues = new List<Dictionary<string, object>>();

			for (var i = 0; i < data.Rows.Count; i++)
			{
				var objData = new TotbyTerminalData
				{
					TerminalId = data.Rows[i]["Cashier"].ToString(),
					Total = Math.Round(Convert.ToDecimal(data.Rows[i]["Total"].ToString().Equals("") ? "0.00" : data.Rows[i]["Total"].ToString()), 2)
				};

				result.Add(objData);

				_widgetValues.Add(objData.ToDictionary());
			}

			return result;
		}

		public override void SetValues(IList values)
		{
			_values = (List<TotbyTerminalData>)values;
		}
	}
}
