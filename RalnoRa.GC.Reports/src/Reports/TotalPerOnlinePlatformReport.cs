/*
 * Builds a bar-chart report that adds up document lines for each close date and online-platform
 * tag, and optionally for each terminal. SetupParams creates the user parameters and wires their
 * selection handlers. The handlers keep the date range in step with the monthly, annual or custom
 * totals choice, and record the tax mode and terminal mode in fields. GetQuery reads those fields,
 * so their handlers must run before a query is built. Refresh turns the dates into parameter
 * values and runs the query. GetValuesFromDataTable maps each row into TotalPerOnlinePlatformData,
 * puts it into one chart series and returns the rows as the report values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(43298)]
    public class TotalPerOnlinePlatformReport : ChartReport
    {
        /// <summary>
        /// Report rows from the last Refresh or SetValues call; each call replaces the whole list.
        /// </summary>
        List<TotalPerOnlinePlatformData> _values = new List<TotalPerOnlinePlatformData>();
        /// <summary>
        /// Rebuilt by GetValuesFromDataTable with exactly one series; SetValues refills that first
        /// series in place.
        /// </summary>
        List<ChartSeries> _series = new List<ChartSeries>();
       
        /// <summary>
        /// Mode codes that serve both as the keys of _terminalFilterType's ValueList and as the
        /// cases that GetQuery and the switch in terminalFilterTypeSelectionChanged test against.
        /// </summary>
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

        /// <summary>
        /// 1 means amounts with taxes and 0 means without; only its handler copies this into
        /// _withTaxes.
        /// </summary>
        private ReportParameterList<int> _taxes;
        /// <summary>
        /// 1 is monthly and 2 is annual; any other value is handled as the custom date range.
        /// </summary>
        private ReportParameterList<int> _totals;
        /// <summary>
        /// Year picker holding the current year and the ten years before it.
        /// </summary>
        private ReportParameterList<int> _anualTotals;
        /// <summary>
        /// Month picker keyed 1 to 12, starting on today's month.
        /// </summary>
        private ReportParameterList<int> _monthlyTotals;
        /// <summary>
        /// The inclusive day range that the WHERE clause filters on; the handlers derive it unless
        /// totals are custom.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// These time parameters are never shown; Refresh fills them from the time of day of the
        /// date values and they reach the query through _extraParams.
        /// </summary>
        private ReportParameter<DateTime> _initialTime;
        private ReportParameter<DateTime> _finalTime;
        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Set only by terminalFilterTypeSelectionChanged, which the setup calls once so the
        /// default mode applies before the user picks an option.
        /// </summary>
        private int terminalFilterSelected;
        /// <summary>
        /// Terminal picker that is shown only in By Terminal mode; its ParamHolder is placed
        /// directly into the WHERE filter.
        /// </summary>
        private ReportParameterList<int> _terminal; 
        private ReportParameterGroup _viewBy;

        /// <summary>
        /// Generated once in the constructor from the properties of TotalPerOnlinePlatformData.
        /// </summary>
        private ObservableCollection<Column> _columns;

        /// <summary>
        /// The parameters that are in no parameter group; they are passed to ExecuteQuery
        /// separately.
        /// </summary>
        private List<ReportParameter> _extraParams;

        /// <summary>
        /// SetupParams runs first so the parameters and their handlers exist before anything reads
        /// them.
        /// </summary>
        public TotalPerOnlinePlatformReport()
        {
            SetupParams();
            _columns = Extensions.GetColumns(typeof(TotalPerOnlinePlatformData));
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        /// <summary>
        /// One entry per terminal in GlobalVars.GlobalListTerminals, keyed by id and labelled "id
        /// [description]", so id 3 with description Bar becomes "3 [Bar]"; it runs once during
        /// setup, so terminals added later do not appear.
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            List<KeyValuePair<int, string>> listTerminals = new List<KeyValuePair<int, string>>();

            foreach (TerminalIdentification terminalData in GlobalVars.GlobalListTerminals)
            {
                listTerminals.Add(new KeyValuePair<int, string>(terminalData.Id, terminalData.Id + " [" + terminalData.Description + "]"));
            }

            return listTerminals;
        }

        /// <summary>
        /// DateTimeFormatInfo.MonthNames has 13 entries, so the loop stops at index 11 and maps
        /// indexes 0 to 11 to keys 1 to 12 in the current UI culture.
        /// </summary>
        public List<KeyValuePair<int, string>> populateMonthNames()
        {
            List<KeyValuePair<int, string>> monthNames = new List<KeyValuePair<int, string>>();

            for (int i = 0; i <= 11; i++)
            {
                monthNames.Add(new KeyValuePair<int, string>(i + 1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i] ?? ""));
            }

            return monthNames;
        }

        /// <summary>
        /// The loop bound is inclusive, so it returns years + 1 entries; with 10 it lists the
        /// current year Y down to Y-10, which is 11 entries.
        /// </summary>
        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            List<KeyValuePair<int, string>> lastXYears = new List<KeyValuePair<int, string>>();

            for (int i = 0; i <= years; i++)
            {
                lastXYears.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }

            return lastXYears;
        }

        /// <summary>
        /// Builds three groups in display order (totals, dates, view by) and then calls two
        /// handlers directly so that the defaults take effect without any user action.
        /// </summary>
        private void SetupParams()
        {
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978),// Com ou sem impostos
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>(new[] { new KeyValuePair<int, string>(1, Language.Translate(32986) /*Com Impostos*/ ), new KeyValuePair<int, string>(0, Language.Translate(32987) /*Sem Impostos*/) })
            };
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // Defaults to monthly, which is why the setup's final handler call derives a month
            // range.
            _totals = new ReportParameterList<int>
            {
                Name = "Totais",
                Description = "",
                Caption = Language.Translate(32979), // Totais:
                ParamHolder = "@totals",
                Value = 1, // Mensais
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>(new[] { new KeyValuePair<int, string>(1, Language.Translate(32980)) /*Mensais*/,
                                                                        new KeyValuePair<int, string>(2, Language.Translate(32981)), /*Anuais*/
                                                                        new KeyValuePair<int, string>(3, Language.Translate(32982)) /*Personalizados cientes*/})
            };
            _totals.SelectionChanged += totalsTypeSelectionChanged;

            _monthlyTotals = new ReportParameterList<int>
            {
                Name = "Month",
                Description = Language.Translate(32983), //Escolher o mês a que os totais se referem: Mensal.
                Caption = Language.Translate(32984), // Mês
                ParamHolder = "@month",
                ValueList = populateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false
            };
            _monthlyTotals.SelectionChanged += monthlyTotalsTypeSelectionChanged;

            // ParamHolder is "@monthlytotals" even though this picker holds the year.
            _anualTotals = new ReportParameterList<int>
            {
                Name = "AnualTotals",
                Description = "",
                Caption = Language.Translate(32985),// Ano
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = populateLastXYears(10)
            };
            _anualTotals.SelectionChanged += anualTotalsTypeSelectionChanged;

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988)) //Totais
            {
                Parameters = new List<ReportParameter>(2) { _taxes, _totals }
            });

            // The Jan 1 to Dec 31 defaults here are replaced right away by the month range that
            // anualTotalsTypeSelectionChanged sets at the end of setup.
            _initialDate = new ReportParameter<Date> { Name = "InitialDate", Description = Language.Translate(32989),//Data Inicio
                Caption = Language.Translate(32970), Value = (Date)new DateTime(DateTime.Now.Year, 1, 1), ParamHolder = "@initialDate", IsVisible = false,
                Dynamic = false, ShowOnWidget = true, IsVisibleOnWidget = true};

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),//Data Fim
                Caption = Language.Translate(32971),
                Value = (Date)new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false,
                ShowOnWidget = true,
                IsVisibleOnWidget = true
            };

            // This value is computed from the initial date at construction; Refresh computes it
            // again before every query.
            _initialTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@initialTime",
                ParamValue = _initialDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            _finalTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@finalTime",
                ParamValue = _finalDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            // A list box with General selected first; its handler also controls whether _terminal
            // is visible.
            _terminalFilterType = new ReportParameterList<int> 
            { 
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(32994),//Tipos de Filtro
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int,string>>(new[] 
                {
                new KeyValuePair<int,string>(terminalFilterType_General, Language.Translate(32995)), //Geral
                new KeyValuePair<int,string>(terminalFilterType_ByTerminal, Language.Translate(32996)), //Por Terminal
                new KeyValuePair<int,string>(terminalFilterType_AllTerminals, Language.Translate(32997)), //Todos os terminais
                }),
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            _terminalFilterType.SelectionChanged += terminalFilterTypeSelectionChanged;

            // Its initial Value reuses the General code, 1, as a terminal id.
            _terminal = new ReportParameterList<int>
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate(32998), //Terminal
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = populateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            _extraParams = new List<ReportParameter>(2) { _initialTime, _finalTime };

            // The date pickers and the year and month pickers share one group; the totals handlers
            // switch which of them are visible.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate, _anualTotals, _monthlyTotals }
            });

            // Laid out horizontally so the filter mode and the terminal list appear side by side.
            _viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(2),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);
            this.ParameterGroups.Add(_viewBy);

            // The handlers do not read sender or e, so passing null is enough. In the default
            // monthly mode this sets the range to today's month; for month 2 of a leap year that
            // is Feb 1 to Feb 29.
            anualTotalsTypeSelectionChanged(null, null);
            // Sets terminalFilterSelected to General and hides _terminal; without this call the
            // field would stay 0 and match none of the modes in GetQuery.
            terminalFilterTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// Only General, By Terminal and All Terminals change anything; any other value returns and
        /// leaves the previous mode and visibility as they were.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            int filterType = _terminalFilterType.Value;

            switch (filterType)
            {
                case terminalFilterType_General:
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_General;
                    break;
                case terminalFilterType_ByTerminal:
                    _terminal.IsVisible = true;
                    terminalFilterSelected = terminalFilterType_ByTerminal;
                    break;
                case terminalFilterType_AllTerminals:
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_AllTerminals;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Starts false, which matches the _taxes default of 0, because setup never calls the taxes
        /// handler.
        /// </summary>
        private bool _withTaxes;
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            _withTaxes = _taxes.Value == 1;
        }

        /// <summary>
        /// Sets which date controls are visible and resets the range. Monthly gives first to last
        /// day of the chosen month, annual gives the chosen year, and custom resets to the current
        /// calendar year, which drops any earlier choice.
        /// </summary>
        private void totalsTypeSelectionChanged(object sender, EventArgs e)
        {
            //Mensais
            if (_totals.Value == 1)
            {
                _monthlyTotals.IsVisible = true;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                // Date.DaysInMonth supplies the last day, so February of a leap year gives 29 and
                // of other years 28.
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else
                //Anuais
                if (_totals.Value == 2)
                {
                    _monthlyTotals.IsVisible = false;
                    _anualTotals.IsVisible = true;
                    _initialDate.IsVisible = false;
                    _finalDate.IsVisible = false;
                    _initialDate.Value = (Date)new DateTime(_anualTotals.Value, 1, 1);
                    _finalDate.Value = (Date)new DateTime(_anualTotals.Value, 12, 31);
                }
                else
                    //Personalizados
                    {
                        _monthlyTotals.IsVisible = false;
                        _anualTotals.IsVisible = false;
                        _initialDate.IsVisible = true;
                        _finalDate.IsVisible = true;
                        // In custom mode the year and month pickers are ignored and the user edits
                        // both dates directly.
                        _initialDate.Value = (Date)new DateTime(DateTime.Now.Year, 1, 1);
                        _finalDate.Value = (Date)new DateTime(DateTime.Now.Year, 12, 31);
                    }
        }

        /// <summary>
        /// Builds the range from the selected year and month without checking _totals.
        /// </summary>
        private void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
            _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
        }

        /// <summary>
        /// Picking a year gives that month in the year when totals are monthly, and the whole year
        /// for any other totals value.
        /// </summary>
        private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            //Mensais
            if (_totals.Value == 1)
            {
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else
            {
                _initialDate.Value = (Date)new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = (Date)new DateTime(_anualTotals.Value, 12, 31);
            }
        }

        public override string Name
        {
            get { return Language.Translate(31226); }
        }

        public override IList Values { get { return _values; } }

        /// <summary>
        /// The dates are sent as yyyy-MM-dd and the times as HH:mm:ss, both taken from the same
        /// date values. If the query returns null, _values keeps the previous rows, and
        /// ReportRefreshed is raised in either case.
        /// </summary>
        public override void Refresh()
        {
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialTime.ParamValue = _initialDate.Value.ToString("HH:mm:ss");
            _finalTime.ParamValue = _finalDate.Value.ToString("HH:mm:ss");

            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);
            if (dataTable != null)
            {
                // GetValuesFromDataTable returns a List<TotalPerOnlinePlatformData>, so this cast
                // holds; the call also rebuilds _series.
                _values = (List<TotalPerOnlinePlatformData>)GetValuesFromDataTable(dataTable);
            }
            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get { return typeof(TotalPerOnlinePlatformData); }
        }

        /// <summary>
        /// Puts the SQL together from fragments chosen by _withTaxes, the cost-price flag and
        /// terminalFilterSelected. Every ROUND uses the global currency's decimal places, and every
        /// amount is multiplied by the line's CurrencyRate.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            int decPlaces = GlobalVars.GlobalCurrency.DecimalPlaces;

            // The line amount is CurrencyRate × (amount + rounded base × PaymentDivisionDiscount /
            // 100). For example, TotalAmount 100, Total 50, discount 10 and rate 1 give 100 + 5 =
            // 105. Without taxes, TotalNetAmount and TotalIncome take their places.
            string taxeWith = _withTaxes ? string.Format(" (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {0}))) ", decPlaces) : string.Format(" (db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, {0}))) ", decPlaces);
            // The cost column uses the average cost price when the company flag is set and the
            // last cost price otherwise.
            string costPrice = FlagSettingsManager.HasFlag(AdvancedFlags.CompanyUsesAverageCostPrice) ? "db.AverageCostPrice" : "db.LastCostPrice";
            // With taxes, cost is grossed up by TaxValue percent and rounded; cost 10 with
            // TaxValue 23 and rate 1 gives 12.3.
            string costWithTax = _withTaxes ? string.Format(" round(db.CurrencyRate * {0} * (1 + db.TaxValue / 100),{1}) ", costPrice, decPlaces) : " db.CurrencyRate * " + costPrice + " ";
            // The {0} placeholder is filled with decPlaces further down.
            string totalRounding = _withTaxes ? " Round(db.CurrencyRate * db.TotalAmount, {0}) " : " Round(db.CurrencyRate * db.TotalNetAmount, {0}) ";
            string totalDiscounts = string.Empty;
            // The discount is list value minus charged total, with the formula picked by whether
            // the header prices include tax. With taxes and tax-included prices, RetailPrice 12,
            // quantity 2, TotalAmount 20 and rate 1 give 24 − 20 = 4.
            if (_withTaxes)
            {
                totalDiscounts = @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), {0})
                                      END";
            }
            else
            {
                totalDiscounts = @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                      END";
            }
            // Without taxes, the payment-division discount is divided by (1 + TaxValue/100) to
            // take the tax out; Total 123, discount 10 and TaxValue 23 give 12.3 / 1.23 = 10.
            string totalLocalDiscount = _withTaxes ? "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";

            // Every fragment that is concatenated into the template below also passes through that
            // template's string.Format, so these placeholders are filled now and a fragment must
            // contain no other braces.
            totalRounding = string.Format(totalRounding, decPlaces);
            totalDiscounts = string.Format(totalDiscounts, decPlaces);

            // Only By Terminal adds a terminal condition; it is placed inside the date-range
            // parentheses of the WHERE clause.
            string terminalFilter = terminalFilterSelected == terminalFilterType_ByTerminal ? " AND db.TERMINAL = " + _terminal.ParamHolder : "";
            // All Terminals splits each day and platform into one row per terminal. The other
            // modes give one row per day and platform.
            string groupBy = terminalFilterSelected == terminalFilterType_AllTerminals ? " , db.terminal "  : " ";
            // General outputs a constant 0, so all terminals fall into one row. In By Terminal
            // mode the filter leaves only one terminal, so the ungrouped db.Terminal column has
            // one value per group.
            string terminal = terminalFilterSelected == terminalFilterType_General ? " 0 AS Terminal " : " db.Terminal ";

            ReportQuery sql = new ReportQuery();
            // CashierFlow 1 adds to each sum and 2 subtracts from it. Quantity and cost count only
            // lines that meet the ItemType/ParentGuid condition, and profit also counts
            // TaxOverProfit items. A discount equal to a positive PaymentDivisionDiscount counts
            // as 0. The left joins behave like inner joins because the WHERE clause tests DocType,
            // items and docRef.Tag.
            sql.Sql = string.Format(@"Select 
                            Date(db.CloseDate) as CloseDate,
                            docRef.Tag AS Platform,
                            sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * db.Quantity
                                    else 0.000
                                end) as Qnt,
                            sum(case                                
                                    when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then round(" + totalDiscounts + " - round(" + totalLocalDiscount + @", {0}), {0})
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then " + totalDiscounts + @"
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -round(" + totalDiscounts + " - round(" + totalLocalDiscount + @", {0}), {0})
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -" + totalDiscounts + @"
                                else 0
                            end) as TotalDiscounts,
                                sum(case
                                    when DocType.CashierFlow = 1 then " + taxeWith + @"
                                    else 0.000
                                end) AS TotalCredit,
                                sum(case
                                    when DocType.CashierFlow = 2 then " + taxeWith + @"
                                    else 0.000
                                end) AS TotalDebit,
                            sum(case
                                    when DocType.CashierFlow = 1 then " + taxeWith + @"
                                    when DocType.CashierFlow = 2 then -1 * " + taxeWith + @"
                                    else 0.000
                                end) AS Total,
                            sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + costWithTax + @" * db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + costWithTax + @" * -db.Quantity
                                    else 0.000
                                end) as Cost,
                            sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000' || items.TaxOverProfit = 1) then " + totalRounding + "-(" + costWithTax + @" * db.Quantity)
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000' || items.TaxOverProfit = 1) then -1 * (" + totalRounding + "-(" + costWithTax + @" * db.Quantity))
                                    else 0.000
                                end) as Profit,
                            db.CurrencyId," + terminal + @"
                    	FROM DocumentsBodys as db
                                INNER JOIN
                             documentsheaders as dh ON dh.Guid = db.DocumentGuid
                    	        LEFT JOIN 
                             XConfigDocumentsTypes DocType ON DocType.Id = db.DocumentTypeId 
                                LEFT JOIN
                             items on items.KeyId = db.ItemKeyId
                                LEFT JOIN 
                             DocumentsReferences AS docRef ON docRef.DestinationBodyGuid = db.Guid AND docRef.RelationType = 19 -- OnlinePlatform
                        " + ReportQuery.WHERE_CLAUSE + @"
                        GROUP BY DATE(db.CloseDate), docRef.Tag" + groupBy + @"
                        ORDER BY DATE(db.CloseDate)", decPlaces);

            // Keeps lines whose close day falls inside the inclusive range and that have an
            // online-platform tag. It drops item key '9000', document types other than 0,
            // CashierFlow 0 and InformativeTax items.
            sql.WhereClause = "WHERE db.ItemKeyId <> '9000' " +
                              "AND DocType.DocumentType = 0" +
                              " AND DocType.CashierFlow <> 0" +
                              " AND items.InformativeTax = 0" +
                              " AND (DATE(db.CloseDate) >= DATE(" + _initialDate.ParamHolder + ") AND DATE( db.CloseDate ) <= DATE(" + _finalDate.ParamHolder + ")" + terminalFilter + ") " +
                              "AND docRef.Tag IS NOT NULL ";
            sql.DataTableName = "TotalPerOnlinePlatformReport";
            return sql;
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Turns each row into one data object and adds that object both to the returned list and
        /// to a single new chart series. Missing or null columns keep their defaults, such as 0 or
        /// null.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<TotalPerOnlinePlatformData> retCollection = new List<TotalPerOnlinePlatformData>(dataTable.Rows.Count);
            _series = new List<ChartSeries>();
            ChartSeries series = new ChartSeries(this);
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow row = dataTable.Rows[i];
                TotalPerOnlinePlatformData cData = new TotalPerOnlinePlatformData();

                if (!row.IsNullOrNotExists("CloseDate"))
                    cData.Date = Convert.ToDateTime(row["CloseDate"]);

                if (!row.IsNullOrNotExists("Platform"))
                    cData.Plataform = row["Platform"].ToString();

                if (!row.IsNullOrNotExists("Qnt"))
                    cData.Qnt = Convert.ToDecimal(row["Qnt"]);

                if (!row.IsNullOrNotExists("TotalDiscounts"))
                    cData.TotalDiscounts = Convert.ToDecimal(row["TotalDiscounts"]);

                if (!row.IsNullOrNotExists("TotalCredit"))
                    cData.TotalCredit = Convert.ToDecimal(row["TotalCredit"]);

                if (!row.IsNullOrNotExists("TotalDebit"))
                    cData.TotalDebit = Convert.ToDecimal(row["TotalDebit"]);

                if (!row.IsNullOrNotExists("Total"))
                    cData.Total = Convert.ToDecimal(row["Total"]);

                if (!row.IsNullOrNotExists("Cost"))
                    cData.Cost = Convert.ToDecimal(row["Cost"]);

                if (!row.IsNullOrNotExists("Profit"))
                    cData.Profit = Convert.ToDecimal(row["Profit"]);

                // The margins are percentages of profit: profit 25 on cost 100 gives CostMargin
                // 25, and on Total 125 gives SalesMargin 20. A zero divisor leaves the margin at
                // 0.
                if (cData.Cost != 0)
                    cData.CostMargin = cData.Profit / cData.Cost * 100;

                if (cData.Total != 0)
                    cData.SalesMargin = cData.Profit / cData.Total * 100;

                if (!row.IsNullOrNotExists("CurrencyId"))
                    cData.CurrencyId = Convert.ToInt32(row["CurrencyId"]);

                // Holds 0 for every row in General mode, because the query outputs a constant
                // there.
                if (!row.IsNullOrNotExists("Terminal"))
                    cData.Terminal = Convert.ToInt32(row["Terminal"]);

                series.Values.Add(cData);
                retCollection.Add(cData);
            }
            // _series is rebuilt as a one-item list, which SetValues depends on when it reads
            // _series[0].
            _series.Add(series);
            return retCollection;
        }

        /// <summary>
        /// The argument must be a List&lt;TotalPerOnlinePlatformData&gt; or the cast throws. The
        /// existing series is cleared and refilled in place; while _series is empty, only _values
        /// changes.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalPerOnlinePlatformData>)values;

            if (_series != null && _series.Count > 0)
            {
                ChartSeries serie = _series[0];
                serie.Values.Clear();
                foreach (TotalPerOnlinePlatformData value in _values)
                    serie.Values.Add(value);
            }
        }

        public override string ReportGuid => "034AD35E-0487-4AC9-9800-158B1A251E2E";

        public override string ChartName { get { return Name; } }
        public override string Description
        {
            get { return Language.Translate(43295); }
        }
        public override DiagramType DiagramType
        {
            get { return DiagramType.XyDiagram; }
        }
        public override SeriesType SeriesType
        {
            get { return SeriesType.Bar; }
        }
        /// <summary>
        /// The chart's X axis and values are bound by name to the Date and Total properties of the
        /// row type.
        /// </summary>
        public override string ArgumentDataMember
        {
            get { return "Date"; }
        }
        public override string ValueDataMember
        {
            get { return "Total"; }
        }
        public override string DisplayName
        {
            get { return Language.Translate(10336); }
        }
        /// <summary>
        /// Holds at most one series, so rows from different platforms on the same date appear as
        /// bars in one series.
        /// </summary>
        public override List<ChartSeries> Series { get { return _series; } }
        public override MyNumericFormat MyNumericFormat
        {
            get { return MyNumericFormat.Currency; }
        }
        public override bool ShowSeriesLabel
        {
            get { return true; }
        }
        public override MyPointView MyPointView
        {
            get { return MyPointView.DateTimeValue; }
        }

    }
}
