using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;


namespace RalnoRa.GC.Reports.ChartReports
{
    /// <summary>
    /// One chart point: a localized month name and that month's signed sales total.
    /// </summary>
    public class TotalSalesByMonthData
    {
        public string Month { get; set; }

        public decimal Total { get; set; }

        [EntityType(typeof(RalnoRa.Entities.Entity), "EntityKeyId", true)]
        public string Customer { get; set; }

        [EntityType(typeof(RalnoRa.Entities.UserBE), "SalesmanId", true)]
        public string Salesman { get; set; }
    }

    [ClassTranslation(32934)]
    [ReportDataType(typeof(TotalSalesByMonthData))]
    public class TotalSalesByMonthChartReport : ChartReport
    {
        private string _chartName = Language.Translate(32934);
        private string _description = "TotalSalesByMonth";
        private DiagramType _diagramType = DiagramType.XYDiagram;
        private SeriesType _seriesType = SeriesType.Line;

        private string _argumentDataMember = "Month";
        private string _valueDataMember = "Total";
        private string _displayName = Language.Translate(31604);
        private bool _showLegend = true;
        private MyNumericFormat _myNumericFormat = MyNumericFormat.Number;
        private bool _showSeriesLabel = true;
        private MyPointView _myPointView = MyPointView.Argument;

        private List<ChartSeries> _values = new List<ChartSeries>();

        public TotalSalesByMonthChartReport()
        {
            AutoGenerate = true;
        }

        /// <summary>
        /// Gets the chart name
        /// </summary>
        public override string ChartName
        {
            get { return _chartName; }
        }

        /// <summary>
        /// Gets the description (eg: used for the config file)
        /// </summary>
        public override string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Gets the diagram type (bar, line, etc..)
        /// </summary>
        public override DiagramType DiagramType
        {
            get { return _diagramType; }
        }

        /// <summary>
        /// Gets the series type
        /// </summary>
        public override SeriesType SeriesType
        {
            get { return _seriesType; }
        }

        /// <summary>
        /// Gets the argument column name (eg x axis)
        /// </summary>
        public override string ArgumentDataMember
        {
            get { return _argumentDataMember; }
        }

        /// <summary>
        /// Gets the value column name (eg y axis)
        /// </summary>
        public override string ValueDataMember
        {
            get { return _valueDataMember; }
        }

        /// <summary>
        /// Gets the series display name (used on the chart legend)
        /// </summary>
        public override string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// Gets a value indicating if the chart should show the legend
        /// </summary>
        public override bool ShowLegend
        {
            get { return _showLegend; }
        }

        /// <summary>
        /// Gets the argument number format used on chart labels
        /// </summary>
        public override MyNumericFormat MyNumericFormat
        {
            get { return _myNumericFormat; }
        }

        /// <summary>
        /// Gets a value indicating if the chart should show the series label
        /// </summary>
        public override bool ShowSeriesLabel
        {
            get { return _showSeriesLabel; }
        }

        /// <summary>
        /// Gets the chart point view
        /// </summary>
        public override MyPointView MyPointView
        {
            get { return _myPointView; }
        }

        /// <summary>
        /// Gets the name of this feature, this is used to create the state file for persistance reasons
        /// </summary>
        public override string Name
        {
            get { return _chartName; }
        }

        /// <summary>
        /// Gets the data that has been read from the database
        /// The value type it's defined by the override of ValuesType
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Gets the data type model that represents the datatable obtained from the database
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof(TotalSalesByMonthData); }
        }

        /// <summary>
        /// Map query/datatable columns to widget columns
        /// </summary>
        public override ObservableCollection<Column> Columns => null;

        /// <summary>
        /// Refreshes the data
        /// </summary>
        public override void Refresh()
        {
            var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            if (data != null)
                _values = GetValuesFromDataTable(data) as List<ChartSeries>;

            if(this.ReportRefreshed != null)
                this.ReportRefreshed(this, new EventArgs());
        }

        /// <summary>
        /// Reads the total sales grouped by months
        /// It will only show the last 12 months, starting on the first day of the current month of last year
        /// If today is 15/01/2013 it will start at 01/01/2012 until 31/12/2012
        /// </summary>
        /// <returns></returns>
        public override ReportQuery GetQuery()
        {
            // The window is twelve whole months, from the first day of this month last year to the
            // last day of the previous month. On 2024-03-15 it runs from 2023-03-01 to 2024-02-29.
            // AddYears then AddDays(-1) handles month lengths and leap years.
            DateTime dtStart;

            // 01/01/2012
            dtStart = new DateTime(DateTime.Now.Year - 1, DateTime.Now.Month, 1);
            string startDate = dtStart.ToString("yyyy-MM-dd");

            // 31/12/2012
            DateTime dtEnd = dtStart.AddYears(1);
            dtEnd = dtEnd.AddDays(-1);
            string endDate = dtEnd.ToString("yyyy-MM-dd");

            ReportQuery query = new ReportQuery();
            // Grouping by month number alone is unambiguous because the window never contains the
            // same month twice. Ordering by year and then month puts the oldest month first. The
            // total column has no alias and is read by index 1.
            query.Sql = @"select
                            month(documentsbodys.CloseDate) as Month,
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
                    	group by Month 
                    	order by year(documentsbodys.CloseDate), Month;";
            // The dates are formatted from DateTime values computed here, never from user input.
            // The yyyy-MM-dd format is what MySQL's Date() reads unambiguously. Unlike the family
            // chart, this report defines no date parameters.
            query.WhereClause = " where xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow <> 0 \r\n"+
                                @"                                and documentsbodys.CloseDate >= Date('" + startDate +
                                "') and date(documentsbodys.CloseDate) <= Date('" + endDate +
                                @"') ";

            query.DataTableName = "TotalSalesByMonthReportChart";
            return query;
        }

        /// <summary>
        /// Parses the query data and builds a List<TotalSalesByMonthData> of data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var res = new List<ChartSeries>();

            try
            {
                ChartSeries serie = new ChartSeries();
                serie.DisplayName = DisplayName; 
                serie.ArgumentDataMember = ArgumentDataMember; // Month
                serie.ValueDataMember = ValueDataMember;       // Total

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    var row = data.Rows[i];
                    var monthData = new TotalSalesByMonthData();

                    if (!row.IsNull(0))
                        monthData.Month = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName((int)row[0]); // Alterei para os Meses aparecerem por extenso

                    if (!row.IsNull(1))
                        monthData.Total = (decimal)row[1];

                    // Only months present in the result are added. A month with no sales has no
                    // point at all, unlike the per-customer receipts chart, which fills in zeros.
                    serie.Values.Add(monthData);
                }

                res.Add(serie);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            return res;
        }

        public override List<ChartSeries> Series
        {
            get { return _values; }
        }

        public override void SetValues(IList values)
        {
            _values = (List<ChartSeries>)values;
        }

        /// <summary>
        /// Gets the report guid that identifies this report
        /// </summary>
        public override string ReportGuid
        {
            get { return "A5EF3D2C-87C5-45B9-902B-9BDEDA77CAD4"; }
        }
    }

    /// <summary>
    /// Same shape as TotalSalesByMonthData, without the salesman column.
    /// </summary>
    public class TotalSalesByMonthForCustomerData
    {
        public string Month { get; set; }

        public decimal Total { get; set; }

        [EntityType(typeof(RalnoRa.Entities.Entity), "EntityKeyId", true)]
        public string Customer { get; set; }
    }

    /// <summary>
    /// One row per year, with one column per calendar month and a Total column.
    /// </summary>
    public class TotalSalesByMonthForCustomerRecordData
    {
        public int Year { get; set; }

        public decimal January { get; set; }

        public decimal February { get; set; }

        public decimal March { get; set; }

        public decimal April { get; set; }

        public decimal May { get; set; }

        public decimal June { get; set; }

        public decimal July { get; set; }

        public decimal August { get; set; }

        public decimal September { get; set; }

        public decimal October { get; set; }

        public decimal November { get; set; }

        public decimal December { get; set; }

        public decimal Total { get; set; }
    }

}
