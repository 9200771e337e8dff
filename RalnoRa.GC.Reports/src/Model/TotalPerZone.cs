/*
 * Builds a report of money totals per sales zone per day over a chosen date and time range. The
 * constructor creates the parameters and columns. Refresh writes the parameter values into query
 * strings, runs the SQL from GetQuery through the report data provider, and turns the returned
 * table into TotalPerZoneData rows with GetValuesFromDataTable. It then raises ReportRefreshed.
 * Values is read from the list that each Refresh or SetValues call replaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Entities;


namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// One result row: a close day, a zone id and description, and the signed sum for that zone on
    /// that day.
    /// </summary>
    public class TotalPerZoneData
    {
        public DateTime Date { get; set; }
        public long Id { get; set; }
        public string Description { get; set; }
        public decimal Total { get; set; }
    }

    [ClassTranslation(31227)]
    [ReportDataType(typeof(TotalPerZoneData))]
    public class TotalPerZoneReport : ReportBase
    {
        //Report Specific
        protected List<TotalPerZoneData> _values = new List<TotalPerZoneData>();
        
        /// <summary>
        /// The dates bound the range by day, and the times narrow only its first and last day.
        /// </summary>
        ReportParameter<Date> _initialDate;
        ReportParameter<Date> _finalDate;
        ReportParameter<DateTime> _initialTime;
        ReportParameter<DateTime> _finalTime;
       
        ObservableCollection<Column> _columns;
       
        /// <summary>
        /// The time parameters are kept outside ParameterGroups and are handed to ExecuteQuery
        /// separately.
        /// </summary>
        List<ReportParameter> _extraParams;
        
        public TotalPerZoneReport()
        {
            // SetupParams runs first because it fills the parameter fields that Refresh and
            // GetQuery read.
            SetupParams();
            _columns = typeof(TotalPerZoneData).GetColumns();
        }

        void SetupParams()
        {
            // The defaults span the current calendar year, from the first of January to the
            // thirty-first of December.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989), /*Data Inicial. */
                Caption = Language.Translate(32970), /*Data Inicial:*/
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990), /*Data Final. */
                Caption = Language.Translate(32971), /*Data Final:*/
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            // These initial time strings come from the date defaults, and Refresh recomputes them
            // before each query.
            _initialTime = new ReportParameter<DateTime>() { ParamHolder = "@initialTime", ParamValue = _initialDate.Value.ToString("HH:mm:ss"), Dynamic = false };
            _finalTime = new ReportParameter<DateTime>() { ParamHolder = "@finalTime", ParamValue = _finalDate.Value.ToString("HH:mm:ss"), Dynamic = false };
           
            _extraParams = new List<ReportParameter> { _initialTime, _finalTime };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>
                {
                    (ReportParameter)_initialDate,
                    (ReportParameter)_finalDate
                }
            });
        }        

        public override string Name
        {
            get { return Language.Translate(31227); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override void Refresh()
        {
            // Dates are sent as yyyy-MM-dd and times as HH:mm:ss, with each time taken from the
            // time part of its matching date value.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialTime.ParamValue = _initialDate.Value.ToString("HH:mm:ss");
            _finalTime.ParamValue = _finalDate.Value.ToString("HH:mm:ss");

            DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);

            if (dt != null)
            {
                // When the provider returns null, _values keeps the rows of the previous refresh.
                _values = (List<TotalPerZoneData>)GetValuesFromDataTable(dt);
            }

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get { return typeof(TotalPerZoneData); }
        }

        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery();
            
            // Rows from both header tables are merged. A zone matches when the area object id
            // falls inside the zone's range, with both ends included. A CashierFlow of 1 adds
            // Total times CurrencyRate and 2 subtracts it, so 12.50 at rate 2 gives -25.00, and
            // any other flow adds 0. Rows with no matching zone get id 0 and a fixed label, and
            // they sort as if their id were 99.
            query.Sql = @"SELECT
      DATE( CloseDate ) AS Date,
      ifnull( BS.Id, 0 ) as Id,
     ifnull( BS.Description, 'Não Configurada' ) as Description,
      sum( CASE
           WHEN Doctype.CashierFlow = 1 THEN( View1.Total * View1.CurrencyRate ) 
          WHEN Doctype.CashierFlow = 2 THEN( ( -1 ) * ( View1.Total * View1.CurrencyRate )  )
          ELSE 0.000
     END )  AS Total
  FROM 
      ( 	 SELECT SaleZoneAreaObjectId,
           ROUND( Total, 2 ) AS Total, 	   	    CloseDate,  	   	    DocumentTypeId       FROM DocumentsHeaders As dh      UNION ALL     SELECT SaleZoneAreaObjectId,
           ROUND( Total, 2 ) AS Total, 	        CloseDate,  	        DocumentTypeId       FROM DocHeadersManual AS DM  ) AS View1
  LEFT JOIN boardZones AS BS
          ON View1.SaleZoneAreaObjectId >= BS.InitialValue AND View1.SaleZoneAreaObjectId <= BS.FinalValue
  LEFT JOIN XConfigDocumentsTypes AS DocType
         ON DocType.Id = View1.DocumentTypeId " + ReportQuery.WHERE_CLAUSE + " GROUP BY DATE(CloseDate) ,BS.Id  ORDER BY DATE(CloseDate), ifnull( BS.Id, 99 ); ";

            // The initial time applies only on the initial day and the final time only on the final day;
            // a final time of midnight includes the whole final day.
            query.WhereClause = " WHERE ( " +
                    "    ( DATE( CloseDate ) > DATE(" + _initialDate.ParamHolder + ") OR ( DATE( CloseDate ) = DATE(" + _initialDate.ParamHolder + ") AND TIME( CloseDate ) >= TIME(" + _initialTime.ParamHolder + ") ) ) " +
                    "    AND " +
                    "     ( DATE( CloseDate ) < DATE(" + _finalDate.ParamHolder + ") OR ( DATE( CloseDate ) = DATE(" + _finalDate.ParamHolder + ") AND ( TIME( CloseDate ) <= TIME(" + _finalTime.ParamHolder + ") OR TIME(" + _finalTime.ParamHolder + ") = '00:00:00' ) ) ))";
            query.DataTableName = "TotalPerZoneReport";

            return query;
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Columns are read by position, so they must stay in the SELECT order of Date, Id,
            // Description and Total. A null cell leaves the default value of its property.
            List<TotalPerZoneData> valuesList = new List<TotalPerZoneData>(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dr = dataTable.Rows[i];

                    TotalPerZoneData sd = new TotalPerZoneData();
                    // These are direct casts, so a column whose stored type differs throws an
                    // exception.
                    if (!dr.IsNull(0))
                        sd.Date = (DateTime)dr[0];

                    if (!dr.IsNull(1))
                        sd.Id = (long)dr[1];

                    if (!dr.IsNull(2))
                        sd.Description = (string)dr[2];

                    if (!dr.IsNull(3))
                        sd.Total = (decimal)dr[3];

                    valuesList.Add(sd);
                }
            }
            catch (Exception) { }

            return valuesList;
        }

        public override void SetValues(IList values)
        {
            // The cast throws unless the list passed in is a List<TotalPerZoneData>.
            _values = (List<TotalPerZoneData>)values;
        }

        public override string ReportGuid
        {
            get { return "0432A7F0-D289-43F1-B90C-50B8645A9768"; }
        }
    }
}
