/*
 * Computes a one-month sales summary, optionally beside the same month one year earlier. Its three
 * date parameters live in one parameter group. Refresh takes the first and last day of the session
 * date's month, runs the aggregate query and maps its single row with GetValuesFromDataTable; in
 * comparison mode it reruns the same query with the range moved back a year. Differences, ratios,
 * daily averages and an end-of-month projection are written onto the data objects, and the rows
 * are then turned into dictionaries. Values reflects the latest Refresh or SetValues call,
 * WidgetValues only the latest Refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class MonthAnalysisReport : ReportBase, ICloudWidgetDataHolder
    {
        /// <summary>
        /// Chooses the Refresh path: true compares with the same month a year earlier, false
        /// computes month progress and a projection for the current month only; set once by the
        /// constructor.
        /// </summary>
        private bool _useHomologousPeriod = true;

        /// <summary>
        /// Dates de início
        /// </summary>
        private ReportParameter<System.DateTime> _initalDate = new ReportParameter<System.DateTime>
        {
                Name = "initialDate",
                ParamHolder = "@initialDate",
                IsVisible = false,
                Caption = Language.Translate(31842)
        };

        /// <summary>
        /// Data final
        /// </summary>
        private ReportParameter<System.DateTime> _finalDate = new ReportParameter<System.DateTime>
        {
                Name = "finalDate",
                ParamHolder = "@finalDate",
                IsVisible = false,
                Caption = Language.Translate(31843)
        };

        /// <summary>
        /// Data de sessão
        /// </summary>
        private ReportParameter<System.DateTime> _sessionDate = new ReportParameter<System.DateTime>
        {
                Value = DateTime.Now.Date,
                ParamHolder = "@sessiondate",
                Caption = Language.Translate(45300),
                IsVisibleOnWidget = true,
                Name = "sessiondate"
        };

        /// <summary>
        /// Dictionary form of _values for the widget, replaced by a new list on each Refresh, so a
        /// caller holding the old list does not see later results.
        /// </summary>
        private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();

        /// <summary>
        /// Rows mapped from the query; after a comparison refresh whose second query returns a
        /// table, this holds the year-earlier rows, which carry the v_ fields.
        /// </summary>
        private List<MonthAnalysisData> _values = new List<MonthAnalysisData>();

        /// <summary>
        /// Sets the session date to today, then the range to the first and last day of that month;
        /// for example, the 15th of a 30-day month gives the 1st and the 30th. All three parameters
        /// go into one group named Dates. ParameterGroups is what the query execution receives, and
        /// Refresh later updates the values of these same three fields.
        /// </summary>
        public MonthAnalysisReport(bool useHomologousPeriod)
        {
            //Inicializa dataSessao a hoje
            SessionDate = DateTime.Now.Date;

            var dates = new ReportParameterGroup("Dates");
            this._initalDate.Value = new DateTime(SessionDate.Year, SessionDate.Month, 1);
            this._finalDate.Value = new DateTime(SessionDate.Year, SessionDate.Month, DateTime.DaysInMonth(SessionDate.Year, SessionDate.Month));
            dates.Parameters = new List<ReportParameter>  { _initalDate, _finalDate, _sessionDate };
            this.ParameterGroups.Add(dates);


            // Stored after the parameters are set up; only Refresh reads it.
            _useHomologousPeriod = useHomologousPeriod;
        }

        /// <summary>
        /// Defaults to comparison mode; MonthAnalysis uses this constructor.
        /// </summary>
        public MonthAnalysisReport() : this(true)
        {
        }

        /// <summary>
        /// Rebuilt only by Refresh; SetValues does not touch it.
        /// </summary>
        public List<Dictionary<string, object>> WidgetValues => _widgetValues;

        /// <summary>
        /// Reads the session parameter's value and writes through its SetParameterValue, so the
        /// property and the parameter are one setting. The range parameters only follow a change at
        /// the next Refresh.
        /// </summary>
        public DateTime SessionDate
        {
            get => _sessionDate.Value;
            set => _sessionDate.SetParameterValue(value, true);
        }


        public override string Name
        {
            get { return RalnoRa.Utils.Localization.Language.Translate(45318); }
        }

        /// <summary>
        /// Holds MonthAnalysisData items, which ValuesType below reports as the item type.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }


        public override Type ValuesType
        {
            get { return typeof(MonthAnalysisData); }
        }


        public override ReportQuery GetQuery()
        {
            var query = new ReportQuery();
            // The innermost level sums each document's body lines with the sign of the header's
            // CashierFlow (1 adds, 2 subtracts, others count 0). It grosses discounts up by the
            // line tax rate when prices exclude tax and DiscountValue is positive (10.00 at 23
            // gives 12.30) and counts each document as one transaction; only document type 0
            // inside the inclusive date range counts. Grouping by month and day then gives one row
            // per day with sales, and the next level collapses those into one row holding the day
            // count. A UNION ALL row adds the distinct SaleZoneAreaObjectId count as NumberTables,
            // and the outer SUM merges both rows.
            query.Sql = @"SELECT 
                            ROUND(SUM(TotalAmount), 2) AS TotalAmount,
                            ROUND(SUM(TotalNetAmount), 2) AS TotalNetamount,
                            ROUND(SUM(TotalTaxAmount), 2) AS TotalTaxAmount,
                            ROUND(SUM(TotalHoldingTaxes), 2) AS TotalHoldingTaxes,
                            ROUND(SUM(TotalDiscounts), 2) AS TotalDiscounts,
                            ROUND(SUM(total_items), 2) AS total_items,
                            SUM(transactions) AS transactions,
                            SUM(NumberPersons) AS NumberPersons,
                            SUM(Creationdate) AS NumberDays,
                            SUM(NumberTables) AS NumberTables
                        FROM
                            (SELECT 
                                ROUND(SUM(TotalAmount), 2) AS TotalAmount,
                                    ROUND(SUM(TotalNetAmount), 2) AS TotalNetamount,
                                    ROUND(SUM(TotalTaxAmount), 2) AS TotalTaxAmount,
                                    ROUND(SUM(TotalHoldingTaxes), 2) AS TotalHoldingTaxes,
                                    ROUND(SUM(TotalDiscounts), 2) AS TotalDiscounts,
                                    ROUND(SUM(total_items), 2) AS total_items,
                                    SUM(transactions) AS transactions,
                                    SUM(NumberPersons) AS NumberPersons,
                                    COUNT(Creationdate) AS CreationDate,
                                    0 AS NumberTables
                            FROM
                                (SELECT 
                                ROUND(SUM(TotalAmount), 2) AS TotalAmount,
                                    ROUND(SUM(TotalNetAmount), 2) AS TotalNetamount,
                                    ROUND(SUM(TotalTaxAmount), 2) AS TotalTaxAmount,
                                    ROUND(SUM(TotalHoldingTaxes), 2) AS TotalHoldingTaxes,
                                    ROUND(SUM(TotalDiscounts), 2) AS TotalDiscounts,
                                    ROUND(SUM(Quantity), 2) AS total_items,
                                    COUNT(transactions) AS transactions,
                                    SUM(NumberPersons) AS NumberPersons,
                                    DATE(CreationDate) AS CreationDate
                            FROM
                                (SELECT 
                                SUM(CASE
                                        WHEN documentsheaders.CashierFlow = 1 THEN documentsbodys.Quantity
                                        WHEN documentsheaders.cashierflow = 2 THEN (- 1) * documentsbodys.Quantity
                                        ELSE 0.00
                                    END) AS Quantity,
                                    SUM(CASE
                                        WHEN documentsheaders.CashierFlow = 1 THEN documentsbodys.TotalNetAmount
                                        WHEN documentsheaders.cashierflow = 2 THEN (- 1) * documentsbodys.TotalNetAmount
                                        ELSE 0.00
                                    END) AS TotalNetAmount,
                                    SUM(CASE
                                        WHEN documentsheaders.CashierFlow = 1 THEN documentsbodys.TotalTaxamount
                                        WHEN documentsheaders.cashierflow = 2 THEN (- 1) * documentsbodys.TotalTaxamount
                                        ELSE 0.00
                                    END) AS TotalTaxamount,
                                    SUM(CASE
                                        WHEN documentsheaders.cashierflow = 1 THEN documentsbodys.TotalAmount
                                        WHEN documentsheaders.cashierflow = 2 THEN (- 1) * documentsbodys.TotalAmount
                                        ELSE 0.00
                                    END) AS TotalAmount,
                                    SUM(CASE
                                        WHEN documentsheaders.cashierflow = 1 THEN documentsbodys.TotalHoldingTaxes
                                        WHEN documentsheaders.cashierflow = 2 THEN (- 1) * documentsbodys.TotalHoldingTaxes
                                        ELSE 0.00
                                    END) AS TotalHoldingTaxes,
                                    SUM(CASE
                                        WHEN
                                            documentsheaders.cashierflow = 1
                                        THEN
                                            (CASE
                                                WHEN documentsheaders.HasTaxIncludedPrices = 1 THEN documentsbodys.TotalDiscounts
                                                WHEN
                                                    documentsheaders.HasTaxIncludedPrices = 0
                                                        AND documentsbodys.DiscountValue > 0
                                                THEN
                                                    ROUND(documentsbodys.Totaldiscounts * (1 + (documentsbodys.TaxValue / 100.00)), 2)
                                                ELSE 0.00
                                            END)
                                        WHEN
                                            documentsheaders.cashierflow = 2
                                        THEN
                                            ((- 1) * (CASE
                                                WHEN documentsheaders.HasTaxIncludedPrices = 1 THEN documentsbodys.TotalDiscounts
                                                WHEN
                                                    documentsheaders.HasTaxIncludedPrices = 0
                                                        AND documentsbodys.DiscountValue > 0
                                                THEN
                                                    ROUND(documentsbodys.Totaldiscounts * (1 + (documentsbodys.TaxValue / 100.00)), 2)
                                                ELSE 0.00
                                            END))
                                        ELSE 0.00
                                    END) AS TotalDiscounts,
                                    CASE
                                        WHEN documentsheaders.cashierflow = 1 THEN documentsheaders.NumberPersons
                                        WHEN documentsheaders.cashierflow = 2 THEN (- 1) * documentsheaders.NumberPersons
                                        ELSE 0
                                    END AS NumberPersons,
                                    1 AS transactions,
                                    documentsheaders.CreationDate AS CreationDate
                            FROM
                                documentsbodys
                            LEFT JOIN documentsheaders ON documentsheaders.number = documentsbodys.number
                                AND documentsheaders.SerieId = documentsbodys.SerieId
                                AND documentsheaders.DocumentTypeId = documentsbodys.DocumentTypeId
                            LEFT JOIN xconfigdocumentstypes ON xconfigdocumentstypes.id = documentsbodys.DocumentTypeId
                            WHERE
                                xconfigdocumentstypes.documenttype = 0
                                    AND DATE(documentsheaders.Creationdate) >= DATE(@initialDate)
                                    AND DATE(documentsheaders.Creationdate) <= DATE(@finalDate)
                            GROUP BY documentsbodys.documenttypeid , documentsbodys.serieid , documentsbodys.number) AS tabx
                            GROUP BY MONTH(tabx.creationdate) , DAY(tabx.CreationDate)) AS taby UNION ALL SELECT 
                                0 AS TotalAmount,
                                    0 AS TotalNetamount,
                                    0 AS TotalTaxAmount,
                                    0 AS TotalHoldingTaxes,
                                    0 AS TotalDiscounts,
                                    0 AS total_items,
                                    0 AS transactions,
                                    0 AS NumberPersons,
                                    0 AS CreationDate,
                                    COUNT(DISTINCT documentsheaders.SaleZoneAreaObjectId) AS NumberTables
                            FROM
                                documentsheaders
                            LEFT JOIN xconfigdocumentstypes ON xconfigdocumentstypes.id = documentsheaders.DocumentTypeId
                            WHERE
                                xconfigdocumentstypes.documenttype = 0
                                    AND DATE(documentsheaders.Creationdate) >= DATE(@initialDate)
                                    AND DATE(documentsheaders.Creationdate) <= DATE(@finalDate)) AS tabz;";
            return query;
        }

        /// <summary>
        /// The two queries share the range parameters, so the order here matters: the range is set
        /// for the current month, queried, moved back a year, then queried again.
        /// </summary>
        public override void Refresh()
        {
            List<MonthAnalysisData> homologyValues;
            _values = new List<MonthAnalysisData>();

            // NumberDays starts at 1 so that, if a query returns no table, the daily averages
            // below divide by 1 rather than 0.
            MonthAnalysisData actualData = new MonthAnalysisData { NumberDays = 1 };
            MonthAnalysisData homologyData = new MonthAnalysisData { NumberDays = 1 };

            // Recomputed here because SessionDate may have changed since construction, and because
            // an earlier comparison refresh left the range pointing one year back.
            this._initalDate.Value = new DateTime(SessionDate.Year, SessionDate.Month, 1);
            this._finalDate.Value = new DateTime(SessionDate.Year, SessionDate.Month, DateTime.DaysInMonth(SessionDate.Year, SessionDate.Month));

            ReportQuery reportQuery = this.GetQuery();
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(reportQuery, this.ParameterGroups);
            if (dataTable != null)
            {   
                _values = (List<MonthAnalysisData>)this.GetValuesFromDataTable(dataTable);
                // The outer aggregate has no GROUP BY, so a returned table holds one row.
                actualData = _values[0];
                // NumberDays is the count of days with sales and is 0 for a month without any, so
                // it is set to 1 because it is used as a divisor below.
                if(actualData.NumberDays == 0){
                    actualData.NumberDays = 1;
                }
            }

            if (_useHomologousPeriod == true)
            {
                //Alterar datainicial para um ano atrás
                DateTime homologDate = SessionDate.AddYears(-1);
                // Moves the range to the whole of the same month one year back; AddYears keeps the
                // month and turns 29 February into 28 February.
                _initalDate.Value = new DateTime(homologDate.Year, homologDate.Month, 1);
                _finalDate.Value = new DateTime(homologDate.Year, homologDate.Month, DateTime.DaysInMonth(homologDate.Year, homologDate.Month));

                // Reuses the query built above; only the values of the range parameters differ
                // between the two runs.
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(reportQuery, this.ParameterGroups);
                if (dataTable != null)
                {
                    // From here _values is the year-earlier list, so Values and the widget rows
                    // show the year-earlier object, which also receives the comparison fields set
                    // below.
                    _values = homologyValues = (List<MonthAnalysisData>)this.GetValuesFromDataTable(dataTable);
                    homologyData = homologyValues[0];
                    if (homologyData.NumberDays == 0)
                    {
                        homologyData.NumberDays = 1;
                    }
                }

                //Cálculos
                actualData.dailyTransactions = Convert.ToInt32(actualData.transactions / actualData.NumberDays);
                // In the line above, transactions and NumberDays are both int, so the division
                // truncates: 95 transactions over 10 days give 9. Here total_items is decimal, so
                // the division keeps the fraction and Convert.ToInt32 rounds to nearest with ties
                // to even: 95.5 items over 10 days give 9.55, stored as 10.
                actualData.dailyItems = Convert.ToInt32(actualData.total_items / actualData.NumberDays);
                homologyData.dailyTransactions = Convert.ToInt32(homologyData.transactions / homologyData.NumberDays);
                homologyData.dailyItems = Convert.ToInt32(homologyData.total_items / homologyData.NumberDays);
                // The year-earlier object's start_date is the session date moved back a year with
                // its day kept; the widget formats it by month and year.
                homologyData.start_date = homologDate;
                
                // Every ratio below divides by a year-earlier value, and only TotalAmount is
                // tested for zero, and the daily averages are checked where they are used; zero
                // transactions or items there would still throw.
                if (homologyData.TotalAmount != 0)
                {
                    // Differences are current minus year-earlier, and ratios are current over
                    // year-earlier minus 1: 1200 now against 1000 then gives v_sales 200 and
                    // v_sales_ratio 0.2.
                    homologyData.v_sales = actualData.TotalAmount - homologyData.TotalAmount;
                    homologyData.v_sales_ratio = actualData.TotalAmount / homologyData.TotalAmount - 1;
                    homologyData.v_trans = (decimal)(actualData.transactions - homologyData.transactions);
                    homologyData.v_trans_ratio = (decimal)actualData.transactions / (decimal)homologyData.transactions - 1;
                    homologyData.v_items = actualData.total_items - homologyData.total_items;
                    homologyData.v_items_ratio = actualData.total_items / homologyData.total_items - 1;
                    homologyData.v_daily_trans = actualData.dailyTransactions - homologyData.dailyTransactions;
                    // Daily ratios fall back to 0 when the year-earlier daily average is 0; the
                    // daily averages are whole numbers, so both sides are cast to decimal so that
                    // the division does not truncate.
                    homologyData.v_daily_trans_ratio = homologyData.dailyTransactions != 0 ? (decimal)actualData.dailyTransactions / (decimal)homologyData.dailyTransactions - 1 : 0;
                    homologyData.v_daily_items = actualData.dailyItems - homologyData.dailyItems;
                    homologyData.v_daily_items_ratio = homologyData.dailyItems != 0 ? (decimal)actualData.dailyItems / (decimal)homologyData.dailyItems - 1 : 0;

                    // The assignments above put the range start in the session month one year
                    // back; the projection is compared with the year-earlier total only when that
                    // holds.
                    if (_initalDate.Value.Month == SessionDate.Month 
                        && _initalDate.Value.Year == SessionDate.Year - 1)
                    {
                        // Moves to day 1, forward a month and back a day, landing on the last day
                        // of the session month: 10 February in a leap year goes to 1 February,
                        // then 1 March, then 29 February, giving 29.
                        int numberDaysMonth = SessionDate.AddDays(1 - SessionDate.Day).AddMonths(1).AddDays(-1).Day;
                        // A session month before the current month is over, so its total stands as
                        // it is; otherwise the total so far is scaled linearly, so 3000 by day 10
                        // of a 30-day month gives 300 × 30 = 9000. The year-earlier month's total
                        // is the base for the difference and ratio below.
                        decimal salesPrediction = SessionDate.Year < DateTime.Now.Year || (SessionDate.Year == DateTime.Now.Year && SessionDate.Month < DateTime.Now.Month)
                            ? actualData.TotalAmount 
                            : (actualData.TotalAmount / SessionDate.Day) * Convert.ToDecimal(numberDaysMonth);
                        homologyData.v_prediction = salesPrediction - homologyData.TotalAmount;
                        homologyData.v_prediction_ratio = salesPrediction / homologyData.TotalAmount - 1;
                    }
                }
            }
            else
            {
                // Without comparison only the current row is set up; dailyTransactions, dailyItems
                // and the v_ fields stay 0.
                int numberDaysMonth = DateTime.DaysInMonth(SessionDate.Year, SessionDate.Month);
                actualData.start_date = SessionDate;
                // 100 * Day / numberDaysMonth is int arithmetic, so the percentage truncates: day
                // 10 of 31 gives 1000 / 31 = 32.
                actualData.month_progress = 100 * SessionDate.Day / numberDaysMonth;
                // The projection is set only for a non-zero total, otherwise salesPrediction stays
                // 0; 3100 by day 10 of 31 gives 310 × 31 = 9610.
                if (actualData.TotalAmount != 0 && numberDaysMonth != 0)
                {
                    actualData.salesPrediction = actualData.TotalAmount / Convert.ToDecimal(SessionDate.Day) * Convert.ToDecimal(numberDaysMonth);
                }
            }

            // Rebuilt from _values, so in comparison mode the dictionaries come from the
            // year-earlier rows; when no query returned a table the list stays empty.
            this._widgetValues = new List<Dictionary<string, object>>();
            foreach (var dataItem in this._values)
            {
                _widgetValues.Add(dataItem.ToDictionary());
            }

            // Listeners are notified only after both Values and WidgetValues hold the new results.
            RaisePropertyChanged(nameof(Values));
            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Maps each row to a MonthAnalysisData, and a null or empty table gives an empty list.
        /// Field&lt;decimal&gt; needs decimal column values, so counts such as transactions and
        /// NumberDays are read as decimal and then converted, with Convert.ToInt32 rounding any
        /// fraction. A NULL column leaves its property at 0. start_date and the derived fields are
        /// not read here.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var values = new List<MonthAnalysisData>();

            if (data == null || data.Rows.Count == 0)
            {
                return values;
            }

            for (int i = 0; i < data.Rows.Count; i++)
            {
                var item = new MonthAnalysisData();
                var dataRow = data.Rows[i];

                if (!dataRow.IsNull("TotalAmount")) { item.TotalAmount = dataRow.Field<decimal>("TotalAmount"); }
                if (!dataRow.IsNull("TotalNetamount")) { item.TotalNetamount = dataRow.Field<decimal>("TotalNetamount");}
                if (!dataRow.IsNull("TotalTaxAmount")) { item.TotalTaxAmount = dataRow.Field<decimal>("TotalTaxAmount"); }
                if (!dataRow.IsNull("TotalHoldingTaxes")) { item.TotalHoldingTaxes = dataRow.Field<decimal>("TotalHoldingTaxes"); }
                if (!dataRow.IsNull("TotalDiscounts")) { item.TotalDiscounts = dataRow.Field<decimal>("TotalDiscounts"); }
                if (!dataRow.IsNull("total_items")) { item.total_items = dataRow.Field<decimal>("total_items"); }
                if (!dataRow.IsNull("transactions")) { item.transactions = Convert.ToInt32(dataRow.Field<decimal>("transactions")); }
                if (!dataRow.IsNull("NumberDays")) { item.NumberDays = Convert.ToInt32(dataRow.Field<decimal>("NumberDays")); }
                if (!dataRow.IsNull("NumberPersons")) { item.NumberPersons = Convert.ToInt32(dataRow.Field<decimal>("NumberPersons")); }
                if (!dataRow.IsNull("NumberTables")) { item.NumberTables = Convert.ToInt32(dataRow.Field<decimal>("NumberTables")); }

                values.Add(item);
            }

            return values;
        }

        /// <summary>
        /// Replaces Values with the given list, which must be a List&lt;MonthAnalysisData&gt; or
        /// the cast throws; WidgetValues is left as it was.
        /// </summary>
        public override void SetValues(IList values) 
        {
            _values = (List<MonthAnalysisData>)values;
        }
    }
}
