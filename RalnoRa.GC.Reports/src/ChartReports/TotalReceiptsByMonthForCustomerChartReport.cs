/*
 * Builds a bar chart of net receipts per month, with one series per year, optionally limited to
 * one customer and to sales-side or purchase-side documents. Refresh passes the SQL from GetQuery
 * and the ParameterGroups to ReportDataProvider, then GetValuesFromDataTable turns the rows into
 * series. Those series are stored in _values, which Values, Series and SetValues all share, and
 * ReportRefreshed is raised last. The query adds up three payment sources and gives each amount a
 * sign from CashierFlow. The parser first fills twelve zero-valued months for each year series, so
 * a month with no receipts still appears as a bar.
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
    /// Translation 32932 is used both for this attribute and for _chartName, so the class caption
    /// and the chart name stay the same.
    /// </summary>
    [ClassTranslation(32932)]/*Receitas totais por cliente por mês*/
    [ReportDataType(typeof(TotalReceiptsByMonthForCustomerData))]
    public class TotalReceiptsByMonthForCustomerChartReport : ChartReport
    {
        private string _chartName = Language.Translate(32932);
        private string _description = "TotalReceiptsByMonthPerCostumer";
        private DiagramType _diagramType = DiagramType.XYDiagram;
        private SeriesType _seriesType = SeriesType.Bar;

        /// <summary>
        /// These name properties of TotalReceiptsByMonthForCustomerData that each series binds to.
        /// The SQL aliases are lowercase (year, month, total), and the parser reads the columns as
        /// "Year", "Month" and "Total", relying on DataTable column lookup by name being
        /// case-insensitive.
        /// </summary>
        private string _argumentDataMember = "Month";
        private string _valueDataMember = "Total";
        private string _displayName = Language.Translate(31604);
        private bool _showLegend = true;
        private MyNumericFormat _myNumericFormat = MyNumericFormat.Number;
        private bool _showSeriesLabel = false;
        private MyPointView _myPointView = MyPointView.Argument;

        /// <summary>
        /// Refresh and SetValues replace this list as a whole, and Values and Series both return
        /// it.
        /// </summary>
        private List<ChartSeries> _values = new List<ChartSeries>();
        /// <summary>
        /// The constructors without a docType leave this at default(EDocumentType). GetQuery adds a
        /// filter only when it equals Sales or Purchases.
        /// </summary>
        private EDocumentType _docType;

        /// <summary>
        /// Chains with a null customer, so there is no customer filter, Years is 3 and AutoGenerate
        /// is set; only then is the document type stored.
        /// </summary>
        public TotalReceiptsByMonthForCustomerChartReport(EDocumentType docType) : this((string)null)
        {
            _docType = docType;
        }

        /// <param name="customerKeyId">Customer KeyId</param>
        public TotalReceiptsByMonthForCustomerChartReport(string customerKeyId)
        {
            AutoGenerate = true;
            CustomerKeyId = customerKeyId;
            // Three series match the query's YEAR(NOW()) - 2 lower bound, which covers the current
            // year and the two before it. Series for any earlier year would stay zero-filled,
            // because those rows are never fetched.
            Years = 3;         
        }

        public TotalReceiptsByMonthForCustomerChartReport() : this((string)null) { }



        /// <summary>
        /// When this is not null, it restricts all three union branches to dh.EntityKeyId.
        /// </summary>
        public string CustomerKeyId { get; set; }

        /// <summary>
        /// Number of year series GetValuesFromDataTable creates, oldest year first.
        /// </summary>
        public int Years { get; set; }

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
            get { return typeof(TotalReceiptsByMonthForCustomerData); }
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
            // GetQuery builds its SQL without ReportQuery.WHERE_CLAUSE, so the filters come only
            // from the string built inside GetQuery.
            var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // If the provider returns null, _values keeps the previous series, but ReportRefreshed
            // is still raised.
            if (data != null)
                _values = GetValuesFromDataTable(data) as List<ChartSeries>;

            if(this.ReportRefreshed != null)
                this.ReportRefreshed(this, new EventArgs());
        }

        /// <summary>
        /// Reads the total receipts grouped by year and month
        /// </summary>
        /// <returns></returns>

        public override ReportQuery GetQuery()
        {
         
            string documentTypeQuery = " ";
            // The customer key is placed inside a quoted SQL literal. Backslashes are doubled
            // first, then single quotes, so A'B\C becomes A''B\\C.
            string web = CustomerKeyId != null ? " and dh.EntityKeyId = '" + CustomerKeyId.Replace("\\", "\\\\").Replace("'", "''") +"' " : " ";
            // Sales keeps rows whose document type has InvoiceType RE, or DocumentType 0, or
            // InvoiceType CC with DocumentType 2 and EntityType 0. The Purchases branch mirrors
            // this with PF, 1 and EntityType 1.
            if (_docType == EDocumentType.Sales) {
                documentTypeQuery = " AND (xcdt.InvoiceType ='RE' OR xcdt.DocumentType=0 OR "
                                  + "(xcdt.InvoiceType ='CC' AND xcdt.Documenttype=2 AND xcdt.EntityType=0)) ";
            } else if (_docType == EDocumentType.Purchases) {
                 documentTypeQuery = " AND (xcdt.InvoiceType ='PF' OR xcdt.DocumentType=1 OR "
                                   + "(xcdt.InvoiceType ='CC' AND xcdt.Documenttype=2 AND xcdt.EntityType=1)) ";
            }

            ReportQuery query = new ReportQuery();
            // Each branch converts amounts with CurrencyRate, adds them when CashierFlow is 1 and
            // subtracts them when it is 2, grouped by year and month of dh.CreationDate. The outer
            // SUM then merges the same month across branches, so 100 from receipts plus 50 from
            // invoice payments minus 20 from a CashierFlow 2 document gives 130. The first two
            // branches require SendToCheckingAccount = 0 and CashierFlow <> 0. The bank branch
            // instead requires br.Status = 2 and takes the header's TotalNetAmount.
            query.Sql = @"SELECT 
                            year, month, SUM(PaidAmount) as total
                        FROM
                                (SELECT 
                                    YEAR(dh.CreationDate) AS year,
                                        MONTH(dh.CreationDate) AS month,
                                        SUM(
                                            CASE
		                                            WHEN xcdt.CashierFlow = 1 THEN (rpd.NetAmount * rpd.CurrencyRate)
		                                            WHEN xcdt.CashierFlow = 2 THEN -(rpd.NetAmount * rpd.CurrencyRate)
                                                    ELSE 0
	                                        END) AS paidamount
                                FROM
                                    receiptspaymentdetails AS rpd
                                INNER JOIN receiptsheaders AS dh ON rpd.DocumentGuid = dh.Guid
                                INNER JOIN xconfigpaymenttypes AS xcpt ON rpd.PaymentTypeId = xcpt.id
                                INNER JOIN xconfigdocumentstypes as xcdt on xcdt.id = dh.DocumentTypeId
                                WHERE
                                    xcpt.SendToCheckingAccount = 0
                                        AND dh.Deleted = 0
                                        AND xcdt.CashierFlow <> 0
                                        AND YEAR(dh.CreationDate) >= YEAR(NOW()) - 2 " + web + documentTypeQuery + @"
                                GROUP BY year, month
	                        UNION ALL 
	                            SELECT 
                                    YEAR(dh.CreationDate) AS year,
                                        MONTH(dh.CreationDate) AS month,
                                        SUM(CASE
                                                WHEN xcdt.CashierFlow = 1 THEN (ipd.Total * ipd.CurrencyRate)
                                                WHEN xcdt.CashierFlow = 2 THEN -(ipd.Total * ipd.CurrencyRate)
                                                ELSE 0
                                            END) AS paidamount
                                FROM
                                    invoicePaymentdetails AS ipd
                                INNER JOIN documentsheaders AS dh ON ipd.DocumentTypeId = dh.documenttypeid
                                    AND ipd.serieid = dh.serieid
                                    AND ipd.InvoiceNumber = dh.number
                                INNER JOIN xconfigpaymenttypes AS xcpt ON ipd.PaymentTypeId = xcpt.id
                                INNER JOIN xconfigdocumentstypes as xcdt on xcdt.id = dh.DocumentTypeId
                                WHERE
                                    xcpt.SendToCheckingAccount = 0
                                        AND dh.Deleted = 0
                                        AND xcdt.CashierFlow <> 0
                                        AND YEAR(dh.CreationDate) >= YEAR(NOW()) - 2 " + web + documentTypeQuery + @"
                                GROUP BY year, month
	                        UNION ALL 
                                SELECT 
                                    YEAR(dh.CreationDate) AS year,
                                        MONTH(dh.CreationDate) AS month,
                                        SUM(
                                            CASE
		                                            WHEN xcdt.CashierFlow = 1 THEN (dh.TotalNetAmount * dh.CurrencyRate)
		                                            WHEN xcdt.CashierFlow = 2 THEN -(dh.TotalNetAmount * dh.CurrencyRate)
                                                    ELSE 0
	                                        END) AS paidamount
                                FROM
                                    bankreceipt AS br
                                INNER JOIN documentsheaders AS dh ON br.Document = dh.Guid
                                INNER JOIN xconfigpaymenttypes AS xcpt ON dh.PaymentType = xcpt.id
                                INNER JOIN xconfigdocumentstypes as xcdt on xcdt.id = dh.DocumentTypeId
                                WHERE
                                        br.Status = 2
                                        AND dh.Deleted = 0
                                        AND YEAR(dh.CreationDate) >= YEAR(NOW()) - 2 " + web + documentTypeQuery + @"
                                GROUP BY year, month
	                        ) AS payments
                        GROUP BY year , month
                        ORDER BY year , month;";

            // Table name used for the DataTable the provider returns.
            query.DataTableName = "TotalReceiptsByMonthForCustomerReportChart";
            return query;
        }

        /// <summary>
        /// Parses the query data and builds a List<ChartSeries> with one series per year
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var res = new List<ChartSeries>();

            #region INIT
            // Pre-building every year and month gives the chart a fixed shape, whatever rows the
            // query returns.
            for (int i = 0; i < Years; i++)
            {
                ChartSeries serie = new ChartSeries();
                // The offset simplifies to i + 1 - Years. With Years = 3 and current year Y, i =
                // 0, 1, 2 gives Y-2, Y-1, Y. The year string becomes the key the row loop matches
                // on.
                serie.DisplayName = DateTime.Now.AddYears(((Years - ((Years*2) - (i+1))))).Year.ToString(); // 2012, 2013, 2014
                serie.ArgumentDataMember = ArgumentDataMember; // Month
                serie.ValueDataMember = ValueDataMember;       // Total

                for (int j = 1; j <= 12; j++)
                {
                    var cd = new TotalReceiptsByMonthForCustomerData();
                    // Month names come from the current culture. The same call is used for data
                    // rows, so the placeholder and row names compare equal.
                    cd.Month = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(j); // Alterei para os Meses aparecerem por extenso
                    cd.Total = 0; //Added This line so have all months
                    serie.Values.Add(cd);

                }

                res.Add(serie);
            }
            #endregion

            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    var row = data.Rows[i];
                    // Rows whose year matches no series DisplayName are skipped silently.
                    string year = row["Year"].ToString();
                    ChartSeries serie = null;

                    for (int j = 0; j < res.Count; j++)
                    {
                        if (res[j].DisplayName == year)
                        {
                            serie = res[j];
                            break;
                        }
                    }

                    if (serie != null)
                    {
                        var chartData = new TotalReceiptsByMonthForCustomerData();

                        // If Month is null, chartData.Month stays null, no slot matches it, and
                        // the row is dropped.
                        if (!row.IsNull("Month"))
                            // Alterei para os Meses aparecerem por extenso
                            chartData.Month = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName((row["Month"].ToString().GetIntOrZeroFromString()));

                        if (!row.IsNull("Total"))
                            chartData.Total = ((decimal)row["Total"]);

                        // Matching is by month name. The first zero placeholder with that name is
                        // replaced by the row's object, so each month keeps one point per year.
                        for (int j = 0; j < serie.Values.Count; j++)
                        {
                            if (((TotalReceiptsByMonthForCustomerData)serie.Values[j]).Month == chartData.Month)
                            {
                                serie.Values[j] = chartData;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged before rethrowing, so Refresh never assigns _values and never raises
                // ReportRefreshed for a failed parse.
                Log.Write(ex);
                throw ex;
            }

            // Contains Years series of twelve points each, even when the table has no rows.
            return res;
        }

        /// <summary>
        /// Gets the report guid that identifies this report
        /// </summary>
        public override string ReportGuid
        {
            // Fixed identifier for this report, separate from the translated Name.
            get { return "3D387CDB-4393-45DF-BCED-4B4D480363F1"; }
        }

        /// <summary>
        /// Returns the same list as Values.
        /// </summary>
        public override List<ChartSeries> Series
        {
            get { return _values; }
        }

        public override void SetValues(IList values)
        {
            // The cast throws an InvalidCastException unless values is a List<ChartSeries>. The
            // list is stored as it is, so later changes to it by the caller show up in Values and
            // Series.
            _values = (List<ChartSeries>)values;
        }
    }
}
