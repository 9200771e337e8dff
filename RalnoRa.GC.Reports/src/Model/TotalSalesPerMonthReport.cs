/*
 * Builds a bar-chart report of sales totals grouped by closing year and month, optionally split by
 * terminal. The constructor calls SetupParams, which creates the parameters and wires their
 * selection handlers. Those handlers keep the hidden date range and the private fields _withTaxes
 * and terminalFilterSelected in step with the user's choices. GetQuery reads those fields, not the
 * parameters, to compose the SQL. Refresh formats the dates, runs the query, and maps rows through
 * GetValuesFromDataTable, which also rebuilds the single chart series. SetValues later refills
 * that series from a supplied list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The declared data type is the row class that GetValuesFromDataTable produces and that
    /// Columns is generated from.
    /// </summary>
    [ClassTranslation(40523)]
    [ReportDataType(typeof(TotalSalesPerMonthData))]
    public class TotalSalesPerMonthReport : ChartReport
    {

        #region Private Variables
        /// <summary>
        /// Holds the last mapped rows. Refresh replaces it only when the query returns a table;
        /// SetValues also replaces it.
        /// </summary>
        private List<TotalSalesPerMonthData> _values = new List<TotalSalesPerMonthData>();
        /// <summary>
        /// GetValuesFromDataTable rebuilds this with exactly one series. Until that first runs it
        /// stays empty, so SetValues cannot fill a chart before then.
        /// </summary>
        private List<ChartSeries> _series = new List<ChartSeries>();
        private ReportParameterList<int> _taxes;
        private ReportParameterList<int> _totals;
        private ReportParameterList<int> _anualTotals;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;

        /// <summary>
        /// The chosen option is copied into terminalFilterSelected by
        /// terminalFilterTypeSelectionChanged, and GetQuery reads only that copy.
        /// </summary>
        private ReportParameterList<int> _terminalFilterType;
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;
        /// <summary>
        /// Starts as General to match the parameter's default Value, so a query built before any
        /// selection has no terminal filter and no terminal grouping.
        /// </summary>
        private int terminalFilterSelected = terminalFilterType_General;
        private ReportParameterList<int> _terminal;
        private ReportParameterGroup _viewBy;
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Starts false, matching the tax parameter's default Value of 0. Only
        /// taxesTypeSelectionChanged changes it.
        /// </summary>
        private bool _withTaxes;
        #endregion

        #region Report Columns Generator
        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";
        #endregion

        #region Auxiliar Functions
        /// <summary>
        /// Builds one pair per entry in GlobalVars.GlobalListTerminals, keyed by Id and labelled
        /// "Id [Description]". For example, Id 3 with Description "Bar" gives (3, "3 [Bar]"). An
        /// empty global list gives an empty list.
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            List<KeyValuePair<int, string>> terminalList = new List<KeyValuePair<int, string>>();
            foreach (Entities.TerminalIdentification item in GlobalVars.GlobalListTerminals)
            {
                terminalList.Add(new KeyValuePair<int, string>(item.Id, item.Id.ToString() + " [" + item.Description + "]"));
            }

            return terminalList;
        }
        /// <summary>
        /// The loop bound is inclusive, so it returns years + 1 entries, newest first. With 10 and
        /// current year Y it lists Y down to Y-10, each labelled with its own number.
        /// </summary>
        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            List<KeyValuePair<int, string>> lastXYearsList = new List<KeyValuePair<int, string>>();
            for (int i = 0; i <= years; i++)
            {
                lastXYearsList.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }

            return lastXYearsList;
        }
        #endregion

        #region Parameter Setup
        /// <summary>
        /// Parameters are added in three groups, in order: tax/totals, then dates plus year, then
        /// the terminal view. The final call puts the hidden dates into the default year's range
        /// before any query runs.
        /// </summary>
        private void SetupParams()
        {
            // Value 1 makes _withTaxes true through the handler. Any other value, including the
            // default 0, keeps it false.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                new KeyValuePair<int,string>(1, Language.Translate(32986)),
                new KeyValuePair<int,string>(0, Language.Translate(32987))
                }
            };
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // Value 2 is the single-year mode and 3 the custom range. The default of 2 matches the
            // hidden date parameters below.
            _totals = new ReportParameterList<int>
            {
                Name = "Totais",
                Description = "",
                Caption = Language.Translate(32979),
                ParamHolder = "@totals",
                Value = 2,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int,string>(2, Language.Translate(32981)),
                    new KeyValuePair<int,string>(3, Language.Translate(32982)),
                }
            };
            _totals.SelectionChanged += totalsTypeSelectionChanged;

            // Defaults to the current year, chosen from the last eleven years. Its handler
            // rewrites both dates to cover the whole chosen year.
            _anualTotals = new ReportParameterList<int>
            {
                Name = "AnualTotals",
                Description = "",
                Caption = Language.Translate(32985),
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = populateLastXYears(10)
            };
            _anualTotals.SelectionChanged += anualTotalsTypeSelectionChanged;

            // The 2 given to List is only an initial capacity. The date group below holds three
            // parameters, and the list grows to fit.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _taxes,
                    _totals
                },

            });
            // Hidden by default because the annual mode is preselected. totalsTypeSelectionChanged
            // shows it in custom mode.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 01, 01),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false,
                ShowOnWidget = true,
                IsVisibleOnWidget = true

            };

            // Defaults to the last day of the current year. Together with _initialDate it bounds
            // the WHERE clause inclusively by day.
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false,
                ShowOnWidget = true,
                IsVisibleOnWidget = true
            };

            _terminalFilterType = new ReportParameterList<int>
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(32994),
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                new KeyValuePair<int,string>(terminalFilterType_General, Language.Translate(32995)),
                new KeyValuePair<int,string>(terminalFilterType_ByTerminal, Language.Translate(32996)),
                new KeyValuePair<int,string>(terminalFilterType_AllTerminals, Language.Translate(32997))
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            _terminalFilterType.SelectionChanged += terminalFilterTypeSelectionChanged;

            // Its ParamHolder "@terminals" is spliced into the WHERE clause only in ByTerminal
            // mode. terminalFilterTypeSelectionChanged toggles its visibility.
            _terminal = new ReportParameterList<int>
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate(32998),
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = 1,
                Dynamic = false,
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = populateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialDate,
                    _finalDate,
                    _anualTotals,
                }
            });

            // Kept in a field and laid out horizontally, so the filter-type list and the terminal
            // list sit side by side.
            _viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(2),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);

            ParameterGroups.Add(_viewBy);

            // The handler ignores sender and e, so passing nulls is enough to sync the dates to
            // the default year.
            anualTotalsTypeSelectionChanged(null, null);
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Shows the terminal list only for ByTerminal and records the mode for GetQuery. A value
        /// outside the three constants changes neither.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            switch (_terminalFilterType.Value)
            {
                case terminalFilterType_ByTerminal:
                    _terminal.IsVisible = true;
                    terminalFilterSelected = terminalFilterType_ByTerminal;
                    break;
                case terminalFilterType_AllTerminals:
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_AllTerminals;
                    break;
                case terminalFilterType_General:
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_General;
                    break;
            }
        }
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Any value other than 1 counts as without taxes.
            _withTaxes = _taxes.Value == 1 ? true : false;
        }
        private void totalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Annual mode shows the year picker and pins the hidden range to the chosen year. For
            // year Y that is Y-01-01 through Y-12-31.
            if (_totals.Value == 2) //Anual Totals
            {
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                _initialDate.Value = new DateTime(_anualTotals.Value, 01, 01);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
            else //3 - Custom Years
            {
                // Any value other than 2 lands here. The visible range is reset to the current
                // calendar year rather than kept from the chosen year.
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;
                _initialDate.Value = new DateTime(DateTime.Now.Year, 01, 01);
                _finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
            }
        }
        /// <summary>
        /// Overwrites both dates whatever the totals mode. In custom mode it replaces any range the
        /// user typed.
        /// </summary>
        private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            _initialDate.Value = new DateTime(_anualTotals.Value, 01, 01);
            _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
        }
        #endregion

        public override string Name => Language.Translate(40523); 

        public override IList Values => _values;
        #region Getters Query
        public override void Refresh()
        {
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            if (dt != null)
            {
                // The cast holds because GetValuesFromDataTable always builds a
                // List<TotalSalesPerMonthData>.
                _values = (List<TotalSalesPerMonthData>)GetValuesFromDataTable(dt);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override Type ValuesType => typeof(TotalSalesPerMonthData);

        /// <summary>
        /// Composes the SQL from fragments chosen by _withTaxes, the cost flag and
        /// terminalFilterSelected. Those fields must already reflect the user's choices, which the
        /// selection handlers ensure.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            #region From Variables
            // The currency's decimal places drive every round() in the fragments below.
            int decimalPlaces = GlobalVars.GlobalCurrency.DecimalPlaces;
            // The net line amount plus the document-level discount share, where
            // PaymentDivisionDiscount is a percentage of TotalIncome. Everything is converted by
            // CurrencyRate. It always feeds TotalWithoutTaxes, and feeds Total when _withTaxes is
            // false.
            string lineWithoutTaxesAmount = $" (db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, {decimalPlaces}))) ";
            string lineAmount = _withTaxes ? $" (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {decimalPlaces}))) " : lineWithoutTaxesAmount;
            // The unit cost is the average cost when UsePluAverageCost is set, else the last cost.
            // It is multiplied by signed quantity in the Cost column.
            string lineCost = FlagSettingsManager.HasFlag(AdvancedFlags.UsePluAverageCost) ? "db.CurrencyRate * db.AverageCostPrice" : "db.CurrencyRate * db.LastCostPrice";
            string lineTax = string.Empty;
            // The document discount share of the line. Without taxes it is divided by (1 +
            // TaxValue/100) to strip tax. For example, Total 100, discount 10, TaxValue 23 and
            // rate 1 give 10 with taxes and about 8.13 without.
            string totalPerDocValue = _withTaxes ? "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";
            if (_withTaxes)
            {
                // The line discount is the price times quantity minus the charged TotalAmount.
                // Net-price documents add TotalTaxAmount first, so both cases compare
                // tax-inclusive figures. For example, RetailPrice 10, quantity 3 and TotalAmount
                // 27 give 3.
                lineTax = @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), {0})
                                      END";
            }
            else
            {
                // The same discount measured net of tax. Tax-inclusive prices subtract
                // TotalTaxAmount so that they compare against TotalNetAmount.
                lineTax = @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                      END";
            }
            // Filled here first because the outer string.Format does not expand placeholders
            // inside its arguments.
            lineTax = string.Format(lineTax, decimalPlaces);
            #endregion

            #region Filter Variables
            // Appended inside the WHERE clause's closing parenthesis, so it narrows the date range
            // to one terminal.
            string terminalFilter = terminalFilterSelected == terminalFilterType_ByTerminal ? " AND db.TERMINAL = " + _terminal.ParamHolder : "";
            // AllTerminals adds the terminal to GROUP BY, giving one row per year, month and
            // terminal. Otherwise the space still separates MONTH(...) from ORDER BY.
            string terminalsGroupColumn = terminalFilterSelected == terminalFilterType_AllTerminals ? " , db.terminal " : " ";
            // General mode returns a constant 0 terminal because rows are not split by terminal.
            // The other modes read db.Terminal.
            string terminalsColumn = terminalFilterSelected == terminalFilterType_General ? " 0 AS Terminal " : " db.Terminal ";
            #endregion

            // The SELECT order is fixed: year, month, Qnt, TotalDiscounts, TotalCredit,
            // TotalDebit, Total, Cost, CurrencyId, terminal and TotalWithoutTaxes.
            // GetValuesFromDataTable reads them by those indices. CashierFlow 1 adds and 2
            // subtracts. Quantity and cost count only rows with ItemType 15 or ParentGuid equal to
            // Guid.Empty. The WhereClause keeps DocumentType 0, non-zero CashierFlow and
            // non-informative tax items, and excludes ItemKeyId '9000'. {7} places
            // ReportQuery.WHERE_CLAUSE after the joins.
            ReportQuery query = new ReportQuery
            {
                Sql = string.Format(
                    @"Select 
                            YEAR(db.CloseDate) as CloseYear,
                            MONTH(db.CloseDate) as CloseMonth,
                            sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '{9}') then db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '{9}') then -1 * db.Quantity
                                    else 0.000
                                end) as Qnt,
                            sum(case
                                    when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '{9}')) then round({0} - round({1}, {5}), {5})
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '{9}')) then {0}
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '{9}')) then -round({0} - round({1}, {5}), {5})
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '{9}')) then -{0}
                                    else 0.000
                                end) AS TotalDiscounts,
                            sum(case
	                            when DocType.CashierFlow = 1 then {3}
	                            else 0.000
                            end) AS TotalCredit,
                            sum(case
	                            when DocType.CashierFlow = 2 then {3}
	                            else 0.000
                            end) AS TotalDebit,
                            sum(case
                                    when DocType.CashierFlow = 1 then {3}
                                    when DocType.CashierFlow = 2 then -1 * {3}
                                    else 0.000
                                end) AS Total,
                            sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '{9}') then {4} * db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '{9}') then {4} * -db.Quantity
                                    else 0.000
                                end) as Cost,
                            db.CurrencyId,{6},
                            sum(case
                                    when DocType.CashierFlow = 1 then {2}
                                    when DocType.CashierFlow = 2 then -1 * {2}
                                    else 0.000
                                end) AS TotalWithoutTaxes
                    	FROM documentsbodys  as db
                                inner join
                             documentsheaders as dh ON dh.Guid = db.DocumentGuid
                                inner join 
                             items on db.ItemKeyId = items.KeyId
                    	        left join 
                             xconfigdocumentstypes DocType
                    		ON DocType.Id = db.DocumentTypeId {7}
                        GROUP BY YEAR(db.CloseDate), MONTH(db.CloseDate){8}ORDER BY YEAR(db.CloseDate), MONTH(db.CloseDate)",
                        lineTax,
                        totalPerDocValue,
                        lineWithoutTaxesAmount,
                        lineAmount,
                        lineCost,
                        decimalPlaces,
                        terminalsColumn,
                        ReportQuery.WHERE_CLAUSE,
                        terminalsGroupColumn,
                        Guid.Empty
                    ),

                WhereClause = $@"WHERE db.ItemKeyId <> '9000' AND DocType.DocumentType = 0 AND DocType.CashierFlow <> 0 AND items.InformativeTax = 0 AND (DATE(db.CloseDate) >= DATE({_initialDate.ParamHolder}) AND  DATE(db.CloseDate ) <= DATE({_finalDate.ParamHolder}){terminalFilter})",
                DataTableName = "TotalPerMonthReport"
            };

            return query;
        }

        /// <summary>
        /// Generated once in the constructor from TotalSalesPerMonthData's attributes.
        /// </summary>
        public override ObservableCollection<Column> Columns => _columns;

        /// <summary>
        /// Maps each row by column index, leaving a field at its default when its cell is null. The
        /// same objects go into a freshly created single chart series that replaces _series.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<TotalSalesPerMonthData> data = new List<TotalSalesPerMonthData>(dataTable.Rows.Count);
            _series = new List<ChartSeries>();
            var chart = new ChartSeries(this);

            decimal PurchaseAmount = 0;

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow r = dataTable.Rows[i];
                TotalSalesPerMonthData media = new TotalSalesPerMonthData();

                if (!r.IsNull(0))
                {
                    media.Year = Convert.ToInt32(r[0]);
                }
                if (!r.IsNull(1))
                {
                    media.Month = Convert.ToInt32(r[1]);
                }
                if (!r.IsNull(2))
                {
                    media.Qnt = Convert.ToDecimal(r[2]);
                }
                if (!r.IsNull(3))
                {
                    media.TotalDiscounts = Convert.ToDecimal(r[3]);
                }
                if (!r.IsNull(4))
                {
                    media.TotalCredit = Convert.ToDecimal(r[4]);

                }
                if (!r.IsNull(5))
                {
                    media.TotalDebit = Convert.ToDecimal(r[5]);
                }
                if (!r.IsNull(6))
                {
                    media.Total = Convert.ToDecimal(r[6]);
                }
                if (!r.IsNull(7))
                {
                    media.Cost = Convert.ToDecimal(r[7]);
                }
                if (!r.IsNull(8))
                {
                    media.CurrencyId = Convert.ToInt32(r[8]);
                }
                if (!r.IsNull(9))
                {
                    media.Terminal = Convert.ToInt32(r[9]);
                }
                if (!r.IsNull(10))
                {
                    // Column 10 is TotalWithoutTaxes, so Profit is always measured before tax,
                    // even when Total includes tax.
                    PurchaseAmount = Convert.ToDecimal(r[10]);
                }

                // Calculated fields
                media.Profit = PurchaseAmount - media.Cost;

                // Each margin is computed only when its divisor is non-zero, otherwise it stays 0.
                // For example, PurchaseAmount 150 and Cost 100 give Profit 50 and CostMargin 50.
                // With Total 200, SalesMargin is 25.
                if (media.Cost != 0)
                    media.CostMargin = media.Profit / media.Cost * 100;
                if (media.Total != 0)
                    media.SalesMargin = media.Profit / media.Total * 100;

                // The same instance goes to both the chart and the returned list, so later edits
                // to a row show in both.
                chart.Values.Add(media);

                data.Add(media);
            }

            _series.Add(chart);

            return data;
        }

        /// <summary>
        /// The cast requires a List&lt;TotalSalesPerMonthData&gt;. The first series is refilled
        /// only if GetValuesFromDataTable has already created it.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalSalesPerMonthData>)values;
            if (_series != null && _series.Count > 0)
            {
                ChartSeries chart = _series[0];
                chart.Values.Clear();
                foreach (TotalSalesPerMonthData data in _values)
                {
                    chart.Values.Add(data);
                }
            }
        }
        #endregion

        public override string ReportGuid => "FB82F94D-A400-4EC9-B51E-CDC25AD396F0";

        public override string ChartName => Name;
        public override string Description => Language.Translate(40522);

        public override DiagramType DiagramType => DiagramType.Bar;

        public override SeriesType SeriesType => SeriesType.Bar;

        /// <summary>
        /// The chart takes its bar argument from DateHolder and its bar height from Total.
        /// </summary>
        public override string ArgumentDataMember => "DateHolder";

        public override string ValueDataMember => "Total";
        public override string DisplayName => Language.Translate(40522);
        public override List<ChartSeries> Series => _series;
        public override MyNumericFormat MyNumericFormat => MyNumericFormat.Percent;
        public override bool ShowSeriesLabel => true;

        public override MyPointView MyPointView => MyPointView.Bar;
        #region Constructor
        /// <summary>
        /// SetupParams runs first so the parameters and their handlers exist before columns are
        /// generated.
        /// </summary>
        public TotalSalesPerMonthReport()
        {
            SetupParams();
            _columns = Extensions.GetColumns(typeof(TotalSalesPerMonthData));
        }
        #endregion
    }
}
