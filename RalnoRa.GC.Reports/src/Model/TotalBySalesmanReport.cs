/*
 * Builds a sales report that totals each user's document lines over a date range, with optional
 * tax inclusion and an optional per-terminal split. The constructor creates the parameter
 * controls, and their selection handlers keep the date range, the _withTaxes flag and
 * terminalFilterSelected in step with what the user picks. Refresh copies the current dates into
 * the string values the data provider binds, runs the SQL that GetQuery builds from that shared
 * state, and turns the returned table into TotalBySalesmanData rows with profit and margins. It
 * then raises ReportRefreshed. GetQuery must run after the handlers, because it reads the flags at
 * call time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// ReportDataType ties this report to TotalBySalesmanData, which is also the row type that
    /// GetValuesFromDataTable builds and ValuesType returns.
    /// </summary>
    [ClassTranslation(31222)]
    [ReportDataType(typeof(TotalBySalesmanData))]
    public class TotalBySalesmanReport : ReportBase
    {
        #region Constants
        /// <summary>
        /// These three values are the keys of _terminalFilterType's list, the cases in its handler
        /// and the values GetQuery compares terminalFilterSelected against, so the three places
        /// must agree.
        /// </summary>
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;
        #endregion

        #region Private Variables
        /// <summary>
        /// It starts as an empty list, so Values is never null before the first Refresh. Refresh
        /// and SetValues replace the whole list rather than adding to it.
        /// </summary>
        private List<TotalBySalesmanData> _values = new List<TotalBySalesmanData>();
        private ReportParameterList<int> _taxes;
        /// <summary>
        /// The selected key picks the period mode (1, 2 or 3) that totalsTypeSelectionChanged and
        /// anualTotalsTypeSelectionChanged branch on.
        /// </summary>
        private ReportParameterList<int> _totals;
        private ReportParameterList<int> _anualTotals;
        private ReportParameterList<int> _monthlyTotals;
        /// <summary>
        /// The two dates hold the active range. Every handler writes both together, and Refresh
        /// formats them into the query's date and time values.
        /// </summary>
        private ReportParameter<Framework.Date> _finalDate;
        private ReportParameter<Framework.Date> _initialDate;
        private ReportParameter<DateTime> _finalTime;
        private ReportParameter<DateTime> _initialTime;
        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// This mirrors _terminalFilterType.Value and only changes in
        /// terminalFilterTypeSelectionChanged.
        /// </summary>
        private int terminalFilterSelected = terminalFilterType_General;
        /// <summary>
        /// Its Value is the terminal id matched against db.TERMINAL, but only in by-terminal mode.
        /// </summary>
        private ReportParameterList<int> _terminal;
        private ReportParameterGroup _viewBy;
        /// <summary>
        /// Built once from TotalBySalesmanData in the constructor and returned by Columns
        /// unchanged.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// These go to ExecuteQuery separately from ParameterGroups, because the time parameters
        /// belong to no visible group.
        /// </summary>
        private List<ReportParameter> _extraParams;
        /// <summary>
        /// Set only by taxesTypeSelectionChanged. The false default matches _taxes starting at 0,
        /// and GetQuery reads it to choose the gross or net SQL expressions.
        /// </summary>
        private bool _withTaxes = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Only builds parameters and columns. No data is loaded until Refresh is called.
        /// </summary>
        public TotalBySalesmanReport()
        {
            SetupParams();
            _columns = Extensions.GetColumns(typeof(TotalBySalesmanData));
        }
        #endregion

        #region Public Overriden Properties
        public override string ColumnGenerator { get { return "columnGeneratorStyleWithWidth"; } }
        /// <summary>
        /// Gives one entry per terminal in GlobalVars.GlobalListTerminals, with id 3 and
        /// description Till shown as "3 [Till]". SetupParams calls it once, so terminals added
        /// later do not appear in the list.
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            var comboOptions = new List<KeyValuePair<int, string>>();
            foreach (var terminal in GlobalVars.GlobalListTerminals)
            {
                comboOptions.Add(new KeyValuePair<int, string>(terminal.Id, terminal.Id.ToString() + " [" + terminal.Description + "]"));
            }
            return comboOptions;
        }

        public List<KeyValuePair<int, string>> populateMonthNames()
        {
            var comboOptions = new List<KeyValuePair<int, string>>();
            // Months are keyed 1 to 12 while MonthNames is zero-based, which explains the ii + 1.
            for (int ii = 0; ii <= 11; ii++)
            {
                // DateTimeFormat.MonthNames has thirteen entries, so the loop stops at index 11
                // and skips the last one. The ?? keeps a null name from reaching the list.
                comboOptions.Add(new KeyValuePair<int, string>(ii + 1, (CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[ii] ?? "")));
            }
            return comboOptions;
        }

        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            var comboOptions = new List<KeyValuePair<int, string>>();
            // The loop is inclusive, so years 10 gives 11 entries, from the current year back ten
            // years.
            for (int ii = 0; ii <= years; ii++)
            {
                // DateTime.Now is read on each pass, so with a current year Y and years 10 the
                // keys run Y, Y-1, down to Y-10.
                comboOptions.Add(new KeyValuePair<int, string>(DateTime.Now.Year - ii, (DateTime.Now.Year - ii).ToString()));
            }
            return comboOptions;
        }

        #endregion


        #region Private Methods
        /// <summary>
        /// Creates all parameters and adds three groups: tax and totals mode, the date controls,
        /// and the view-by group. The date parameters get their final starting range only from the
        /// anualTotalsTypeSelectionChanged call at the end.
        /// </summary>
        private void SetupParams()
        {
            // Key 1 means taxes included and 0 means excluded. The handler turns the selected key
            // into _withTaxes.
            _taxes = new ReportParameterList<int>()
            {
                Name = "TaxIncluded",
                Description = string.Empty,
                Caption = Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                CaptionWidth = 75,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32986)),
                    new KeyValuePair<int, string>(0, Language.Translate(32987))
                }
            };
            _taxes.SelectionChanged += new EventHandler<EventArgs>(taxesTypeSelectionChanged);

            // Value 1 starts the report in monthly mode, which is why the date fields below start
            // hidden and the last step of this method seeds a month range.
            _totals = new ReportParameterList<int>()
            {
                Name = "Totais",
                Description = string.Empty,
                Caption = Language.Translate(32979),
                ParamHolder = "@totals",
                CaptionWidth = 75,
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32980)),
                    new KeyValuePair<int, string>(2, Language.Translate(32981)),
                    new KeyValuePair<int, string>(3, Language.Translate(32982))
                }
            };
            _totals.SelectionChanged += new EventHandler<EventArgs>(totalsTypeSelectionChanged);

            // Keys run 1 to 12 and the default is today's month, so a fresh report covers the
            // current month.
            _monthlyTotals = new ReportParameterList<int>()
            {
                Name = "Month",
                Description = Language.Translate(32983),
                Caption = Language.Translate(32984),
                CaptionWidth = 75,
                ParamHolder = "@month",
                ValueList = populateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false
            };
            _monthlyTotals.SelectionChanged += new EventHandler<EventArgs>(monthlyTotalsTypeSelectionChanged);

            // Defaults to the current year, the first key that populateLastXYears gives.
            _anualTotals = new ReportParameterList<int>()
            {
                Name = "AnualTotals",
                Description = string.Empty,
                Caption = Language.Translate(32985),
                CaptionWidth = 75,
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = populateLastXYears(10)
            };
            _anualTotals.SelectionChanged += new EventHandler<EventArgs>(anualTotalsTypeSelectionChanged);

            // The first group holds the tax choice and the totals mode.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter> 
                {  
                     _taxes,
                    _totals
                }
            });


            // This 1 January value of the current year is replaced at the end of SetupParams by
            // the month range for the default month and year.
            _initialDate = new ReportParameter<Framework.Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                CaptionWidth = 75,
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false
            };


            // Like _initialDate, this 31 December default is overwritten at the end of
            // SetupParams.
            _finalDate = new ReportParameter<Framework.Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                CaptionWidth = 75,
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false
            };

            // Both time parameters are recomputed from the dates in Refresh. These initial values
            // only hold until the first refresh.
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

            // Shown as a list box with three modes: general (all terminals merged), a single
            // terminal, or all terminals split. General is the default, matching
            // terminalFilterSelected.
            _terminalFilterType = new ReportParameterList<int>()
            {
                Name = "Terminals",
                Description = string.Empty,
                Caption = Language.Translate(32994),
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(terminalFilterType_General,Language.Translate(32995)),
                    new KeyValuePair<int, string>(terminalFilterType_ByTerminal, Language.Translate(32996)),
                    new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997))
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            // Only this handler changes terminalFilterSelected, so a mode change reaches GetQuery
            // through it.
            _terminalFilterType.SelectionChanged += new EventHandler<EventArgs>(terminalFilterTypeSelectionChanged);

            // Its ValueList comes from the global terminal list. Value 1 is only the starting
            // selection and is bound as @terminals.
            _terminal = new ReportParameterList<int>()
            {
                Name = "terminals",
                Description = string.Empty,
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

            // Both time parameters are sent with every query, although neither is shown to the
            // user.
            _extraParams = new List<ReportParameter>
            {
                _initialTime
                , _finalTime
            };

            // All four date controls share one group, and totalsTypeSelectionChanged decides which
            // of them are visible.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> 
                { 
                      _initialDate
                    , _finalDate
                    , _anualTotals
                    , _monthlyTotals
                }
            });

            // The terminal mode and the terminal list sit side by side in this horizontal group.
            _viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);
            ParameterGroups.Add(_viewBy);
            // This seeds the initial and final dates from the default month and year before any
            // user selection, because _totals starts at 1, which is monthly.
            anualTotalsTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// Only by-terminal mode shows the terminal list. terminalFilterSelected drives the filter
        /// and grouping in GetQuery.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            // A value outside 1 to 3 matches no case and leaves both the visibility and
            // terminalFilterSelected as they were.
            switch (_terminalFilterType.Value)
            {
                case terminalFilterType_General:
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_General;
                    return;

                case terminalFilterType_ByTerminal:
                    _terminal.IsVisible = true;
                    terminalFilterSelected = terminalFilterType_ByTerminal;
                    break;

                case terminalFilterType_AllTerminals:
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_AllTerminals;
                    break;
            }
        }

        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Any taxes value other than 1 leaves the totals net of tax, so the default Value of 0
            // means a report without taxes until the user picks otherwise.
            _withTaxes = _taxes.Value == 1;
        }

        /// <summary>
        /// 1 gives one month of the chosen year, 2 gives the whole chosen year, and 3 gives free
        /// dates that start from the current calendar year.
        /// </summary>
        private void totalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Month mode shows the month and year pickers, hides the free dates, and sets the
            // range from the first to the last day of the chosen month.
            if (_totals.Value == 1)
            {
                _monthlyTotals.IsVisible = true;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                // Framework.Date.DaysInMonth gives the last day, for example 29 for month 2 of
                // 2024.
                _initialDate.Value = new Framework.Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Framework.Date(_anualTotals.Value, _monthlyTotals.Value, Framework.Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else if (_totals.Value == 2)
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                // Year mode covers 1 January to 31 December of the chosen year.
                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
            else
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;
                // Free-date mode resets the range to the current calendar year each time it is
                // selected, discarding any earlier month or year range.
                _initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1); ;
                _finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31); ;
            }
        }

        /// <summary>
        /// This always sets a month range from the current year and month picks, without checking
        /// _totals, because it only fires from the month picker.
        /// </summary>
        private void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            _initialDate.Value = new Framework.Date(_anualTotals.Value, _monthlyTotals.Value, 1);
            _finalDate.Value = new Framework.Date(_anualTotals.Value, _monthlyTotals.Value, Framework.Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
        }

        /// <summary>
        /// Any mode other than 1 resets the range to the full chosen year, including free-date mode
        /// 3.
        /// </summary>
        private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // In month mode, choosing month 2 of a non-leap year gives a range from day 1 to day
            // 28.
            if (_totals.Value == 1)
            {
                _initialDate.Value = new Framework.Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Framework.Date(_anualTotals.Value, _monthlyTotals.Value, Framework.Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else
            {
                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
        }


        #endregion

        #region Public Overriden Properties

        /// <summary>
        /// The caption is translated on each read, so it follows the current language.
        /// </summary>
        public override string Name
        {
            get { return Language.Translate(31222); }
        }

        /// <summary>
        /// Returns the list itself, so callers see any later replacement only when they read Values
        /// again.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        #endregion

        #region Public Overriden Methods

        /// <summary>
        /// ParamValue strings must be set from the current Values before the query runs, because
        /// the provider binds ParamValue and not Value.
        /// </summary>
        public override void Refresh()
        {
            // Dates go to the provider as yyyy-MM-dd strings. The time strings below are taken
            // from the same date values, so changing a date also changes its time.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialTime.ParamValue = _initialDate.Value.ToString("HH:mm:ss");
            _finalTime.ParamValue = _finalDate.Value.ToString("HH:mm:ss");

            // The query is built here at refresh time, so it reflects the current tax and terminal
            // choices.
            var dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);
            if (dataTable != null)
            {
                // If the provider returns null, the previous _values stay and ReportRefreshed
                // still fires.
                _values = (List<TotalBySalesmanData>)GetValuesFromDataTable(dataTable);
            }
            // Subscribers are notified after every refresh, whether or not new rows were loaded.
            if (ReportRefreshed != null)
            {
                ReportRefreshed.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Matches the ReportDataType attribute and the list type that Values holds.
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof(TotalBySalesmanData); }
        }

        /// <summary>
        /// Builds the SQL text fresh on each call from _withTaxes, terminalFilterSelected, the
        /// currency's decimal places and the UseAverageCost flag.
        /// </summary>
        public override ReportQuery GetQuery()
        {   
           
            // Every rounding in the query uses this value, so totals are rounded to the same
            // precision as the global currency.
            var decimalPlaces = GlobalVars.GlobalCurrency.DecimalPlaces;
            // The payment-division discount is a percentage added back to the line amount, rounded
            // to the currency's decimal places, and the whole is converted by CurrencyRate.
            var sumTotalWithoutTaxes = $" (db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, { decimalPlaces }))) ";
            // When taxes are excluded this is the same expression as sumTotalWithoutTaxes, so
            // Total, TotalCredit and TotalDebit then match TotalWithoutTaxes.
            var sumTotalWithTaxes = (_withTaxes) ? $" (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, { decimalPlaces }))) " : sumTotalWithoutTaxes;

            // The cost basis follows the UseAverageCost flag and is always converted by
            // CurrencyRate, like the sales amounts.
            var costPriceToUse = (FlagSettingsManager.HasFlag(AdvancedFlags.UseAverageCost)) ? "db.CurrencyRate * db.AverageCostPrice" : "db.CurrencyRate * db.LastCostPrice";

            // The discount is the list price times quantity minus the amount charged. The CASE
            // picks RetailPrice or NetPrice by dh.HasTaxIncludedPrices and adds or removes
            // TotalTaxAmount, so both kinds of document are measured on the same basis as
            // _withTaxes.
            var TotalDiscountsA = string.Empty;
            if (_withTaxes)
                TotalDiscountsA = @"CASE
                                        WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), {0})
                                        ELSE
                                                Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), {0})
                                      END";
            else
                TotalDiscountsA = @"CASE
                                        WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                Round((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                        ELSE
                                                Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                      END";

            // Without taxes, the payment-division discount is divided by (1 + TaxValue/100) to
            // strip tax. With TaxValue 23 and a 12.30 discount this gives 10.00.
            var TotalDiscountsB = _withTaxes ? "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";
            
            // TotalDiscountsA is a plain string with {0} placeholders, so the decimal places are
            // filled here, before it is interpolated into the SQL.
            TotalDiscountsA = string.Format(TotalDiscountsA, decimalPlaces);

            // The terminal filter only applies in by-terminal mode. The other modes read every
            // terminal and differ only in grouping.
            var filterTerminal = (terminalFilterSelected == terminalFilterType_ByTerminal) ? " AND db.TERMINAL = " + _terminal.ParamHolder : "";
            // Despite its name, this text is appended to the GROUP BY. In all-terminals mode it
            // adds db.terminal, giving one row per user and terminal.
            var orderByTerminal = (terminalFilterSelected == terminalFilterType_AllTerminals) ? " , db.terminal " : " ";
            // In general mode a constant 0 stands in the Terminal column, so the GROUP BY, which
            // does not add db.terminal, folds all terminals into one row per user.
            var groupBySum = (terminalFilterSelected == terminalFilterType_General) ? " 0 AS Terminal " : " db.Terminal ";

            // The SELECT output order (user id, name, Qnt, TotalDiscounts, TotalCredit,
            // TotalDebit, Total, Cost, CurrencyId, Terminal, TotalWithoutTaxes) is the order
            // GetValuesFromDataTable reads by index. CashierFlow 1 adds and 2 subtracts in the
            // signed sums, and the WHERE clause drops flow 0. The date filter compares
            // DATE(db.CloseDate) at both ends, so both end days are included whole. The terminal
            // filter goes inside the same parentheses as the date test.
            var reportQuery = new ReportQuery
            {
                Sql = string.Format($@"Select 
                    db.CreationUserId,
                    Users.Name,
                    sum(case
                            when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then db.Quantity
                            when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * db.Quantity
                            else 0.000
                        end) as Qnt,
                    sum(case
                            when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                            when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then round({TotalDiscountsA} - round({TotalDiscountsB}, {decimalPlaces}), {decimalPlaces})
                            when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then {TotalDiscountsA}
                            when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -round({TotalDiscountsA} - round({TotalDiscountsB}, {decimalPlaces}), {decimalPlaces})
                            when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -{TotalDiscountsA}
                            else 0.000
                        end) AS TotalDiscounts,
                    sum(case
	                    when DocType.CashierFlow = 1 then {sumTotalWithTaxes}
	                    else 0.000
                    end) AS TotalCredit,
                    sum(case
	                    when DocType.CashierFlow = 2 then {sumTotalWithTaxes}
	                    else 0.000
                    end) AS TotalDebit,
                    sum(case
                            when DocType.CashierFlow = 1 then {sumTotalWithTaxes}
                            when DocType.CashierFlow = 2 then -1 * {sumTotalWithTaxes}
                            else 0.000
                        end) AS Total,
                    sum(case
                            when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then {costPriceToUse} * db.Quantity
                            when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then {costPriceToUse} * -db.Quantity
                            else 0.000
                        end) as Cost,
                    db.CurrencyId,{groupBySum},
                    sum(case
                            when DocType.CashierFlow = 1 then {sumTotalWithoutTaxes}
                            when DocType.CashierFlow = 2 then -1 * {sumTotalWithoutTaxes}
                            else 0.000
                        end) AS TotalWithoutTaxes
            	FROM documentsbodys as db
                        inner join
                     documentsheaders as dh ON dh.Guid = db.DocumentGuid
                        inner join 
                     items on db.ItemKeyId = items.KeyId
                        left join
                     users on users.Id = db.CreationUserId
            	        left join 
                     xconfigdocumentstypes DocType ON DocType.Id = db.DocumentTypeId {ReportQuery.WHERE_CLAUSE}
                GROUP BY db.CreationUserId{ orderByTerminal}" +
                @"ORDER BY DATE(db.CloseDate)", decimalPlaces),
                WhereClause = $@"WHERE DocType.DocumentType = 0 AND db.ItemKeyId <> '9000' AND DocType.CashierFlow <> 0 AND items.InformativeTax = 0 AND (DATE( db.CloseDate ) >= DATE({ _initialDate.ParamHolder }) AND  DATE( db.CloseDate ) <= DATE({ _finalDate.ParamHolder }){filterTerminal})",
                DataTableName = "TotalBySalesmanReport",
            };
            // A new ReportQuery is returned on each call, so nothing from earlier settings is
            // reused.
            return reportQuery;
        }

        /// <summary>
        /// The same collection built in the constructor is returned each time.
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Columns are read by position (0 to 10), so their order must match the SELECT list in
        /// GetQuery.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // The capacity is set to the row count, so each row becomes exactly one item.
            var list = new List<TotalBySalesmanData>(dataTable.Rows.Count);
            // totalWithoutTaxes is declared outside the loop and is not reset, so a row whose
            // column 10 is null reuses the previous row's value.
            decimal totalWithoutTaxes = new decimal();
            // On an exception the conversion stops and the exception is passed on to the caller.
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    var item = new TotalBySalesmanData();
                    // Column 0 is cast directly, so its value must already be an Int32. The other
                    // numeric columns go through Convert and accept any convertible type.
                    if (!row.IsNull(0)) item.UserId = (int)row[0];
                    if (!row.IsNull(1)) item.UserName = (string)row[1];
                    if (!row.IsNull(2)) item.Qnt = Convert.ToDecimal(row[2]);
                    if (!row.IsNull(3)) item.TotalDiscounts = Convert.ToDecimal(row[3]);
                    if (!row.IsNull(4)) item.TotalCredit = Convert.ToDecimal(row[4]);
                    if (!row.IsNull(5)) item.TotalDebit = Convert.ToDecimal(row[5]);
                    if (!row.IsNull(6)) item.Total = Convert.ToDecimal(row[6]);
                    if (!row.IsNull(7)) item.Cost = Convert.ToDecimal(row[7]);
                    if (!row.IsNull(8)) item.CurrencyId = Convert.ToInt32(row[8]);
                    if (!row.IsNull(9)) item.Terminal = Convert.ToInt32(row[9]);
                    // TotalWithoutTaxes does not go into the item. It is read only to work out
                    // Profit below.
                    if (!row.IsNull(10)) totalWithoutTaxes = Convert.ToDecimal(row[10]);

                    // Profit is the net-of-tax sales minus the cost whatever the taxes choice.
                    // With net 150 and cost 100 it is 50, a cost margin of 50% and, on a Total of
                    // 150, a sales margin of 33.33%.
                    item.Profit = totalWithoutTaxes - item.Cost;
                    // The margins stay at their default when the divisor is zero, which avoids a
                    // division by zero.
                    if (item.Cost != decimal.Zero)
                        item.CostMargin = (item.Profit / item.Cost) * 100;
                    // SalesMargin divides by Total, which is gross when taxes are included, while
                    // Profit is always net, so the margin changes with the taxes choice.
                    if (item.Total != decimal.Zero)
                        item.SalesMargin = (item.Profit / item.Total) * 100;
                    list.Add(item);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            return list;
        }

        /// <summary>
        /// The cast fails with InvalidCastException for any list that is not a
        /// List&lt;TotalBySalesmanData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalBySalesmanData>)values;
        }
        #endregion

        /// <summary>
        /// A fixed string that is the same for every instance of this report.
        /// </summary>
        public override string ReportGuid => "B222A14B-148A-4ACE-99BE-B8AEE913AB0D";
    }
}
