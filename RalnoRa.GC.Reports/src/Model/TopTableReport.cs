/*
 * Reports the signed document total per SaleZoneAreaObjectId over a date-and-time window, reading
 * both DocumentsHeaders and DocHeadersManual. SetupParams builds two date parameters, grouped in
 * ParameterGroups, plus two time parameters kept apart in _extraParams that carry the time part of
 * those dates. Refresh must copy each Value into its ParamValue before running the query. It then
 * converts the table with GetValuesFromDataTable and raises ReportRefreshed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(TK.Reports.TopTable)]
    [ReportDataType(typeof(TopTableData))]
    public class TopTableReport : ReportBase
    {
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<DateTime> _initialTime;
        private ReportParameter<DateTime> _finalTime;
        private ObservableCollection<Column> _columns;
        private List<ReportParameter> _extraParams;

        private List<TopTableData> _values = new List<TopTableData>();

        public TopTableReport()
        {
            SetupParams();
            _columns = typeof(TopTableData).GetColumns();
        }

        private void SetupParams()
        {
            // The default window runs from the first to the last day of the current year, both at
            // midnight; the midnight rule in the where clause still takes in the whole last day.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(TK.Reports.InitialDate),
                Caption = Language.Translate(TK.Reports.InitialDateCaption),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false,
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(TK.Reports.EndDate),
                Caption = Language.Translate(TK.Reports.EndDateCaption),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false,
            };

            // The time parameters have no name or caption and are not added to ParameterGroups;
            // their ParamValue is set here and set again on every Refresh.
            _initialTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@initialTime",
                ParamValue = _initialDate.Value.ToString("HH:mm:ss"),
                Dynamic = false,
            };

            _finalTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@finalTime",
                ParamValue = _finalDate.Value.ToString("HH:mm:ss"),
                Dynamic = false,
            };

            _extraParams = new List<ReportParameter>(2)
            {
                _initialTime,
                _finalTime
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(TK.Reports.DateSelect))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate }
            });
        }

        public override string Name => Language.Translate(TK.Reports.TopTable);

        public override System.Collections.IList Values => _values;

        public override void Refresh()
        {
            // Dates reach the query as yyyy-MM-dd text and times as HH:mm:ss, so a start Value
            // holding 08:15:00 yields an initial time of 08:15:00.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            _initialTime.ParamValue = _initialDate.Value.ToString("HH:mm:ss");
            _finalTime.ParamValue = _finalDate.Value.ToString("HH:mm:ss");

            // _extraParams goes with ParameterGroups so the @initialTime and @finalTime
            // placeholders also get values.
            DataTable resultDataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);

            // A null table keeps the previous _values.
            if (resultDataTable != null)
            {
                _values = ((List<TopTableData>)GetValuesFromDataTable(resultDataTable));
            }

            if (ReportRefreshed != null)
            { ReportRefreshed(this, EventArgs.Empty); }
        }
        public override Type ValuesType => typeof(TopTableData);

        public override ReportQuery GetQuery()
        {
            // With an initial time of 08:00, a document closed at 07:59 on the first day is
            // excluded, while one closed at 07:59 on the next day is included.
            var query = new ReportQuery();
            // UNION ALL keeps duplicate rows from the two header tables. Here CashierFlow 1 counts
            // positive and 2 negative; a header whose type finds no match in the left join has a
            // null CashierFlow and adds 0.
            query.Sql =
                @"SELECT SaleZoneAreaObjectId AS TableId, 
        sum( CASE 
             WHEN Doctype.CashierFlow = 1 THEN( ROUND( View1.Total, 2 ) ) 
             WHEN Doctype.CashierFlow = 2 THEN( ( -1 ) *( ROUND( View1.Total, 2 ) ) )  
             ELSE 0.000
        END )  AS Total
   FROM ( 
	 SELECT SaleZoneAreaObjectId, 
          ROUND( Total, 2) AS Total, 
	   	    CloseDate,  
	   	    DocumentTypeId
        FROM DocumentsHeaders As dh 
      UNION ALL
      SELECT SaleZoneAreaObjectId, 
          ROUND( Total, 2) AS Total, 
	        CloseDate,  
	        DocumentTypeId
        FROM DocHeadersManual AS DM 
   ) AS View1
   LEFT JOIN XConfigDocumentsTypes AS DocType
          ON DocType.Id = View1.DocumentTypeId " + ReportQuery.WHERE_CLAUSE + @"
 GROUP by SaleZoneAreaObjectId; ";
            // The initial time applies only on the initial day and the final time only on the
            // final day; a final time of midnight (a date-only value) includes the whole final day.
            query.WhereClause = @" WHERE ((DATE( CloseDate ) > DATE(" + _initialDate.ParamHolder + ") " +
                                  "OR (DATE( CloseDate ) = DATE(" + _initialDate.ParamHolder + ") AND TIME( CloseDate ) >= TIME(" + _initialTime.ParamHolder + "))) " +
                                  "AND " +
                                  "(DATE( CloseDate ) < DATE(" + _finalDate.ParamHolder + ") " +
                                  "OR (DATE( CloseDate ) = DATE(" + _finalDate.ParamHolder + ") AND (TIME( CloseDate ) <= TIME(" + _finalTime.ParamHolder + ") OR TIME(" + _finalTime.ParamHolder + ") = '00:00:00'))))";
            query.DataTableName = "TopTableReport";
            return query;
        }
        public override ObservableCollection<Column> Columns => _columns;

        public override System.Collections.IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Column 0 must arrive as a boxed int and column 1 as a decimal; null cells leave 0.
            var values = new List<TopTableData>(dataTable.Rows.Count);

            // Any exception ends the loop and is swallowed, so the list holds only the rows
            // converted before it and the caller sees no error.
            try
            {
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var row = dataTable.Rows[i];
                    var entry = new TopTableData();
                    if (!row.IsNull(0)) { entry.TableId = (int)row[0]; }
                    if (!row.IsNull(1)) { entry.Total = (decimal)row[1]; }
                    values.Add(entry);
                }
            }
            catch (Exception)
            {
            
            }

            return values;
        }

        public override void SetValues(System.Collections.IList values)
        {
            // Stored without copying; a list of another element type makes the cast throw.
            _values = (List<TopTableData>)values;
        }

        public override string ReportGuid => "C81EF6B0-5E44-471B-AA23-6F7BF440E78A";
    }
}
