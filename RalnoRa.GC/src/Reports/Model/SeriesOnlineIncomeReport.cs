/*
 * Lists income per card series for one session date. GetQuery syncs the shared session manager to
 * the report's day and selects the name, card count and total from the series view.
 * GetValuesFromDataTable reads each row by column position into SeriesData, and SetValues stores
 * that list as Values.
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
	public class SeriesData
	{
		[DisplayNameLocalized(35110)]
		public string SerieName { get; set; }

		[DisplayNameLocalized(218)]
		public int TotalCount { get; set; }

		[AmountCellTemplateAttribute]
		public decimal Total { get; set; }
	}

	public class SeriesOnlineIncomeReport : ReportBase
	{
		private List<SeriesData> _values;
		private ReportParameter<DateTime> _sessionDate;

		public SeriesOnlineIncomeReport()
		{
			ParameterGroups = new List<ReportParameterGroup>();

			_sessionDate = new ReportParameter<DateTime>
			{
				Name = "SessionDate",
				Value = DateTime.Now,
				Caption = Language.Translate(45123),
				IsVisibleOnWidget =  true,
				AllowConfig = false
			};

			var group = new ReportParameterGroup
			{
				Parameters = new List<ReportParameter>()
			};
			group.Parameters.Add(_sessionDate);

			ParameterGroups.Add(group);
		}

		public override string Name => Language.Translate(45124);

		public override IList Values => _values;

		public override Type ValuesType => typeof(SeriesData);

		public override ReportQuery GetQuery()
		{
			// Compared by day, but when the days differ the full parameter value, time included,
			// is passed on.
			if (DiscoSessionManager.Instance.Config.SessionDate.Date != _sessionDate.Value.Date)
			{
				DiscoSessionManager.Instance.ChangeSessionDate(_sessionDate.Value);
			}

			var result = new ReportQuery();
			// The column aliases don't matter to the parser below, which reads columns 0, 1 and 2
			// by position.
			result.Sql = $"select \r\n" +
				$"\t\t\t\t\t\t\t\tName as SerieName, CardCount as SerieCards, Total as SerieTotal \r\n" +
				$"\t\t\t\t\t\t\t\tfrom xdview_totalbyseries\r\n" +
				$"\t\t\t\t\t\t\t\twhere date(SessionDate) = date('{_sessionDate.Value:yyyy-MM-dd}');";

			return result;
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			var result = new List<SeriesData>();

			for (int i = 0; i < data.Rows.Count; i++)
			{
				// The count goes through Convert.ToInt32, which throws on an empty or non-integer
				// cell. An empty total becomes "0.00", and every total is then rounded to two
				// places using the to-even rule, so 4.125 becomes 4.12.
				var objData = new SeriesData
				{
					SerieName = data.Rows[i][0].ToString(),
					TotalCount = Convert.ToInt32(data.Rows[i][1].ToString()),
					Total = Math.Round(Convert.ToDecimal(data.Rows[i][2].ToString().Equals("") ? "0.00" : data.Rows[i][2].ToString()), 2)
				};

				result.Add(objData);
			}

			return result;
		}

		public override void SetValues(IList values)
		{
			// The cast expects the List<SeriesData> built by GetValuesFromDataTable.
			_values = (List<SeriesData>)values;
		}
	}
}
