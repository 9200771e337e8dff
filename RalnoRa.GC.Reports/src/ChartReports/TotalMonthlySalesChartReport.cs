/*
 * Charts this year's signed net amount of document lines per calendar month as one bar series.
 * Refresh runs GetQuery through ReportDataProvider and converts the table with
 * GetValuesFromDataTable, which turns month numbers into localized month names and rebuilds the
 * series. It then raises ReportRefreshed. Unlike the two ranking reports, Refresh catches and logs
 * failures instead of letting them escape, and Columns returns null. Only Month and Total of each
 * TotalMonthlySalesData are filled here.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using Language = RalnoRa.Utils.Localization.Language;

namespace RalnoRa.GC.Reports.ChartReports
{
    /// <summary>
    /// One bar of the chart: Month holds the month name and Total the signed sum. Customer and
    /// Salesman are not set anywhere in this report.
    /// </summary>
    public class TotalMonthlySalesData
    {
        public string Month { get; set; }
        public decimal Total { get; set; }

        [EntityType(typeof(Entities.Entity), "EntityKeyId", true)]
        public string Customer { get; set; }

        [EntityType(typeof(Entities.UserBE), "SalesmanId", true)]
        public string Salesman { get; set; }
    }

    [ClassTranslation(32931)]
    [ReportDataType(typeof(TotalMonthlySalesData))]
    public class TotalMonthlySalesChartReport : ChartReport
    {
        string _chartName = Language.Translate(32931);
        string _description = "TotalMonthlySales";
        DiagramType _diagramType = DiagramType.XYDiagram;
        SeriesType _seriesType = SeriesType.Bar;
        string _argumentDataMember = "Month";
        string _valueDataMember = "Total";
        string _displayName = Language.Translate(31604);
        bool _showLegend = true;
        MyNumericFormat _myNumericFormat = MyNumericFormat.Number;
        bool _showSeriesLabel = true;
        MyPointView _myPointView = MyPointView.Values;
        /// <summary>
        /// Replaced only after a successful conversion, so a failure keeps the previous series.
        /// </summary>
        List<ChartSeries> _series = new List<ChartSeries>();
        /// <summary>
        /// Starts empty so Values is never null before the first Refresh.
        /// </summary>
        List<TotalMonthlySalesData> _values = new List<TotalMonthlySalesData>();

        public TotalMonthlySalesChartReport()
        {
            AutoGenerate = true;
        }

        public override string ChartName { get { return _chartName; } }
        public override string Description { get { return _description; } }
        public override DiagramType DiagramType { get { return _diagramType; } }
        public override SeriesType SeriesType { get { return _seriesType; } }
        public override string ArgumentDataMember { get { return _argumentDataMember; } }
        public override string ValueDataMember { get { return _valueDataMember; } }
        public override string DisplayName { get { return _displayName; } }
        public override bool ShowLegend { get { return _showLegend; } }
        public override MyNumericFormat MyNumericFormat { get { return _myNumericFormat; } }
        public override bool ShowSeriesLabel { get { return _showSeriesLabel; } }
        public override MyPointView MyPointView { get { return _myPointView; } }
        public override string Name { get { return Language.Translate(31879); } }

        public override System.Collections.IList Values
        {
            get
            {
                return _values;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(TotalMonthlySalesData);
            }
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return null;
            }
        }

        public override void Refresh()
        {
            // Any exception from the provider or the conversion is logged and swallowed here. The
            // previous Values and Series stay in place and ReportRefreshed is not raised.
            try
            {
                DataTable data;

                data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

                // A null table keeps the previous rows but still raises ReportRefreshed.
                if (data != null)
                    _values = GetValuesFromDataTable(data).Cast<TotalMonthlySalesData>().ToList();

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
            string date;
            DateTime now = DateTime.Now;

            now = new DateTime(now.Year, 1, 1);
            // Same year-start cut-off as the yearly ranking: in year Y the filter compares against
            // 'Y-01-01'.
            date = now.ToString("yyyy-MM-dd");

            // The sign convention is the reverse of the yearly supplier ranking: CashierFlow 1
            // adds and 2 subtracts. The sum has no alias, so GetValuesFromDataTable reads it by
            // position 1. The filter keeps document type 0 with a non-zero CashierFlow.
            return new ReportQuery
            {
                Sql = $@"select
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
                        {ReportQuery.WHERE_CLAUSE}
                    	group by Month 
                    	order by year(documentsbodys.CloseDate), Month;",

                WhereClause = $@" where xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow <> 0 
                                and documentsbodys.CloseDate >= Date('{date}') ",
                DataTableName = "TotalSalesByMonthReportChart"
            };
        }

        public override System.Collections.IList GetValuesFromDataTable(DataTable data)
        {
            // Collected locally and assigned to _series only after every row has converted.
            List<ChartSeries> series = new List<ChartSeries>();
            List<TotalMonthlySalesData> values = new List<TotalMonthlySalesData>();

            try
            {
                var serie = new ChartSeries
                {
                    DisplayName = DisplayName,
                    ArgumentDataMember = ArgumentDataMember,
                    ValueDataMember = ValueDataMember
                };

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    var row = data.Rows[i];
                    TotalMonthlySalesData value = new TotalMonthlySalesData();
                    // The month number is cast to int and named with the current culture, e.g. 3
                    // becomes "March" under an English culture. A null month leaves Month null and
                    // a null sum leaves Total zero.
                    if (!row.IsNull(0))
                        value.Month = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName((int)row[0]);

                    if (!row.IsNull(1))
                        value.Total = (decimal)row[1];

                    // Added in query order, unlike the ranking reports, so bars keep the
                    // year-then-month order of the SQL.
                    serie.Values.Add(value);
                    values.Add(value);
                }
                series.Add(serie);
                _series = series;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
            return values;
        }

        public override string ReportGuid => "F07BF64D-508F-4DCF-8230-5F346642E434";
        public override List<ChartSeries> Series => _series;
        public override void SetValues(System.Collections.IList values)
        {
            // Replaces Values only; Series is not rebuilt.
            _values = values.Cast<TotalMonthlySalesData>().ToList();
        }
    }
}
