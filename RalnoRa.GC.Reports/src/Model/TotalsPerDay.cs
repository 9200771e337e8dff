/*
 * Builds a daily totals chart report over document lines for outbound or inbound documents, and
 * the sales and purchases subclasses each fix one of these. SetupParams creates the parameter
 * groups and wires SelectionChanged handlers that keep the date range, tax mode and terminal mode
 * in step with the user's choices. Refresh formats the date parameters and runs the SQL from
 * GetQuery through ReportDataProvider. GetValuesFromDataTable then maps each result row by
 * position into TotalPerDayData, derives profit and margins, and rebuilds the single chart series,
 * so the SELECT column order and the indexes read back must change together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework.Charts;
using RalnoRa.Business;

namespace RalnoRa.GC.Reports.Model
{

    [ClassTranslation(31226)]
    [ReportDataType( typeof(TotalPerDayData))]
    public class TotalPerDayReport : ChartReport
    {
       
       
        /// <summary>
        /// Values of the Terminals list parameter; GetQuery uses them to choose the terminal
        /// column, the terminal filter and the grouping.
        /// </summary>
        const int terminalFilterType_General = 1;
        const int terminalFilterType_ByTerminal = 2;
        const int terminalFilterType_AllTerminals = 3;

        /// <summary>
        /// Rows currently shown by the report; Refresh replaces them when the query returns a
        /// table, and SetValues replaces them as well.
        /// </summary>
        private List<TotalPerDayData> _values = new List<TotalPerDayData>();
        private ReportParameterList<int> _taxes;
        private ReportParameterList<int> _totals;
        private ReportParameterList<int> _anualTotals;
        private ReportParameterList<int> _monthlyTotals;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<DateTime> _initialTime;
        private ReportParameter<DateTime> _finalTime;
        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Set when the terminal filter selection changes, and once by the setup for the default
        /// mode.
        /// </summary>
        private int terminalFilterSelected;
        private ReportParameterList<Int32> _terminal;
        private ReportParameterGroup _viewBy;
        private ObservableCollection<RalnoRa.Framework.Column> _columns;
        private List<ReportParameter> _extraParams;
        /// <summary>
        /// Mirrors _taxes, where 1 means with taxes; GetQuery reads it to pick the total and
        /// discount expressions. It starts false to match the _taxes default of 0.
        /// </summary>
        private bool _withTaxes = false;

        private EDocumentType _docType;

        /// <summary>
        /// Rebuilt by every GetValuesFromDataTable call with exactly one series; SetValues writes
        /// into its first element.
        /// </summary>
        private List<ChartSeries> _series = new List<ChartSeries>();

        private string _name = string.Empty;

        /// <summary>
        /// SetupParams runs first, so the parameter groups exist before the columns are trimmed.
        /// The columns come from the TotalPerDayData attributes and are then reduced by document
        /// type: outbound hides OtherDebts; inbound hides credit, debit, cost, profit and both
        /// margins; any other type keeps every column.
        /// </summary>
        public TotalPerDayReport(EDocumentType docType)
        {
            _docType = docType;
            SetupParams();
            _columns = Extensions.GetColumns(typeof(TotalPerDayData));
            if (_docType == EDocumentType.Outbound)
            {
                List<string> remove = new List<string>() { "OtherDebts" };
                // Walks backwards so that RemoveAt does not shift the indexes still to be visited.
                for (var i = (_columns.Count - 1); i >= 0; i--)
                { 
                    if(remove.Contains(_columns[i].FieldName))
                    { 
                        _columns.RemoveAt(i);
                    } 
                }
                _name = 45412.Translate();
            }
            else if (_docType == EDocumentType.Inbound)
            {
                List<string> remove = new List<string>() { "TotalCredit", "TotalDebit", "Cost", "Profit", "CostMargin", "SalesMargin" };
                for (var i = (_columns.Count - 1); i >= 0; i--)
                { 
                    if(remove.Contains(_columns[i].FieldName))
                    { 
                        _columns.RemoveAt(i);
                    } 
                }
                _name = 46209.Translate();
            }
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }
        
        #region Populate Parameters
        /// <summary>
        /// Builds one entry per terminal in GlobalVars.GlobalListTerminals, keyed by Id and shown
        /// as the id followed by the description in brackets; for example, id 3 gives "3
        /// [description]".
        /// </summary>
        public List<KeyValuePair<Int32, string>> populateTerminal()
        {
            List<KeyValuePair<Int32, string>> result = new List<KeyValuePair<Int32, string>>();
            foreach (TerminalIdentification t in RalnoRa.Utils.GlobalVars.GlobalListTerminals)
            {
                result.Add(new KeyValuePair<Int32, string>(t.Id, t.Id.ToString() + @" [" + t.Description + @"]"));
            }
            return result;
        }

        public List<KeyValuePair<Int32, string>> populateMonthNames()
        {
            List<KeyValuePair<Int32, string>> result = new List<KeyValuePair<Int32, string>>();
            // MonthNames holds 13 slots, of which only indexes 0 to 11 are read; keys are shifted
            // by one so January is 1, matching the month number passed to Date.
            for (Int32 i = 0; i <= 11; i++) 
                result.Add(new KeyValuePair<Int32, string>(i + 1, System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i] ?? ""));
            return result;
        }

        public List<KeyValuePair<Int32, string>> populateLastXYears(int years)
        {
            List<KeyValuePair<Int32, string>> result = new List<KeyValuePair<Int32, string>>();
            // The loop is inclusive, so years = 10 yields 11 entries, from the current year down
            // to ten years earlier; each key is the year number itself.
            for (Int32 i = 0; i <= years; i++)
            {
                result.Add(new KeyValuePair<Int32, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }
            return result;
        }
        #endregion        

        /// <summary>
        /// Builds every parameter and group, then calls two handlers directly so that the derived
        /// state matches the defaults. Those handlers read other fields, so every parameter they
        /// touch must be created before the closing calls.
        /// </summary>
        private void SetupParams()
        {
            _taxes = new ReportParameterList<Int32>()
            {
                Name = "TaxIncluded",
                Description = String.Empty,
                Caption = 32978.Translate(),
                ParamHolder = "@widthTaxes",
   
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<Int32, string>>() 
                    { 
                        new KeyValuePair<Int32, string>(1, 32986.Translate()),
                        new KeyValuePair<Int32, string>(0, 32987.Translate()),
                    }
            };
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // Period mode: 1 uses the chosen month and year, 2 the whole chosen year, and 3 the
            // free date pickers; totalsTypeSelectionChanged applies each mode.
            _totals = new ReportParameterList<Int32>()
            {
                Name = "Totais",
                Description = String.Empty,
                Caption = 32979.Translate(),
                ParamHolder = "@totals",

                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<Int32, string>>() 
                    { 
                        new KeyValuePair<Int32, string>(1, 32980.Translate()),
                        new KeyValuePair<Int32, string>(2, 32981.Translate()),
                        new KeyValuePair<Int32, string>(3, 32982.Translate()),
                    }
            };
            _totals.SelectionChanged += totalsTypeSelectionChanged;

            // Keys 1 to 12 come from populateMonthNames; the default is today's month, so the
            // first range is the current month.
            _monthlyTotals = new ReportParameterList<Int32>()
            {
                Name = "Month",
                Description = 32983.Translate(),
                Caption = 32984.Translate(),
                ParamHolder = "@month",
                ValueList = populateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false,
            };
            _monthlyTotals.SelectionChanged += monthlyTotalsTypeSelectionChanged;

            _anualTotals = new ReportParameterList<Int32>()
            {
                Name = "AnualTotals",
                Description = String.Empty,
                Caption = 32985.Translate(),
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = populateLastXYears(10)
            };
            _anualTotals.SelectionChanged += anualTotalsTypeSelectionChanged;

            // The first group holds the tax and period selectors.
            ParameterGroups.Add(new ReportParameterGroup(32988.Translate())
                {
                    Parameters = new List<ReportParameter>(2)
                        {
                            _taxes, 
                            _totals
                        }
                });

            // Hidden by default because period mode 1 derives the range from year and month; the
            // January 1 value is overwritten by the handler call at the end of SetupParams.
            _initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = 32989.Translate(),
                Caption = 32970.Translate(),
                Value = new Date(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false,
                ShowOnWidget = true,
                IsVisibleOnWidget = true
            };

            _finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = 32990.Translate(),
                Caption = 32971.Translate(),
                Value = new Date(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false,
                ShowOnWidget = true,
                IsVisibleOnWidget = true
            };

            // The time parameters stay out of ParameterGroups and reach ExecuteQuery through
            // _extraParams; Refresh recomputes their ParamValue before each query.
            _initialTime = new ReportParameter<DateTime>()
            {
                ParamHolder = "@initialTime",
                ParamValue = _initialDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            _finalTime = new ReportParameter<DateTime>()
            {
                ParamHolder = "@finalTime",
                ParamValue = _finalDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            // Three modes matching the terminalFilterType constants, defaulting to 1 (general).
            _terminalFilterType = new ReportParameterList<Int32>()
            {
                Name = "Terminals",
                Description = String.Empty,
                Caption = 32994.Translate(),
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<Int32, string>>() 
                    { 
                        new KeyValuePair<Int32, string>(1, 32995.Translate()),
                        new KeyValuePair<Int32, string>(2, 32996.Translate()),
                        new KeyValuePair<Int32, string>(3, 32997.Translate()),
                    },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            _terminalFilterType.SelectionChanged += terminalFilterTypeSelectionChanged;

            // Shown only in by-terminal mode, and only that mode puts its ParamHolder into the
            // WHERE clause.
            _terminal = new ReportParameterList<int>()
            {
                Name = "terminals",
                Description = String.Empty,
                Caption = 32998.Translate(),
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = 1,
                Dynamic = false,
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = populateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            _extraParams = new List<ReportParameter>(2) { _initialTime, _finalTime };

            // The date group also holds the year and month selectors, whose visibility follows the
            // period mode.
            ParameterGroups.Add(new ReportParameterGroup(32972.Translate())
                {
                    Parameters = new List<ReportParameter>(2)
                    {
                        _initialDate,
                        _finalDate,
                        _anualTotals,
                        _monthlyTotals 
                    }
                });

            // Horizontal group that places the terminal mode list beside the terminal list.
            _viewBy = new ReportParameterGroup(33013.Translate())
            {
                Parameters = new List<ReportParameter>(2),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);
            ParameterGroups.Add(_viewBy);

            // With _totals still at 1, this sets the range to the first and last day of the
            // current month; the terminal call then records mode 1 and hides the terminal list.
            anualTotalsTypeSelectionChanged(null, null);
            terminalFilterTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// Copies the chosen mode into terminalFilterSelected and shows the terminal list only in
        /// by-terminal mode; a value outside 1 to 3 leaves both unchanged.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            switch (_terminalFilterType.Value)
            {
                case terminalFilterType_General :
                    this._terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_General;
                    break;

                case terminalFilterType_ByTerminal:
                    this._terminal.IsVisible = true;
                    terminalFilterSelected = terminalFilterType_ByTerminal;
                    break;

                case terminalFilterType_AllTerminals:
                    this._terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_AllTerminals;
                    break;
            }           
        }

        /// <summary>
        /// Any value other than 1 counts as without taxes.
        /// </summary>
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            this._withTaxes = this._taxes.Value == 1;
           
        }

        /// <summary>
        /// Mode 1 shows year and month and spans that month. Mode 2 shows only the year and spans
        /// January 1 to December 31 of it. Any other value shows the date pickers and resets them
        /// to the whole current year. For example, year Y with month 4 gives day 1 of April through
        /// day Date.DaysInMonth(Y, 4).
        /// </summary>
        private void totalsTypeSelectionChanged(object sender, EventArgs e)
        {
            if (this._totals.Value == 1)
            {
                this._monthlyTotals.IsVisible = true;
                this._anualTotals.IsVisible = true;
                this._initialDate.IsVisible = false;
                this._finalDate.IsVisible = false;

                this._initialDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, 1);
                this._finalDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, Date.DaysInMonth(this._anualTotals.Value, this._monthlyTotals.Value));
            }
            else if (this._totals.Value == 2)
            {
                this._monthlyTotals.IsVisible = false;
                this._anualTotals.IsVisible = true;
                this._initialDate.IsVisible = false;
                this._finalDate.IsVisible = false;

                this._initialDate.Value = new DateTime(this._anualTotals.Value, 1, 1);
                this._finalDate.Value = new DateTime(this._anualTotals.Value, 12, 31);
            }
            else
            {
                this._monthlyTotals.IsVisible = false;
                this._anualTotals.IsVisible = false;
                this._initialDate.IsVisible = true;
                this._finalDate.IsVisible = true;

                this._initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1);
                this._finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
            }
        }

        /// <summary>
        /// Sets the range to the whole chosen month of the chosen year, using the same calculation
        /// as mode 1.
        /// </summary>
        private void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            this._initialDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, 1);
            this._finalDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, Date.DaysInMonth(this._anualTotals.Value, this._monthlyTotals.Value));
        }

        /// <summary>
        /// Mode 1 spans the chosen month of the new year; every other mode spans the whole chosen
        /// year.
        /// </summary>
        private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            if (this._totals.Value == 1)
            {
                this._initialDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, 1);
                this._finalDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, Date.DaysInMonth(this._anualTotals.Value, this._monthlyTotals.Value));
            }
            else
            {
                this._initialDate.Value = new DateTime(this._anualTotals.Value, 1, 1);
                this._finalDate.Value = new DateTime(this._anualTotals.Value, 12, 31);
            }
        }
              
        
        public override string Name
        {
            get { return 31226.Translate(); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Formats the current date values as yyyy-MM-dd, and their time parts as HH:mm:ss, into
        /// ParamValue before the query runs. A null table keeps the previous rows and series, and
        /// ReportRefreshed is raised either way.
        /// </summary>
        public override void Refresh()
        {
            this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");
            this._initialTime.ParamValue = this._initialDate.Value.ToString("HH:mm:ss");
            this._finalTime.ParamValue = this._finalDate.Value.ToString("HH:mm:ss");

            DataTable table = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);
            if (table != null)
            {
                // GetValuesFromDataTable also rebuilds _series, so a successful refresh replaces
                // both the rows and the chart series.
                _values = (List<TotalPerDayData>)GetValuesFromDataTable(table);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override Type ValuesType
        {
            get { return typeof (TotalPerDayData); }
        }


        /// <summary>
        /// Assembles the SQL text from fragments chosen by document type, tax mode, cost-price flag
        /// and terminal mode. Inbound documents prefix amounts with a minus sign through
        /// paymentSign, and money is multiplied by CurrencyRate and rounded to the global
        /// currency's decimal places. The WHERE text keeps lines of this report's document type
        /// with nonzero CashierFlow and InformativeTax 0. It excludes ItemKeyId '9000', bounds
        /// DATE(CloseDate) inclusively by the two date holders, and appends the terminal filter
        /// inside the same parentheses.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            string paymentSign = String.Empty;

            if (_docType == EDocumentType.Inbound)
            {
                paymentSign = "-";
            }

            int decimalPlaces = GlobalVars.GlobalCurrency.DecimalPlaces;

            // Adds the line's share of the payment-division discount on TotalIncome to the net
            // total. For example, rate 1, TotalNetAmount 90, TotalIncome 100,
            // PaymentDivisionDiscount 10 and 2 decimals give 90 + round(10, 2) = 100.
            string totalWithoutTaxes = String.Format(" {0}(db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, {1}))) ", paymentSign, decimalPlaces);
            // With taxes, the same shape uses TotalAmount and Total; without taxes, the net
            // expression is reused.
            string totalAmount = this._withTaxes ? 
                String.Format(" {0}(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {1}))) ", paymentSign, decimalPlaces) : 
                totalWithoutTaxes;

            // When the UseLastCostPrice flag is set, the AverageCostPrice column is used,
            // otherwise LastCostPrice; either is converted by CurrencyRate.
            string precoCusto = FlagSettingsManager.HasFlag(AdvancedFlags.UseLastCostPrice) ? @"db.CurrencyRate * db.AverageCostPrice" : @"db.CurrencyRate * db.LastCostPrice";

            string discount = string.Empty;
            // The discount is list price times quantity minus the charged amount, with both sides
            // taken on the same tax basis. With taxes, tax-included headers use RetailPrice, and
            // other headers add TotalTaxAmount to NetPrice. Without taxes, non-included headers
            // use NetPrice, and included headers subtract TotalTaxAmount from RetailPrice. For
            // example, NetPrice 10, quantity 3 and TotalNetAmount 27 give 3.
            if (this._withTaxes)
            {
                discount = String.Format(@"CASE
                                            WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                    {0}Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), {1})
                                            ELSE
                                                    {2}Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), {3})
                                      END", paymentSign, decimalPlaces, paymentSign, decimalPlaces);                                 
            }
            else
            {
                discount = String.Format(@"CASE
                                            WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                    {0}Round((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), {1})
                                            ELSE
                                                    {2}Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), {3})
                                      END", paymentSign, decimalPlaces, paymentSign, decimalPlaces);                   
            }

            // The payment-division share of Total; without taxes it is divided by 1 plus the tax
            // rate. For example, rate 1, Total 122, discount 10 and TaxValue 22 give 12.2 with
            // taxes and 12.2 / 1.22 = 10 without.
            string BackOffice = this._withTaxes ? "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";

            discount = string.Format(discount, decimalPlaces);

            // General mode has no filter and a terminal column fixed at 0, giving one row per day.
            // By-terminal mode filters on the @terminals holder and also gives one row per day.
            // All-terminals mode adds db.terminal to the grouping, so each day yields one row per
            // terminal.
            string terminalFilter = terminalFilterSelected == terminalFilterType_ByTerminal ? " AND db.TERMINAL = " + this._terminal.ParamHolder : "";
            string terminalGroupBy = terminalFilterSelected == terminalFilterType_AllTerminals ? " , db.terminal " : " ";
            string terminalColumn = terminalFilterSelected == terminalFilterType_General ? " 0 " : " db.Terminal ";

            // The fragments are concatenated into the String.Format pattern, so any braces in them
            // would be read as format items; {0} becomes the decimal places.
            // GetValuesFromDataTable reads the SELECT columns by index in this order: date, Qnt,
            // TotalDiscounts, TotalCredit, TotalDebit, Total, Cost, CurrencyId, terminal,
            // TotalWithoutTaxes. In the signed sums, CashierFlow 1 adds and 2 subtracts. Qnt and
            // Cost count only lines with ItemType 15 or the literal ParentGuid.
            ReportQuery query = new ReportQuery()
            {
                Sql = String.Format(@"Select 
                            Date(db.CloseDate) as DateClose,
                            " + paymentSign + @"sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * db.Quantity
                                    else 0.000
                                end) as Qnt,
                            sum(case
                                    when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then round(" + discount + " - round(" + BackOffice + @", {0}), {0})
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then " + discount + @"
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -round(" + discount + " - round(" + BackOffice + ", {0}), {0})" + @"
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -" + discount + @"
                                    else 0.000
                                end) AS TotalDiscounts,
                                sum(case
                                    when DocType.CashierFlow = 1 then " + totalAmount + @"
                                    else 0.000
                                end) AS TotalCredit,
                                sum(case
                                    when DocType.CashierFlow = 2 then " + totalAmount + @"
                                    else 0.000
                                end) AS TotalDebit,
                            sum(case
                                    when DocType.CashierFlow = 1 then " + totalAmount + @"
                                    when DocType.CashierFlow = 2 then -1 * " + totalAmount + @"
                                    else 0.000
                                end) AS Total,
                            " + paymentSign + @"sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + precoCusto + @" * db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + precoCusto + @" * -db.Quantity
                                    else 0.000
                                end) as Cost,
                            db.CurrencyId," + terminalColumn + @",
                            sum(case
                                    when DocType.CashierFlow = 1 then " + totalWithoutTaxes + @"
                                    when DocType.CashierFlow = 2 then -1 * " + totalWithoutTaxes + @"
                                    else 0.000
                                end) AS TotalWithoutTaxes
                    	FROM documentsbodys as db
                                inner join
                            documentsheaders as dh ON dh.Guid = db.DocumentGuid
                                inner join 
                            items on db.ItemKeyId = items.KeyId
                    	        left join xconfigdocumentstypes DocType
                    		ON DocType.Id = db.DocumentTypeId " + ReportQuery.WHERE_CLAUSE + @"
                        GROUP BY DATE(DateClose)" + terminalGroupBy + @"ORDER BY DATE(DateClose)", decimalPlaces),
                WhereClause = "WHERE db.ItemKeyId <> '9000' AND DocType.DocumentType = " + ((int)this._docType).ToString() +
                        " AND DocType.CashierFlow <> 0 AND items.InformativeTax = 0 "
                    + @"AND (DATE( db.CloseDate ) >= DATE(" + this._initialDate.ParamHolder + @")"
                    + @" AND  DATE( db.CloseDate ) <= DATE(" + this._finalDate.ParamHolder + @")" + terminalFilter + @")",
                DataTableName = "TotalPerDayReport"
            };
            return query;
        }

        public override ObservableCollection<RalnoRa.Framework.Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Maps each row by position, and a null cell leaves its property at the default. Profit is
        /// TotalWithoutTaxes (column 9) minus Cost, and each margin stays 0 when its divisor is
        /// zero. For example, TotalWithoutTaxes 150, Cost 100 and Total 200 give Profit 50,
        /// CostMargin 50 and SalesMargin 25.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<TotalPerDayData> values = new List<TotalPerDayData>(dataTable.Rows.Count);

            _series = new List<ChartSeries>();
            // A single series receives the same objects as the returned list and is added to
            // _series after the loop.
            ChartSeries s = new ChartSeries(this);

            decimal totalDiscounts = default(decimal);
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                var row = dataTable.Rows[i];
                var data = new TotalPerDayData();

                if (!row.IsNull(0))
                {
                    data.Date = Convert.ToDateTime(row[0]);
                }
                if (!row.IsNull(1))
                {
                    data.Qnt = Convert.ToDecimal(row[1]);
                }
                if (!row.IsNull(2))
                {
                    data.TotalDiscounts = Convert.ToDecimal(row[2]);
                }
                if (!row.IsNull(3))
                {
                    data.TotalCredit = Convert.ToDecimal(row[3]);
                }
                if (!row.IsNull(3))
                {
                    data.OtherDebts = Convert.ToDecimal(row[3]);
                }
                if (!row.IsNull(4))
                {
                    data.TotalDebit = Convert.ToDecimal(row[4]);
                }
                if (!row.IsNull(5))
                {
                    data.Total = Convert.ToDecimal(row[5]);
                }
                if (!row.IsNull(6))
                {
                    data.Cost = Convert.ToDecimal(row[6]);
                }
                if (!row.IsNull(7))
                {
                    data.CurrencyId = Convert.ToInt32(row[7]);
                }
                if (!row.IsNull(8))
                {
                    data.Terminal = Convert.ToInt32(row[8]);
                }
                if (!row.IsNull(9))
                {
                    totalDiscounts = Convert.ToDecimal(row[9]);
                }

                data.Profit = totalDiscounts - data.Cost;

                if (data.Cost != decimal.Zero)
                {
                    data.CostMargin = (data.Profit / data.Cost) * 100;
                }

                if (data.Total != decimal.Zero)
                {
                    data.SalesMargin = (data.Profit / data.Total) * 100;
                }

                s.Values.Add(data);

                values.Add(data);
            }

            _series.Add(s);

            return values;
        }


        /// <summary>
        /// Replaces the rows and refills the first series with them. Before any
        /// GetValuesFromDataTable call _series is empty, so only _values changes. The cast requires
        /// a List&lt;TotalPerDayData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalPerDayData>)values;

            if (_series != null && _series.Count > 0)
            {
                var serie = _series[0];

                serie.Values.Clear();

                foreach (var v in _values)
                {
                    serie.Values.Add(v);
                }

            }
        }
        
        /// <summary>
        /// Fixed identifier of the base report; the subclasses override it.
        /// </summary>
        public override string ReportGuid
        {
            get { return "034AD35E-0487-4AC9-9800-158B1A251E2E"; }
        }

        public override string ChartName
        {
            get { return Name; }
        }

        public override string Description
        {
            get { return 43295.Translate(); }
        }

        /// <summary>
        /// Drawn as an XY line chart of Total against Date, with series labels showing the argument
        /// and values.
        /// </summary>
        public override DiagramType DiagramType
        {
            get { return DiagramType.XYDiagram; }
        }

        public override SeriesType SeriesType
        {
            get { return SeriesType.Line; }
        }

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
          get {return 10336.Translate();}
        }


        public override List<ChartSeries> Series
        {
            get { return _series; }
        }



        public override MyNumericFormat MyNumericFormat
        {
            get { return MyNumericFormat.Number; }
        }

        public override bool ShowSeriesLabel
        {
            get { return true; }
        }

        public override MyPointView MyPointView
        {
            get { return MyPointView.ArgumentAndValues; }
        }


    }

    /// <summary>
    /// Sales variant for outbound documents: amounts are not negated, and the OtherDebts column is
    /// hidden.
    /// </summary>
    [ClassTranslation(45412)]
    [ReportDataType(typeof(TotalPerDayData))]
    public class TotalSalesPerDayReport : TotalPerDayReport
    {
        public TotalSalesPerDayReport() : base(EDocumentType.Outbound) { }

        public override string ReportGuid
        {
            get { return "DD1462E8-7F52-4C1E-812D-7A1B809E8370"; }
        }

    }

    /// <summary>
    /// Purchases variant for inbound documents: Qnt, Cost, discounts and totals carry the minus
    /// prefix, and the credit, debit, cost, profit and margin columns are hidden.
    /// </summary>
    [ClassTranslation(46304)]
    [ReportDataType(typeof(TotalPerDayData))]
    public class TotalPurchasesPerDayReport : TotalPerDayReport
    {
        public TotalPurchasesPerDayReport() : base(EDocumentType.Inbound) { }

        public override string ReportGuid
        {
            get { return "034AD35E-0487-4AC9-9800-158B1A251E2E"; }
        }
    }
}
