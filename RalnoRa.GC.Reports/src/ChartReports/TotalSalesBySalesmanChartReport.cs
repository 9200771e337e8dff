/*
 * Builds a pie chart of signed net sales totals per creating user for the current month, limited
 * to a range of user ids. The constructor registers two lookup parameters holding the lower and
 * upper bound. Refresh copies their values into ParamValue, runs the SQL from GetQuery through
 * ReportDataProvider and hands the rows to GetValuesFromDataTable. That method maps each row by
 * column position into a point of one series, and this list backs both Values and Series.
 */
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
    /// One pie slice, filled from result columns 0, 1 and 2 in that order: user name, signed total
    /// and user id.
    /// </summary>
    public class TotalSalesBySalesmanData
    {
        [EntityType(typeof(UserBE), "SalesmanId", true)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "SalesmanId")]
        public string Salesman { get; set; }
        public decimal Total { get; set; }
        public int SalesmanId { get; set; }

        public TotalSalesBySalesmanData() { }
    }

    [ClassTranslation(32936)]
    [ReportDataType(typeof(TotalSalesBySalesmanData))]
    public class TotalSalesBySalesmanChartReport : ChartReport
    {
        bool _showLegend;
        ReportParameterLookup<int, UserBE> _initialUser;
        ReportParameterLookup<int, UserBE> _finalUser;

        public TotalSalesBySalesmanChartReport()
        {
            SetupParams();
        }

        void SetupParams()
        {
            _initialUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "InitialUser",
                Caption = Language.Translate(34760),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false,
                ShowOnWidget = true
            };

            _finalUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "FinalUser",
                Caption = Language.Translate(34761),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false,
                ShowOnWidget = true
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(34762))
            {
                Parameters = new List<ReportParameter>(2) { _initialUser, _finalUser }
            });
        }

        #region IReport Members

        /// <summary>
        /// Translated title plus the current month name in the current culture with its first
        /// letter upper-cased, so "janvier" becomes "Janvier". It is computed once when the
        /// instance is created, while the query's month filter is evaluated on every run.
        /// </summary>
        string _chartName = Language.Translate(32936) + " (" + char.ToUpper(DateTime.Now.ToString("MMMM", CultureInfo.CurrentCulture)[0]) + DateTime.Now.ToString("MMMM", CultureInfo.CurrentCulture).Substring(1) + ")";

        public override string ChartName
        {
            get { return _chartName; }
        }

        string _description = "TotalSalesBySalesman";

        public override string Description
        {
            get { return _description; }
        }

        DiagramType _diagramType = DiagramType.XYDiagram;

        public override DiagramType DiagramType
        {
            get { return _diagramType; }
        }

        SeriesType _seriesType = SeriesType.Pie;

        public override SeriesType SeriesType
        {
            get { return _seriesType; }
        }

        string _argumentDataMember = "Salesman";

        public override string ArgumentDataMember
        {
            get { return _argumentDataMember; }
        }

        string _valueDataMember = "Total";

        public override string ValueDataMember
        {
            get { return _valueDataMember; }
        }

        string _displayName = Language.Translate(31604);

        public override string DisplayName
        {
            get { return _displayName; }
        }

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

        MyPointView _myPointView = MyPointView.FullStackedBarArgument;

        public override MyPointView MyPointView
        {
            get { return _myPointView; }
        }

        // Pressentation name
        public override string Name
        {
            // Same text as ChartName, including the month fixed at construction.
            get { return _chartName; }
        }

        List<ChartSeries> _values = new List<ChartSeries>();

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(TotalSalesBySalesmanData); }
        }

        public override ObservableCollection<RalnoRa.Framework.Column> Columns => null;

        /// <summary>
        /// ParamValue is refreshed from Value on every run, so the parameter groups passed to
        /// ExecuteQuery carry the bounds currently selected. Null data keeps the previous series
        /// but still raises ReportRefreshed; exceptions are logged and swallowed without raising
        /// it.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                _initialUser.ParamValue = _initialUser.Value.ToString();
                _finalUser.ParamValue = _finalUser.Value.ToString();

                var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                if (data != null)
                    _values = (List<ChartSeries>)GetValuesFromDataTable(data);

                if (ReportRefreshed != null)
                    ReportRefreshed(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        public override ReportQuery GetQuery()
        {
            // The result columns (name, sum, id) are unnamed, so they are read by position. Each
            // TotalNetAmount is rounded to 2 decimals; flow 1 adds and flow 2 subtracts, so
            // documents of 100.00 and 30.00 in those flows give 70.00. Rows are grouped by
            // CreationUserId. The left join keeps documents whose creator has no users row, with a
            // null name and id. Only DocumentType 0 with non-zero CashierFlow, closed in the
            // current month and year, by creators within the inclusive id range, is counted.
            return new ReportQuery
            {
                Sql = @"select
                            users.Name,
                            sum(case
                                when xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.TotalNetAmount, 2)
                                when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.TotalNetAmount, 2)
                                else 0
                                end),
                            users.Id
                        from
                            documentsbodys
                    			inner join 
                    		xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
                                left join
                            users on users.Id = documentsbodys.CreationUserId
                        " + ReportQuery.WHERE_CLAUSE + @"
                    	group by documentsbodys.CreationUserId;",
                WhereClause = @" where xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow <> 0
                                and month(documentsbodys.CloseDate) = month(now()) and year(documentsbodys.CloseDate) = year(now()) 
                                and documentsbodys.CreationUserId >= " + _initialUser.ParamHolder + " and documentsbodys.CreationUserId <=" + _finalUser.ParamHolder, 
                DataTableName = "TotalSalesBySalesmanReportChart"
            };
        }

        /// <summary>
        /// Builds exactly one series named DisplayName, with one point per row in query order.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var listChartSeries = new List<ChartSeries>(data.Rows.Count);

            try
            {
                var series = new ChartSeries
                {
                    DisplayName = DisplayName,
                    ArgumentDataMember = ArgumentDataMember,
                    ValueDataMember = ValueDataMember
                };

                for (var i = 0; i < data.Rows.Count; i++)
                {
                    var dtRow = data.Rows[i];
                    var row = new TotalSalesBySalesmanData();
                    // Null cells keep the defaults: null name, total 0 and id 0. The casts need
                    // string, decimal and int values; any other type throws, and the exception is
                    // logged and rethrown.
                    if (!dtRow.IsNull(0))
                    {
                        row.Salesman = (string) dtRow[0];
                    }
                    if (!dtRow.IsNull(1))
                    {
                        row.Total = (decimal) dtRow[1];
                    }
                    if (!dtRow.IsNull(2))
                    {
                        row.SalesmanId = (int) dtRow[2];
                    }
                    series.Values.Add(row);
                }

                listChartSeries.Add(series);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            return listChartSeries;
        }

        #endregion

        #region Series chart

        public override List<ChartSeries> Series { get { return _values; } }

        /// <summary>
        /// Casts to List&lt;ChartSeries&gt;; any other IList type throws InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ChartSeries>)values;
        }

        #endregion

        #region BI20
        /// <summary>
        /// Specification BI19 - guid of this report
        /// </summary>
        public override string ReportGuid => "CA1F0199-16EB-4FB0-AABA-3CDD769CC058";

        #endregion BI20
    }
}
