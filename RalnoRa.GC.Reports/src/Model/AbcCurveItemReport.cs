/*
 * Builds an ABC ranking of items for a period. The user's parameters become a grouped SQL query
 * over document lines, and each returned row becomes an item with quantity, sales, cost, profit
 * and margins. Items arrive sorted descending on the chosen field. Each gets its share of the
 * absolute total and a running accumulated share, and is placed in class A, B or C by its position
 * in the list against the first two percentage limits. The same pass appends chart points to the
 * summary, which AjustSummaryGraphSeries then links into one curve with per-class value intervals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// Ranks items by sales or profit and splits them into A, B and C classes by the share of
    /// items, not by the share of value, producing the rows plus the curve series for the chart.
    /// </summary>
    [ReportDataType(typeof(AbcCurveItemData))]
    [ClassTranslation(38898)]
    public class AbcCurveItemReport : ReportBase
    {
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

        /// <summary>
        /// Derived once from the AbcCurveItemData type in the constructor and returned unchanged by
        /// Columns.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Rows of the last read. Refresh replaces them when the query returns a table, and
        /// SetValues replaces them directly; Values exposes this same list.
        /// </summary>
        private List<AbcCurveItemData> _values = new List<AbcCurveItemData>();
        /// <summary>
        /// Holds the three chart series and the class intervals. GetValuesFromDataTable only
        /// appends to it, so Refresh swaps in a new instance before each read to keep points from
        /// piling up across runs.
        /// </summary>
        private AbcCurveItemSummary _summary = new AbcCurveItemSummary();
        /// <summary>
        /// Value 1 turns _withTaxes on and any other value turns it off. It starts at 0, which
        /// matches the false default of _withTaxes, because the handler runs only when the
        /// selection changes.
        /// </summary>
        private ReportParameterList<int> _taxes;
        /// <summary>
        /// Period type read by datesTypeSelectionChanged and datesValuesSelectionChanged. Values 1
        /// and 2 derive the dates from the year and month lists; any other value shows the free
        /// date pair.
        /// </summary>
        private ReportParameterList<int> _totals;
        /// <summary>
        /// Its value must be exactly "TotalSales" or "ProfitValue". GetQuery uses the same strings
        /// to pick the ORDER BY column, and GetValuesFromDataTable uses them to pick the field it
        /// sums and shares out.
        /// </summary>
        private ReportParameterList<string> _abcField;
        private ReportParameterList<int> _anualTotals;
        private ReportParameterList<int> _monthlyTotals;
        /// <summary>
        /// The date pair is what the query filters on. In period types 1 and 2
        /// datesValuesSelectionChanged writes it, not the user.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// The first two percentages are the class limits on the share of items. The third only
        /// takes part in keeping the three summing to 100 through the change handlers.
        /// </summary>
        private ReportParameter<int> _percentage1;
        private ReportParameter<int> _percentage2;
        private ReportParameter<int> _percentage3;
        /// <summary>
        /// GetQuery reads this to choose amount and cost columns with or without taxes; only
        /// taxesTypeSelectionChanged writes it.
        /// </summary>
        private bool _withTaxes;

        public AbcCurveItemReport()
        {
            this._columns = Utils.Extensions.GetColumns(typeof(AbcCurveItemData));

            this.SetupParams();
        }

        /// <summary>
        /// Builds the month list keyed 1 to 12 in the current UI culture. The loop reads indexes 0
        /// to 11 of MonthNames, leaving out the empty thirteenth entry that DateTimeFormatInfo
        /// provides, and the ?? guard turns a null name into an empty caption.
        /// </summary>
        public List<KeyValuePair<int, string>> populateMonthNames()
        {
            List<KeyValuePair<int, string>> monthlyTotals = new List<KeyValuePair<int, string>>();
            for (int i = 0; i <= 11; i++)
            {
                monthlyTotals.Add(new KeyValuePair<int, string>(i + 1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i] ?? ""));
            }
            return monthlyTotals;
        }

        /// <summary>
        /// Returns years + 1 entries because the loop bound is inclusive: with 10 the list runs
        /// from the current year down to ten years earlier, each keyed and captioned by the same
        /// year number. A negative argument gives an empty list.
        /// </summary>
        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            List<KeyValuePair<int, string>> annualTotals = new List<KeyValuePair<int, string>>();

            for (int i = 0; i <= years; i++)
            {
                annualTotals.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, ((DateTime.Now.Year - i).ToString())));
            }
            return annualTotals;
        }

        private void SetupParams()
        {
            #region Opções Adicionais
            this._taxes = new ReportParameterList<int>()
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32986)),
                    new KeyValuePair<int, string>(0, Language.Translate(32987))
                }
            };
            // Only this handler updates _withTaxes. A query built before the user touches the tax
            // option therefore uses the amounts without taxes.
            this._taxes.SelectionChanged += this.taxesTypeSelectionChanged;

            this._totals = new ReportParameterList<int>()
            {
                Name = "Totais",
                Description = "",
                Caption = Language.Translate(32979),
                ParamHolder = "@totals",
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32980)),
                    new KeyValuePair<int, string>(2, Language.Translate(32981)),
                    new KeyValuePair<int, string>(3, Language.Translate(32982))
                }
            };
            // A change of period type updates which date controls are visible and then recomputes
            // the date pair.
            this._totals.SelectionChanged += this.datesTypeSelectionChanged;

            this._abcField = new ReportParameterList<string>()
            {
                Name = "abcField",
                Description = "",
                Caption = Language.Translate(38892),
                ParamHolder = "@abcField",
                Value = "TotalSales",
                Dynamic = false,
                ValueList = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("TotalSales", Language.Translate(35299)),
                    new KeyValuePair<string, string>("ProfitValue", Language.Translate(35301))
                }
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>()
                {
                    this._taxes,
                    this._totals,
                    this._abcField
                }
            });
            #endregion

            #region Outras Datas
            // Defaults to the current month, so together with the current-year default the first
            // run covers the current month.
            this._monthlyTotals = new ReportParameterList<int>()
            {
                Name = "Month",
                Description = Language.Translate(32983),
                Caption = Language.Translate(32984),
                ParamHolder = "@month",
                ValueList = populateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false
            };
            // Any change of month or year recomputes the date pair for the active period type.
            this._monthlyTotals.SelectionChanged += this.datesValuesSelectionChanged;

            this._anualTotals = new ReportParameterList<int>()
            {
                Name = "AnualTotals",
                Description = "",
                Caption = Language.Translate(32985),
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = populateLastXYears(10)
            };
            this._anualTotals.SelectionChanged += this.datesValuesSelectionChanged;

            // The January 1 to December 31 defaults last only until the constructor's final call
            // to datesTypeSelectionChanged. With the default period type 1, that call replaces
            // them with the first and last day of the current month.
            this._initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };

            this._finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>()
                {
                    this._initialDate,
                    this._finalDate,
                    this._anualTotals,
                    this._monthlyTotals
                }
            });
            #endregion

            #region Percentagens
            // The defaults 30, 40 and 30 sum to 100. The handlers below keep that sum by rewriting
            // a neighbour whenever one value changes.
            this._percentage1 = new ReportParameter<int>()
            {
                Name = "Percentage1",
                Description = Language.Translate(32991),
                Caption = Language.Translate(32991),
                ParamHolder = "@percentage1",
                Value = 30,
                Dynamic = false
            };
            this._percentage1.PropertyChanged += this.percentage1PropertyChanged;

            this._percentage2 = new ReportParameter<int>()
            {
                Name = "Percentage2",
                Description = Language.Translate(32992),
                Caption = Language.Translate(32992),
                ParamHolder = "@percentage2",
                Value = 40,
                Dynamic = false
            };
            this._percentage2.PropertyChanged += this.percentage2PropertyChanged;

            this._percentage3 = new ReportParameter<int>()
            {
                Name = "Percentage3",
                Description = Language.Translate(32993),
                Caption = Language.Translate(32993),
                ParamHolder = "@percentage3",
                Value = 30,
                Dynamic = false
            };
            this._percentage3.PropertyChanged += this.percentage3PropertyChanged;

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32999))
            {
                Orientation = ReportParameterGroup.ItemOrientation.Vertical,
                Parameters = new List<ReportParameter>()
                {
                    this._percentage1,
                    this._percentage2,
                    this._percentage3
                }
            });
            #endregion

            // Run once at construction so visibility and the dates match the default period type
            // before the user touches anything.
            this.datesTypeSelectionChanged(null, null);
        }


        /// <summary>
        /// The second's handler is detached while it is assigned. Otherwise the assignment would
        /// run percentage2PropertyChanged, which rewrites the third, whose handler rewrites the
        /// second again, and so on in a chain.
        /// </summary>
        private void percentage1PropertyChanged(object sender, EventArgs e)
        {
            this._percentage2.PropertyChanged -= this.percentage2PropertyChanged;
            // With defaults 30 and 30 for the first and third, changing the first to 50 sets the
            // second to 100 - 50 - 30 = 20. Nothing clamps the result, so it can go negative.
            this._percentage2.Value = 100 -
                                      this._percentage1.Value -
                                      this._percentage3.Value;
            this._percentage2.PropertyChanged += this.percentage2PropertyChanged;
        }

        /// <summary>
        /// Changing the second rewrites the third as the remainder, so 30 and 50 leave 20. The
        /// third's handler is detached meanwhile so that it does not turn around and rewrite the
        /// second.
        /// </summary>
        private void percentage2PropertyChanged(object sender, EventArgs e)
        {
            this._percentage3.PropertyChanged -= this.percentage3PropertyChanged;
            this._percentage3.Value = 100 -
                                      this._percentage1.Value -
                                      this._percentage2.Value;
            this._percentage3.PropertyChanged += this.percentage3PropertyChanged;
        }

        /// <summary>
        /// Changing the third rewrites the second, just as changing the first does, so no handler
        /// ever writes the first value.
        /// </summary>
        private void percentage3PropertyChanged(object sender, EventArgs e)
        {
            this._percentage2.PropertyChanged -= this.percentage2PropertyChanged;
            this._percentage2.Value = 100 -
                                      this._percentage1.Value -
                                      this._percentage3.Value;
            this._percentage2.PropertyChanged += this.percentage2PropertyChanged;
        }

        /// <summary>
        /// Any value other than 1, including an unset one, counts as without taxes.
        /// </summary>
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            this._withTaxes = this._taxes.Value == 1;
        }

        /// <summary>
        /// Visibility by period type: 1 shows year and month, 2 shows only the year, and any other
        /// value shows only the free date pair.
        /// </summary>
        private void datesTypeSelectionChanged(object sender, EventArgs e)
        {
            switch (this._totals.Value)
            {
                case 1: // Anuais
                    this._anualTotals.IsVisible = true;
                    this._monthlyTotals.IsVisible = true;
                    this._initialDate.IsVisible = false;
                    this._finalDate.IsVisible = false;
                    break;
                case 2: // Mensais
                    this._anualTotals.IsVisible = true;
                    this._monthlyTotals.IsVisible = false;
                    this._initialDate.IsVisible = false;
                    this._finalDate.IsVisible = false;
                    break;
                default: // Outras Datas
                    this._anualTotals.IsVisible = false;
                    this._monthlyTotals.IsVisible = false;
                    this._initialDate.IsVisible = true;
                    this._finalDate.IsVisible = true;
                    break;
            }
            // Recomputes the dates right away so the hidden date parameters match the newly chosen
            // period before the next refresh.
            this.datesValuesSelectionChanged(null, null);
        }

        /// <summary>
        /// Value 2 spans the whole selected year. Every other value, including the free range type,
        /// takes the month branch: it sets the pair to day 1 and, through Date.DaysInMonth, to the
        /// last day of the selected month in the selected year. Switching to the free range type
        /// therefore starts both pickers on that month.
        /// </summary>
        private void datesValuesSelectionChanged(object sender, EventArgs e)
        {
            if (_totals.Value == 2)
            {
                _initialDate.Value = new Date(_anualTotals.Value, 1, 1);
                _finalDate.Value = new Date(_anualTotals.Value, 12, 31);
            }
            else
            {
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
        }

        #region Properties
        public override string Name
        {
            get { return Language.Translate(38898); }
        }

        public override IList Values
        {
            get { return this._values; }
        }

        public override Type ValuesType
        {
            get { return typeof(AbcCurveItemData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return this._columns; }
        }
        #endregion

        /// <summary>
        /// The steps run in order: reset the summary, write the dates as text, run the query with
        /// every parameter group, convert the rows (which refills the new summary), then raise
        /// ReportRefreshed.
        /// </summary>
        public override void Refresh()
        {
            this._summary = new AbcCurveItemSummary();

            // The date parameters are sent as text in yyyy-MM-dd form, which the query wraps in
            // DATE().
            this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");

            DataTable table = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

            // When the provider returns null, _values keeps the previous rows while the summary
            // stays the new empty one. The event is still raised.
            if (table != null)
                this._values = (List<AbcCurveItemData>)this.GetValuesFromDataTable(table);

            if (this.ReportRefreshed != null)
                this.ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            // Used inside the round calls, so the discount share carries the same precision as the
            // currency.
            int decimals = GlobalVars.GlobalCurrency.DecimalPlaces;
            // Sales add back the payment division discount, rounded to the currency's decimal
            // places, and convert with CurrencyRate.
            string decimalsSql = this._withTaxes
                                     ? $" (CurrencyRate * (TotalAmount + round(Total * PaymentDivisionDiscount / 100, {decimals}))) "
                                     : $" (CurrencyRate * (TotalNetAmount + round(TotalIncome * PaymentDivisionDiscount / 100, {decimals}))) ";

            // With taxes, the last cost is scaled by its tax rate, so a cost of 10 with TaxValue
            // 23 becomes 10 * 1.23 = 12.3. The query then multiplies this unit cost by Quantity.
            string costColumn = this._withTaxes
                                    ? " LastCostPrice * (1 + TaxValue / 100) "
                                    : " LastCostPrice ";

            // Reverses the payment division discount: with a 10 percent discount a net of 90 gives
            // 90 / (1 - 0.10) = 100. A discount of 100 divides by zero.
            string originalAmountColumn = this._withTaxes
                ? $" Round(TotalAmount / (1 - (PaymentDivisionDiscount / 100)), {decimals}) "
                : $" Round(TotalNetAmount / (1 - (PaymentDivisionDiscount / 100)), {decimals}) ";

            // Only the two known names reach the ORDER BY, so the row order always matches one of
            // the two ranking fields.
            string orderField = this._abcField.Value == "ProfitValue" ? "ProfitValue" : "TotalSales";

            // The query returns one row per ItemKeyId, and that row count is the item count the
            // class split later divides by.
            ReportQuery query = new ReportQuery();

            // CashierFlow 1 adds and 2 subtracts, so returns reduce quantity, sales, cost and
            // profit of the item; rows are sorted descending on the ranking field, which the class
            // split relies on.
            query.Sql = $@"select 
                           	ItemKeyId,
                           	ItemDescription,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then Quantity
                                    when xconfigdocumentstypes.CashierFlow = 2 then -1 * Quantity
                                    else 0.000
                                end) as ItemQuantity,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then {decimalsSql}
                                    when xconfigdocumentstypes.CashierFlow = 2 then -1 * {decimalsSql}
                                    else 0.000
                                end) as TotalSales,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then {costColumn} * Quantity
                                    when xconfigdocumentstypes.CashierFlow = 2 then {costColumn} * -Quantity
                                    else 0.000
                                end) as TotalCost,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then {originalAmountColumn}-({costColumn} * Quantity)
                                    when xconfigdocumentstypes.CashierFlow = 2 then -1 * ({originalAmountColumn}-({costColumn} * Quantity))
                                    else 0.000
                                end) as ProfitValue
                    	from documentsbodys
                    	   	left join 
                           	    xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId{ReportQuery.WHERE_CLAUSE}
                        group by documentsbodys.itemkeyid
                        order by {orderField} Desc";

            // Only documents of type 0 with a cash flow, inside the date range and excluding item
            // 9000 and item type 12, are counted.
            query.WhereClause = $@"WHERE xconfigdocumentstypes.DocumentType = 0 
                                AND documentsbodys.ItemKeyId <> '9000' 
                                AND xconfigdocumentstypes.CashierFlow <> 0
                                AND DATE(documentsbodys.CloseDate) >= DATE({this._initialDate.ParamHolder}) 
                                AND ItemType <> 12
                                AND DATE(documentsbodys.CloseDate) <= DATE({this._finalDate.ParamHolder})";

            query.DataTableName = "AbcCurveItemData";

            return query;
        }

        /// <summary>
        /// Reads cells by position, so the SELECT order (ItemKeyId, ItemDescription, ItemQuantity,
        /// TotalSales, TotalCost, ProfitValue) must stay as it is. A null cell leaves its property
        /// at the default. A first pass builds the rows and sums the ranking field; a second pass
        /// assigns shares, classes and chart points.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<AbcCurveItemData> valuesToReturn = new List<AbcCurveItemData>(dataTable.Rows.Count);

            try
            {
                decimal globalFieldTotal = 0m;

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    AbcCurveItemData element = new AbcCurveItemData();

                    if (!row.IsNull(0)) element.ItemKeyId = (string)row[0];
                    if (!row.IsNull(1)) element.ItemDescription = (string)row[1];
                    if (!row.IsNull(2)) element.ItemQuantity = Convert.ToDecimal(row[2]);
                    if (!row.IsNull(3)) element.TotalSales = Convert.ToDecimal(row[3]);
                    if (!row.IsNull(4)) element.TotalCost = Convert.ToDecimal(row[4]);
                    if (!row.IsNull(5)) element.TotalProfit = Convert.ToDecimal(row[5]);
                    // Profit 20 on cost 80 and sales 100 gives CostMargin 25 and SalesMargin 20. A
                    // zero divisor yields 0 instead of throwing.
                    element.CostMargin = element.TotalCost != 0 ? (element.TotalProfit / element.TotalCost) * 100 : 0;
                    element.SalesMargin = element.TotalSales != 0 ? (element.TotalProfit / element.TotalSales) * 100 : 0;

                    // Absolute values are summed, so an item that nets -50 after returns adds 50.
                    // Shares stay positive and the accumulated share ends at 100.
                    if (this._abcField.Value == "TotalSales")
                    {
                        globalFieldTotal += Math.Abs(element.TotalSales);
                    }
                    else if (this._abcField.Value == "ProfitValue")
                    {
                        globalFieldTotal += Math.Abs(element.TotalProfit);
                    }

                    valuesToReturn.Add(element);
                }

                decimal accPercentage = 0;

                // If every item nets to zero, or the ranking field is neither known name, no row
                // gets a share or class and the summary stays empty.
                if (globalFieldTotal != 0 && valuesToReturn.Count > 0)
                {
                    for (int i = 0; i < valuesToReturn.Count; i++)
                    {
                        if (this._abcField.Value == "TotalSales")
                        {
                            valuesToReturn[i].Percentage = Math.Abs(valuesToReturn[i].TotalSales) / globalFieldTotal * 100;
                        }
                        else if (this._abcField.Value == "ProfitValue")
                        {
                            valuesToReturn[i].Percentage = Math.Abs(valuesToReturn[i].TotalProfit) / globalFieldTotal * 100;
                        }

                        // Running total of the shares: items with 50, 30 and 20 get accumulated
                        // values of 50, 80 and 100.
                        valuesToReturn[i].AccPercentage = accPercentage += valuesToReturn[i].Percentage;

                        // Position share of the item count: the 3rd of 10 items is 30, so with the
                        // default 30 it is still class A; B runs up to the first plus second
                        // limit, C takes the rest.
                        decimal indexPercentage = ((decimal)(i + 1) / valuesToReturn.Count) * 100;

                        // Only the first two limits are tested; C is whatever lies beyond them, so
                        // _percentage3 plays no part here. With three items the first already sits
                        // at 33.33, above a limit of 30, so class A stays empty and B starts the
                        // curve.
                        if (indexPercentage <= _percentage1.Value)
                        {
                            valuesToReturn[i].Group = "A";
                            // Each point is the item share on the x axis and accumulated value
                            // share on the y axis, both rounded to 2 places.
                            _summary.SerieA.Add(new KeyValuePair<decimal, decimal>(Math.Round(indexPercentage, 2), Math.Round(valuesToReturn[i].AccPercentage, 2)));
                        }
                        else if (indexPercentage <= _percentage2.Value + _percentage1.Value)
                        {
                            valuesToReturn[i].Group = "B";
                            _summary.SerieB.Add(new KeyValuePair<decimal, decimal>(Math.Round(indexPercentage, 2), Math.Round(valuesToReturn[i].AccPercentage, 2)));
                        }
                        else
                        {
                            valuesToReturn[i].Group = "C";
                            _summary.SerieC.Add(new KeyValuePair<decimal, decimal>(Math.Round(indexPercentage, 2), Math.Round(valuesToReturn[i].AccPercentage, 2)));
                        }
                    }

                    // Joins the series into one continuous curve and sets the value interval of
                    // each class.
                    this.AjustSummaryGraphSeries();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return valuesToReturn;
        }

        /// <summary>
        /// Inserts the origin at the head of the first non-empty series. It then copies each
        /// series' last point to the start of the next so the plotted segments touch. The y values,
        /// which are accumulated shares, become the bounds passed to SetInterval, with 100 as the
        /// top of the last class. For example, A ending at (30, 75) and B at (70, 95) give A 0 to
        /// 75, B 75 to 95 and C 95 to 100.
        /// </summary>
        private void AjustSummaryGraphSeries()
        {
            if (this._summary.SerieA.Count > 0)
            {
                this._summary.SerieA.Insert(0, new KeyValuePair<decimal, decimal>(0.00M, 0.00M));
                KeyValuePair<decimal, decimal> lastOfA = this._summary.SerieA[this._summary.SerieA.Count - 1];
                if (this._summary.SerieB.Count > 0)
                {
                    this._summary.SerieB.Insert(0, lastOfA);
                    this._summary.SetInterval("A", 0.00M, lastOfA.Value);
                    KeyValuePair<decimal, decimal> lastOfB = this._summary.SerieB[this._summary.SerieB.Count - 1];
                    if (this._summary.SerieC.Count > 0)
                    {
                        this._summary.SerieC.Insert(0, lastOfB);
                        this._summary.SetInterval("B", lastOfA.Value, lastOfB.Value);
                        this._summary.SetInterval("C", lastOfB.Value, 100.00M);
                    }
                    else
                    {

                        this._summary.SetInterval("B", lastOfA.Value, 100.00M);
                    }
                }
                else if (this._summary.SerieC.Count > 0)
                {
                    this._summary.SerieC.Insert(0, lastOfA);
                    this._summary.SetInterval("A", 0.00M, lastOfA.Value);
                    this._summary.SetInterval("C", lastOfA.Value, 100.00M);
                }
                else
                {
                    this._summary.SetInterval("A", 0.00M, 100.00M);
                }
            }
            else if (this._summary.SerieB.Count > 0)
            {
                this._summary.SerieB.Insert(0, new KeyValuePair<decimal, decimal>(0.00M, 0.00M));

                if (this._summary.SerieC.Count > 0)
                {
                    KeyValuePair<decimal, decimal> lastOfB = this._summary.SerieB[this._summary.SerieB.Count - 1];
                    this._summary.SerieC.Insert(0, lastOfB);
                    this._summary.SetInterval("B", 0.00M, lastOfB.Value);
                    this._summary.SetInterval("C", lastOfB.Value, 100.00M);
                }
                else
                {
                    this._summary.SetInterval("B", 0.00M, 100.00M);
                }
            }

            else if (this._summary.SerieC.Count > 0)
            {
                this._summary.SerieC.Insert(0, new KeyValuePair<decimal, decimal>(0.00M, 0.00M));

                this._summary.SetInterval("C", 0.00M, 100.00M);
            }
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        /// <summary>
        /// Only a List&lt;AbcCurveItemData&gt; passes the cast; anything else throws
        /// InvalidCastException. The summary is not rebuilt and still reflects the last read.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<AbcCurveItemData>)values;
        }

        /// <summary>
        /// The summary from the latest read. It stays empty until GetValuesFromDataTable has run
        /// with a nonzero total.
        /// </summary>
        public override object ReportSummaryData
        {
            get { return this._summary; }
        }

        public override string ReportGuid
        {
            get { return "92C43527-D2AA-4E35-9A1F-4DBD2ACDBFE1"; }
        }
    }
}
