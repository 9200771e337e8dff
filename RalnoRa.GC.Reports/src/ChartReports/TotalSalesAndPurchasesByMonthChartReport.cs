/*
 * Builds a bar or spline chart of monthly sales and purchase totals over the last twelve calendar
 * months. The constructor registers two widget parameters, WithTax and ChartType: WithTax picks
 * the amount column in GetQuery, and ChartType drives SeriesType. Refresh runs GetQuery through
 * ReportDataProvider and passes the resulting table to GetValuesFromDataTable. That method fills a
 * flat list of rows and replaces the sales and purchases series, and Refresh then raises
 * ReportRefreshed. SetValues replaces the value list directly and leaves the series unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.ChartReports
{
    [ReportDataType(typeof(TotalSalesAndPurchasesByMonthData))]
    [ClassTranslation(LanguageStrings.TotalSalesPurchasesByMonthChart)]
    public class TotalSalesAndPurchasesByMonthChartReport : ChartReport
    {
        /// <summary>
        /// Defaults to false. True makes GetQuery sum TotalAmount and false sums TotalNetAmount.
        /// </summary>
        ReportParameter<bool> _withTax;
        /// <summary>
        /// Stores a SeriesType cast to int, and SeriesType casts it back. Its list offers only Bar
        /// and Spline.
        /// </summary>
        ReportParameterList<int> _chartType;

        string _chartName = Language.Translate(LanguageStrings.TotalSalesPurchasesByMonthChart);
        string _description = Language.Translate(LanguageStrings.TotalSalesPurchasesByMonthChart);
        DiagramType _diagramType = DiagramType.Bar;
        /// <summary>
        /// These name the Month and Total properties of TotalSalesAndPurchasesByMonthData. Each
        /// series built in GetValuesFromDataTable reads its points from them.
        /// </summary>
        string _argumentDataMember = "Month";
        string _valueDataMember = "Total";
        string _displayName = Language.Translate(LanguageStrings.TotalSalesPurchasesByMonthChart);
        bool _showLegend = true;
        MyNumericFormat _myNumericFormat = MyNumericFormat.Currency;
        bool _showSeriesLabel = true;
        MyPointView _myPointView = MyPointView.ArgumentsAndValues;

        List<TotalSalesAndPurchasesByMonthData> _values = new List<TotalSalesAndPurchasesByMonthData>();
        List<ChartSeries> _series = new List<ChartSeries>();

        public TotalSalesAndPurchasesByMonthChartReport() : base()
        {
            _withTax = new ReportParameter<bool>
            {
                Name = "WithTax",
                Value = false,
                Caption = Language.Translate(LanguageStrings.WithTaxes),
                ShowOnWidget = true
            };

            _chartType = new ReportParameterList<int>
            {
                Name = "ChartType",
                Caption = Language.Translate(LanguageStrings.ChartType),
                ShowOnWidget = true,
                Value = (int)SeriesType.Bar,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>((int)SeriesType.Bar, Language.Translate(LanguageStrings.ChartTypeBar)),
                    new KeyValuePair<int, string>((int)SeriesType.Spline, Language.Translate(LanguageStrings.ChartTypeSpline))
                }
            };

            // Both parameters share one group. Refresh hands ParameterGroups to the provider
            // together with the query.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(LanguageStrings.OtherParameters))
            {
                Parameters = new List<ReportParameter>
                {
                     _withTax,
                     _chartType,
                 }
            });
        }

        public override string ChartName
        {
            get { return _chartName; }
        }

        public override string Description
        {
            get { return _description; }
        }

        public override DiagramType DiagramType
        {
            get { return _diagramType; }
        }

        public override SeriesType SeriesType
        {
            get { return (SeriesType)_chartType.Value; }
        }

        public override string ArgumentDataMember
        {
            get { return _argumentDataMember; }
        }

        public override string ValueDataMember
        {
            get { return _valueDataMember; }
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public override bool ShowLegend
        {
            get { return _showLegend; }
        }

        public override MyNumericFormat MyNumericFormat
        {
            get { return _myNumericFormat; }
        }

        public override bool ShowSeriesLabel
        {
            get { return _showSeriesLabel; }
        }

        public override MyPointView MyPointView
        {
            get { return _myPointView; }
        }

        public override string Name
        {
            get { return _chartName; }
        }

        /// <summary>
        /// Refresh or SetValues replaces this list. It holds rows of both document types together,
        /// while Series splits them by type.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(TotalSalesAndPurchasesByMonthData); }
        }

        public override System.Collections.ObjectModel.ObservableCollection<RalnoRa.Framework.Column> Columns
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// GetValuesFromDataTable replaces this list as a whole each time it succeeds. It is empty
        /// until then.
        /// </summary>
        public override List<ChartSeries> Series
        {
            get { return _series; }
        }

        public override ReportQuery GetQuery()
        {
            // The window starts on the first day of the month eleven months back. A run on any day
            // in March starts on 1 April of the previous year and ends today, which covers twelve
            // distinct calendar months including the current partial one.
            var twelveMonthsEarlier = DateTime.Now.AddMonths(-11);
            var startDate = (new DateTime(twelveMonthsEarlier.Year, twelveMonthsEarlier.Month, 1)).ToString("yyyy-MM-dd");
            var endDate = DateTime.Now.ToString("yyyy-MM-dd");
            // Both amount choices are multiplied by CurrencyRate. The product is rounded per line
            // to the global currency's decimal places before summing.
            var amountsColumn = _withTax.Value ? "documentsbodys.TotalAmount * documentsbodys.CurrencyRate" : "documentsbodys.TotalNetAmount * documentsbodys.CurrencyRate";
            var decimals = (GlobalVars.GlobalCurrency.DecimalPlaces).ToString();

            // The columns come back as Year, Month, DocumentType and Total, and
            // GetValuesFromDataTable reads them by index 1–3. DocumentType 0 adds CashierFlow 1
            // and subtracts CashierFlow 2, and DocumentType 1 does the reverse. For example, a
            // type 1 line of 50 adds +50 with flow 2 and -50 with flow 1. ReportQuery.WHERE_CLAUSE
            // marks where the filter sits, ahead of the grouping.
            return new ReportQuery
            {
                Sql = @"select
	                    	year(documentsbodys.CloseDate) as Year,
	                    	month(documentsbodys.CloseDate) as Month,
                            xconfigdocumentstypes.DocumentType,
	                    	sum(case 
                                when xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow = 1 then round(" + amountsColumn + ", " + decimals + @")
	                    		when xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow = 2 then -round(" + amountsColumn + ", " + decimals + @")
                                when xconfigdocumentstypes.DocumentType = 1 and xconfigdocumentstypes.CashierFlow = 1 then -round(" + amountsColumn + ", " + decimals + @")
	                    		when xconfigdocumentstypes.DocumentType = 1 and xconfigdocumentstypes.CashierFlow = 2 then round(" + amountsColumn + ", " + decimals + @")
	                    		else 0
	                    		end) as Total
	                    from
	                    	documentsbodys
	                    		inner join 
	                    	xconfigdocumentstypes ON xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
	                    " + ReportQuery.WHERE_CLAUSE + @"
	                    group by Year, Month, xconfigdocumentstypes.DocumentType
	                    order by Year, Month, xconfigdocumentstypes.DocumentType",

                WhereClause = @" where (xconfigdocumentstypes.DocumentType = 0 or xconfigdocumentstypes.DocumentType = 1) and xconfigdocumentstypes.CashierFlow <> 0 
                                and date(documentsbodys.CloseDate) >= Date('" + startDate + @"') and date(documentsbodys.CloseDate) <= Date('" + endDate + @"') ",
                DataTableName = "TotalSalesByMonthReportChart"
            };
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<ChartSeries> series = new List<ChartSeries>();
            List<TotalSalesAndPurchasesByMonthData> totalSalesByMonth = new List<TotalSalesAndPurchasesByMonthData>();

            try
            {
                ChartSeries salesSerie = new ChartSeries
                {
                    DisplayName = "Vendas",
                    ArgumentDataMember = this.ArgumentDataMember,
                    ValueDataMember = this.ValueDataMember
                };

                ChartSeries purchasesSerie = new ChartSeries
                {
                    DisplayName = "Compras",
                    ArgumentDataMember = this.ArgumentDataMember,
                    ValueDataMember = this.ValueDataMember
                };

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    DataRow row = data.Rows[i];

                    var m = new TotalSalesAndPurchasesByMonthData();

                    // A null month leaves Month unset on the row.
                    if (!row.IsNull(1))
                    {
                        // Turns the month number 1–12 into its name in the current culture, and
                        // the year is dropped. The twelve-month window in GetQuery keeps each name
                        // unique per document type.
                        m.Month = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName((int)row[1]);
                    }

                    int docType = Convert.ToInt32(row[2]);
                    m.Total = (decimal)(row[3]);
                    m.DocumentType = docType;

                    // The query's filter allows only types 0 and 1. Rows with a null total are
                    // kept in the flat list but left out of both series.
                    if (docType == 0 && !row.IsNull(3)) { salesSerie.Values.Add(m); }
                    if (docType == 1 && !row.IsNull(3)) { purchasesSerie.Values.Add(m); }

                    totalSalesByMonth.Add(m);
                }

                // Sales always come first and purchases second, even when a series has no points.
                series.Add(salesSerie);
                series.Add(purchasesSerie);

                _series = series;
            }

            catch (Exception ex)
            {
                // The exception is logged and thrown again. If it happens before _series is
                // assigned, the previous series stay in place.
                RalnoRa.Utils.Log.Write(ex);
                throw ex;
            }

            return totalSalesByMonth;
        }

        public override void Refresh()
        {
            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), ParameterGroups);

            // A null table keeps the previous values and series.
            if (data != null)
            {
                _values = (List<TotalSalesAndPurchasesByMonthData>)this.GetValuesFromDataTable(data);
            }

            // The event fires whether or not new data was loaded.
            if (this.ReportRefreshed != null)
            {
                this.ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override void SetValues(IList values)
        {
            // The argument must be a List<TotalSalesAndPurchasesByMonthData>, or the cast throws
            // InvalidCastException. Series are not rebuilt here.
            _values = (List<TotalSalesAndPurchasesByMonthData>)values;
        }
    }
}
