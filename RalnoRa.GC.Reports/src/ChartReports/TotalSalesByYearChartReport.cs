/*
 * Builds a bar chart of net sales per calendar year. Refresh runs the SQL from GetQuery through
 * ReportDataProvider with the current ParameterGroups, then GetValuesFromDataTable turns the
 * result into a single ChartSeries of TotalSalesByYearData points. Refresh stores that series in
 * _values and raises ReportRefreshed. Values and Series both return _values, and SetValues
 * replaces it. The fixed properties put Year on the argument axis and Total as the value,
 * formatted as currency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.ChartReports
{
    /// <summary>
    /// Customer and Salesman are never filled by this report.
    /// </summary>
    public class TotalSalesByYearData
    {
        /// <summary>
        /// Holds the year as text, so a year of 2021 becomes "2021". The chart uses it as the
        /// argument because ArgumentDataMember is "Year".
        /// </summary>
        public string Year { get; set; }

        /// <summary>
        /// The year's net sum. It stays 0 when the SQL sum column comes back null.
        /// </summary>
        public decimal Total { get; set; }

        [EntityType(typeof(Entity), "EntityKeyId", true)]
        public string Customer { get; set; }

        [EntityType(typeof(UserBE), "SalesmanId", true)]
        public string Salesman { get; set; }
    }


    /// <summary>
    /// One bar per calendar year holding the net sales of every year in the data, with no date or
    /// customer filter.
    /// </summary>
    [ClassTranslation(32937)]
    [ReportDataType(typeof(TotalSalesByYearData))]
    public class TotalSalesByYearChartReport : ChartReport
    {
        public TotalSalesByYearChartReport()
        {
            // this report always autogenerates a new chart
            AutoGenerate = true;
        }

        #region IReport Members
        /// <summary>
        /// Used by both ChartName and Name, so the two always show the same translated text.
        /// </summary>
        string _chartName = Language.Translate(32937);

        public override string ChartName
        {
            get { return _chartName; }
        }

        string _description = "TotalSalesByYear";

        public override string Description
        {
            get { return _description; }
        }

        DiagramType _diagramType = DiagramType.XYDiagram;

        public override DiagramType DiagramType
        {
            get { return _diagramType; }
        }

        SeriesType _seriesType = SeriesType.Bar;

        public override SeriesType SeriesType
        {
            get { return _seriesType; }
        }

        /// <summary>
        /// These two strings are copied into the series and name properties of
        /// TotalSalesByYearData, so they must stay in step with those property names.
        /// </summary>
        string _argumentDataMember = "Year";

        public override string ArgumentDataMember
        {
            get { return _argumentDataMember; }
        }

        string _valueDataMember = "Total";

        public override string ValueDataMember
        {
            get { return _valueDataMember; }
        }

        string _displayName = Language.Translate(31592);

        public override string DisplayName
        {
            get { return _displayName; }
        }

        bool _showLegend = true;

        public override bool ShowLegend
        {
            get { return _showLegend; }
        }

        MyNumericFormat _myNumericFormat = MyNumericFormat.Currency;

        public override MyNumericFormat MyNumericFormat
        {
            get { return _myNumericFormat; }
        }

        bool _showSeriesLabel = true;

        public override bool ShowSeriesLabel
        {
            get { return _showSeriesLabel; }
        }

        MyPointView _myPointView = MyPointView.Bar;

        public override MyPointView MyPointView
        {
            get { return _myPointView; }
        }

        // Pressentation name
        public override string Name
        {
            get { return _chartName; }
        }

        /// <summary>
        /// Starts empty, so Series and Values return an empty list until Refresh or SetValues runs.
        /// Both of those replace the list rather than change it, so a reference taken earlier keeps
        /// the old list.
        /// </summary>
        List<ChartSeries> _values = new List<ChartSeries>();

        public override IList Values
        {
            get { return _values; }
        }

        // helps UI update the workmodels
        public override Type ValuesType
        {
            get { return typeof(TotalSalesByYearData); }
        }

        /// <summary>
        /// Returns null, so this chart gives callers no column definitions.
        /// </summary>
        public override ObservableCollection<RalnoRa.Framework.Column> Columns => null;

        /// <summary>
        /// Unlike the other charts, exceptions are not caught here, so a failed query reaches the
        /// caller.
        /// </summary>
        public override void Refresh()
        {
            // If the provider returns null, the previous _values stay in place.
            var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            if (data != null)
                _values = (List<ChartSeries>)GetValuesFromDataTable(data);

            // Raised even when data was null, so listeners re-read the values they already had.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }
        #endregion


        /// <summary>
        /// Covers sales document type 0 only, with net amounts rounded to 2 places; CashierFlow 2
        /// rows reduce the total.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The Sql places ReportQuery.WHERE_CLAUSE between the join and the group by, and
            // WhereClause holds the filter text for that slot. Because the filter drops
            // CashierFlow 0, the else branch only counts for other flow values. For example, a
            // flow-1 row of 100.456 rounds to 100.46, and a flow-2 row of 20.00 in the same year
            // gives 80.46. The sum column has no alias, so it is read by position.
            return new ReportQuery
            {
                Sql = @"select
                            year(documentsbodys.CloseDate) as Year,
                            sum(case
                                when xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.TotalNetAmount, 2)
                                when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.TotalNetAmount, 2)
                                else 0
                                end)
                        from
                            documentsbodys
                    			inner join 
                    		xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
                        " + ReportQuery.WHERE_CLAUSE + @"
                    	group by Year 
                    	order by Year;",
                WhereClause = @" where xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow <> 0", 
                DataTableName = "TotalSalesByYearReportChart"
            };
        }


        public override IList GetValuesFromDataTable(DataTable data)
        {
            var listChartSeries = new List<ChartSeries>();

            try
            {
                // One series holds every year. Its display and member names come from this
                // report's properties.
                var series = new ChartSeries
                {
                    DisplayName = DisplayName,
                    ArgumentDataMember = ArgumentDataMember,
                    ValueDataMember = ValueDataMember
                };

                // Adds one point per result row, keeping the year order from the query's order by.
                for (var i = 0; i < data.Rows.Count; i++)
                {
                    var dtRow = data.Rows[i];
                    var row = new TotalSalesByYearData();
                    if (!dtRow.IsNull(0))
                    {
                        // Column 0 is year(CloseDate) and is cast straight to int. A null year
                        // leaves Year null rather than empty.
                        row.Year = ((int)dtRow[0]).ToString() ?? "";
                    }
                    // A null sum, for example from a driver that yields null, leaves Total at 0
                    // instead of failing the cast.
                    if (!dtRow.IsNull(1))
                    {
                        // The direct cast expects the provider to return the sum as decimal.
                        row.Total = (decimal)dtRow[1];
                    }
                    series.Values.Add(row);
                }

                listChartSeries.Add(series);
            }
            catch (Exception ex)
            {
                // The exception is logged and then passed on to the caller, and the partly built
                // series is dropped.
                Log.Write(ex);
                throw ex;
            }

            return listChartSeries;
        }

        #region Series chart

        /// <summary>
        /// Returns the same list as Values, so both views always agree.
        /// </summary>
        public override List<ChartSeries> Series { get { return _values; } }

        public override void SetValues(IList values)
        {
            // The argument must be a List<ChartSeries>, or the cast throws.
            _values = (List<ChartSeries>)values;
        }
        #endregion

        #region BI20
        /// <summary>
        /// Specification BI19 - guid of this report
        /// </summary>
        public override string ReportGuid => "A28D0D40-F5FB-4E3A-9A9C-A3716205B5FF";
        #endregion BI20
    }
}
