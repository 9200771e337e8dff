/*
 * Builds a sales report of totals per closing date and hour, with quantity, discounts, total, cost
 * and a profit figure. The constructor creates the parameter objects and wires their
 * SelectionChanged handlers. Those handlers keep the hidden date range in step with the monthly,
 * annual or custom choice, and they keep the tax and terminal choices in the fields _withTaxes and
 * terminalFilterSelected. Refresh formats the dates into parameter values and calls GetQuery,
 * which reads those fields while building the SQL text. It runs the query through
 * ReportDataProvider and turns the rows into TotalPerHourData objects in GetValuesFromDataTable,
 * where profit and margins are computed in C#.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Entities;
using RalnoRa.Business;


namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The attributes tie the report to TotalPerHourData, which is also the type returned by
    /// ValuesType and the element type of _values, Columns and GetValuesFromDataTable.
    /// </summary>
    [ClassTranslation(35312)]
    [ReportDataType(typeof(TotalPerHourData))]
    public class TotalPerHourReport : ReportBase
    {
        //Report Specific
        protected List<TotalPerHourData> _values = new List<TotalPerHourData>();

        //Campos
        private const int terminalFilterType_General = 1;
        /// <summary>
        /// These codes are the keys of _terminalFilterType's ValueList and the values compared in
        /// terminalFilterTypeSelectionChanged and GetQuery, so all three must stay in step.
        /// </summary>
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

        ReportParameterList<int> _taxes;
        ReportParameterList<int> _totals;
        ReportParameterList<int> _anualTotals;
        ReportParameterList<int> _monthlyTotals;
        ReportParameter<Date> _initialDate;
        ReportParameter<Date> _finalDate;
        ReportParameter<DateTime> _initialTime;
        ReportParameter<DateTime> _finalTime;
        ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Starts at 0, which matches no mode, but SetupParams calls the terminal handler once, so
        /// it is 1 (General) before any query is built.
        /// </summary>
        int terminalFilterSelected = 0;
        ReportParameterList<int> _terminal;
        ReportParameterGroup _viewBy;

        ObservableCollection<Column> _columns;
        /// <summary>
        /// The two time parameters belong to no parameter group, so they reach the provider only
        /// through this list as the third argument of ExecuteQuery.
        /// </summary>
        List<ReportParameter> _extraParams;
        /// <summary>
        /// Mirrors _taxes.Value == 1. False matches the default tax choice of 0.
        /// </summary>
        bool _withTaxes = false;

        public TotalPerHourReport()
        {
            SetupParams();

            // Columns are derived once from the data type and never rebuilt.
            _columns = typeof(TotalPerHourData).GetColumns();
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        public List<KeyValuePair<int, string>> populateTerminal()
        {
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();

            foreach (var terminal in GlobalVars.GlobalListTerminals)
            {
                // Key is the terminal Id and the label is "Id [Description]", so terminal 3
                // described as Bar is shown as "3 [Bar]".
                list.Add(new KeyValuePair<int, string>(terminal.Id, terminal.Id + " [" + terminal.Description + "]"));
            }
            return list;
        }

        public List<KeyValuePair<int, string>> populateMonthNames()
        {
            List<KeyValuePair<int, string>> names = new List<KeyValuePair<int, string>>();

            for (int i = 0; i <= 11; i++)
            {
                // Keys run from 1 to 12, so a key is the month number expected by Date and
                // DaysInMonth. MonthNames has a thirteenth entry that the loop never reads.
                names.Add(new KeyValuePair<int, string>((i + 1), System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i]));
            }

            return names;
        }

        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            List<KeyValuePair<int, string>> names = new List<KeyValuePair<int, string>>();

            // The bound is inclusive, so a call with 10 yields 11 entries, from the current year
            // down to ten years earlier.
            for (int i = 0; i <= years; i++)
            {
                names.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }

            return names;
        }

        void SetupParams()
        {
            // Key 1 includes taxes and key 0 excludes them. The default of 0 agrees with
            // _withTaxes starting false.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978), /*Iva*/
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32986)),/*Incluir Iva*/
                     new KeyValuePair<int, string>(0, Language.Translate(32987)) /* Não Incluir Iva */
                }                
            };

            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // Key 1 is monthly, 2 annual and 3 custom. totalsTypeSelectionChanged treats any value
            // other than 1 or 2 as custom.
            _totals = new ReportParameterList<int>
            {
                Name = "Totais",
                Description = "",
                Caption = Language.Translate(32979), /*Totais */
                ParamHolder = "@totals",
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {  
                    new KeyValuePair<int, string>(1, Language.Translate(32980)),/*Mensal*/
                    new KeyValuePair<int, string>(2, Language.Translate(32981)),/*Anual*/
                    new KeyValuePair<int, string>(3, Language.Translate(32982)),/*Personalizado */
                }
            };

            _totals.SelectionChanged += totalsTypeSelectionChanged;

            // Defaults to the current month, which together with _anualTotals fixes the first
            // monthly range.
            _monthlyTotals = new ReportParameterList<int>
            {
                Name = "Month",
                Description = Language.Translate(32983), /*Mês*/
                Caption = Language.Translate(32984),  /*Mês*/
                ParamHolder = "@month",
                ValueList = populateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false
            };

            _monthlyTotals.SelectionChanged += monthlyTotalsTypeSelectionChanged;

            // Offers the current year and the ten before it, defaulting to the current year.
            _anualTotals = new ReportParameterList<int>
            {
                Name = "AnualTotals",
                Description = "",
                Caption = Language.Translate(32985), /*Ano*/
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = populateLastXYears(10)
            };

            _anualTotals.SelectionChanged += anualTotalsTypeSelectionChanged;

            // The first group holds the two selectors that decide how taxes are counted and how
            // the date range is picked.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>
                {
                    (ReportParameter)_taxes,
                    (ReportParameter)_totals
                }
            });


            // Both dates start hidden and cover the current calendar year, but the handler call at
            // the end of SetupParams replaces them with the current month's range while the totals
            // mode is still monthly.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989), /*Data Inicial. */
                Caption = Language.Translate(32970), /*Data Inicial:*/
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990), /*Data Final. */
                Caption = Language.Translate(32971), /*Data Final:*/
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false
            };

            // Refresh rewrites both time values from the dates before every query, so these first
            // values are never the ones sent.
            _initialTime = new ReportParameter<DateTime>() { ParamHolder = "@initialTime", ParamValue = _initialDate.Value.ToString("HH:mm:ss"), Dynamic = false };
            _finalTime = new ReportParameter<DateTime>() { ParamHolder = "@finalTime", ParamValue = _finalDate.Value.ToString("HH:mm:ss"), Dynamic = false };


            // The three modes are General (one row per date and hour with terminal 0), By Terminal
            // (filtered to the terminal picked in _terminal) and All Terminals (one row per date,
            // hour and terminal).
            _terminalFilterType = new ReportParameterList<int>
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(32994),/*Terminais*/
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(terminalFilterType_General, Language.Translate(32995)), /*Geral*/
                    new KeyValuePair<int, string>(terminalFilterType_ByTerminal, Language.Translate(32996)), /*Por Terminal*/
                    new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997)) /*Todos os Terminais*/
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            _terminalFilterType.SelectionChanged += terminalFilterTypeSelectionChanged;

            // Defaults to key 1 and lists the terminals in GlobalVars when the report is built. It
            // is shown only in By Terminal mode.
            _terminal = new ReportParameterList<int>
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate(32998),/*Terminal*/
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = 1,
                Dynamic = false,
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = populateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            _extraParams = new List<ReportParameter> { _initialTime, _finalTime };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>
                {
                    (ReportParameter)_initialDate,
                    (ReportParameter)_finalDate,
                    _anualTotals,
                    _monthlyTotals
                }
            });

            // Kept in a field so both terminal parameters sit side by side in one horizontal
            // group.
            _viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);
            ParameterGroups.Add(_viewBy);

            // The handlers are called directly with null arguments, which they ignore. The first
            // sets the monthly date range for the current month and year, and the second sets the
            // terminal list's visibility and terminalFilterSelected.
            this.anualTotalsTypeSelectionChanged(null, null);
            this.terminalFilterTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// This stores the filter mode that GetQuery reads. The mode only changes through this
        /// handler, which the setup calls once so the default mode applies before any selection.
        /// </summary>
        void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            // A value outside the three codes matches no case and leaves the visibility and the
            // stored mode as they were.
            switch (_terminalFilterType.Value)
            {
                case terminalFilterType_General:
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

        void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Only key 1 turns taxes on. GetQuery reads this flag on the next refresh.
            this._withTaxes = _taxes.Value == 1;
        }

        void totalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Each mode shows its own selectors and resets both dates, so switching modes always
            // discards the previous range.
            if (_totals.Value == 1)
            {
                _monthlyTotals.IsVisible = true;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                // DaysInMonth gives the last day, so February in a leap year runs from day 1 to
                // day 29.
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else if (_totals.Value == 2)
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                // Annual mode covers the whole selected year, from the first of January to the
                // thirty-first of December.
                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
            else
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;
                // Custom mode starts from the current calendar year whatever year is selected, and
                // the user then edits the now visible dates.
                _initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1);
                _finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
            }
        }

        void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Does not check _totals. The month selector is visible only in monthly mode, where
            // this recomputes that month's range from the selected year.
            _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
            _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
        }

        void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Any mode other than monthly, custom included, takes the whole selected year.
            if (_totals.Value == 1)
            {
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else
            {
                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
        }        

        public override string Name
        {
            get { return Language.Translate(32968); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override void Refresh()
        {
            // The dates are sent as yyyy-MM-dd strings. The SQL wraps both sides in date(), so
            // only the day part decides the range and both ends are inclusive.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialTime.ParamValue = _initialDate.Value.ToString("HH:mm:ss");
            _finalTime.ParamValue = _finalDate.Value.ToString("HH:mm:ss");

            // GetQuery is called here, so the tax and terminal choices current at refresh time
            // shape the SQL text.
            DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);

            // A null table leaves the previous _values in place, yet the event below is still
            // raised.
            if (dt != null)
            {
                // The cast holds because GetValuesFromDataTable builds a List<TotalPerHourData>.
                _values = (List<TotalPerHourData>)GetValuesFromDataTable(dt);
            }

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get { return typeof(TotalPerHourData); }
        }

        public override ReportQuery GetQuery()
        {
            // Every round() in the generated SQL uses the global currency's decimal places.
            int decimalPlaces = GlobalVars.GlobalCurrency.DecimalPlaces;
            // Net line value plus its share of the payment division discount, in converted
            // currency. With rate 1, TotalNetAmount 10, TotalIncome 20, discount 5 and 2 places,
            // this gives 10 + 1.00 = 11.00.
            string sumDiscountsCL1TotalWithoutTax = string.Format(" (db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, {0}))) ", decimalPlaces);
            // When taxes are excluded this is the same text as the net version, so the Total and
            // TotalWithoutTaxes columns come out equal.
            string sumDiscountsCL1TotalWithTax = _withTaxes ? string.Format(" (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {0}))) ", decimalPlaces) : sumDiscountsCL1TotalWithoutTax;
            // Unit cost is the average or the last cost price depending on the flag, and it is
            // multiplied by quantity in the Cost column.
            string queryCostValue = FlagSettingsManager.HasFlag(AdvancedFlags.UseAverageCost) ? "db.CurrencyRate * db.AverageCostPrice" : "db.CurrencyRate * db.LastCostPrice";

            string sumDiscountsCL1PartialFunction = string.Empty;

            //incluir taxas - IA
            if (_withTaxes)
            {
                // The line discount is list price times quantity minus the amount charged, taking
                // the tax-included price as is or adding tax to the net price. A tax-included
                // price of 12.30 with quantity 2 and TotalAmount 22.00 gives 24.60 - 22.00 = 2.60.
                sumDiscountsCL1PartialFunction = @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), {0})
                                      END";
            }
            else //incluir taxas - OA
            {
                // The same discount on net values: a tax-included price has its tax removed before
                // the charged net amount is subtracted.
                sumDiscountsCL1PartialFunction = @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                      END";
            }

            // The payment division share of the line total. Without taxes it is divided by 1 +
            // TaxValue/100, so Total 123, discount 10 and TaxValue 23 give 12.3 / 1.23 = 10.
            string sumDiscountsSL1 = _withTaxes ? "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";

            // This must run before the text is inserted as {4}, because string.Format does not
            // format its arguments again, so a {0} left in the inserted text would stay literal.
            sumDiscountsCL1PartialFunction = string.Format(sumDiscountsCL1PartialFunction, decimalPlaces);


            // Only By Terminal mode adds a condition. It puts _terminal's placeholder name, not a
            // number, into the SQL.
            string filterByTerminal = terminalFilterSelected == terminalFilterType_ByTerminal ? " and db.Terminal = " + _terminal.ParamHolder + " " : " ";
            // All Terminals adds the terminal to the grouping, which splits each date and hour
            // into one row per terminal.
            string filterByTerminalGroup = terminalFilterSelected == terminalFilterType_AllTerminals ? " , db.Terminal " : " ";
            // General selects a constant 0, so every row's Terminal is 0. In By Terminal mode the
            // rows are limited to one terminal, so the ungrouped column holds that terminal.
            string filterByTerminalSel = terminalFilterSelected == terminalFilterType_General ? " 0 " : " db.Terminal ";


            ReportQuery query = new ReportQuery();
            // The select order fixes the column indexes read in GetValuesFromDataTable: date,
            // hour, quantity, discounts, total, cost, currency, terminal and the net total. Flow 1
            // adds a line and flow 2 subtracts it. Quantity and cost count only lines with
            // ItemType 15 or a ParentGuid equal to {1}. {8} inserts ReportQuery.WHERE_CLAUSE where
            // the filter belongs, and WhereClause is set separately below.
            query.Sql = string.Format(@"select
                            date(db.CloseDate) as DateClose,
                            hour(db.CloseDate) as HourClose,
                            sum(case
                                when xconfigdocumentstypes.Cashierflow = 1 and (db.ItemType = 15 || db.ParentGuid = '{1}') then db.Quantity
                                when xconfigdocumentstypes.Cashierflow = 2 and (db.ItemType = 15 || db.ParentGuid = '{1}') then -db.Quantity
                                else 0
                            end) as Quantity,
                            sum(case                                
                                    when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                                    when xconfigdocumentstypes.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '{1}')) then round({4} - round({5}, {0}), {0})
                                    when xconfigdocumentstypes.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '{1}')) then {4}
                                    when xconfigdocumentstypes.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '{1}')) then -round({4} - round({5}, {0}), {0})
                                    when xconfigdocumentstypes.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '{1}')) then -{4}
                                else 0
                            end) as TotalDiscounts,
                            sum(case
                                when xconfigdocumentstypes.Cashierflow = 1 then {2}
                                when xconfigdocumentstypes.Cashierflow = 2 then -{2}
                                else 0
                            end) as Total,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '{1}') then {3} * db.Quantity
                                    when xconfigdocumentstypes.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '{1}') then {3} * -db.Quantity
                                    else 0.000
                                end) as Cost,
                            db.CurrencyId,
                            {6},
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then {9}
                                    when xconfigdocumentstypes.CashierFlow = 2 then -1 * {9}
                                    else 0.000
                                end) AS TotalWithoutTaxes
                        from 
                            documentsbodys as db
                                inner join
                            documentsheaders as dh ON dh.Guid = db.DocumentGuid
                                inner join
                            xconfigdocumentstypes on xconfigdocumentstypes.Id = db.DocumentTypeId
                                left join
                            items on items.KeyId = db.ItemKeyId
                        {8}
                        group by DateClose, HourClose {7}
                        order by DateClose;", decimalPlaces, Guid.Empty.ToString(), sumDiscountsCL1TotalWithTax, queryCostValue, sumDiscountsCL1PartialFunction, sumDiscountsSL1, filterByTerminalSel, filterByTerminalGroup, ReportQuery.WHERE_CLAUSE, sumDiscountsCL1TotalWithoutTax);


            // Besides the date range and terminal filter, this excludes item key 9000, keeps only
            // document type 0 with a non-zero flow and requires InformativeTax 0. That comparison
            // is not true for a body line with no matching item, so the left join drops such lines
            // as well.
            query.WhereClause = @"where db.ItemKeyId <> '9000' and
							        xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.Cashierflow <> 0
                                        and
                                    items.InformativeTax = 0
							        	and
                    		        date(db.CloseDate) >= date(" + _initialDate.ParamHolder + @")
                                        and
                                    date(db.CloseDate) <= date(" + _finalDate.ParamHolder + ") " + filterByTerminal;

            query.DataTableName = "TotalPerHourReport";

            return query;
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // The list is sized from the row count. Each row yields exactly one object, in the
            // SQL's date order.
            List<TotalPerHourData> valuesList = new List<TotalPerHourData>(dataTable.Rows.Count);            
            decimal auxProf = 0.0M;

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow dr = dataTable.Rows[i];

                TotalPerHourData trd = new TotalPerHourData();
                // Columns are read by position. A null cell leaves that property at its default.
                if (!dr.IsNull(0))
                    trd.Date = Convert.ToDateTime(dr[0]);
                if (!dr.IsNull(1))
                    trd.Hour = Convert.ToInt32(dr[1]);
                if (!dr.IsNull(2))
                    trd.Qnt = Convert.ToDecimal(dr[2]);

                if (!dr.IsNull(3))
                    trd.TotalDiscounts= Convert.ToDecimal(dr[3]);                
                if (!dr.IsNull(4))
                    trd.Total = Convert.ToDecimal(dr[4]);
                if (!dr.IsNull(5))
                    trd.Cost = Convert.ToDecimal(dr[5]);
                if (!dr.IsNull(6))
                    trd.CurrencyId = Convert.ToInt32(dr[6]);
                if (!dr.IsNull(7))
                    trd.Terminal = Convert.ToInt32(dr[7]);
                // Column 8 is TotalWithoutTaxes, the base that profit is measured against.
                if (!dr.IsNull(8))
                    auxProf = Convert.ToDecimal(dr[8]);

                // Profit is the net total minus cost. With 100 net, 60 cost and a Total of 123,
                // profit is 40, the cost margin is 66.67 and the sales margin is 40 / 123 * 100 =
                // 32.52.
                trd.Profit = auxProf - trd.Cost;
                // The zero checks skip the division, so a row with no cost or no total keeps a
                // margin of 0.
                if (trd.Cost != 0)
                    trd.CostMargin = trd.Profit / trd.Cost * 100;
                if (trd.Total != 0)
                    trd.SalesMargin = trd.Profit / trd.Total * 100;

                valuesList.Add(trd);
            }

            return valuesList;
        }

        public override void SetValues(IList values)
        {
            // Replaces the list outright. A list that is not a List<TotalPerHourData> makes the
            // cast throw InvalidCastException.
            _values = (List<TotalPerHourData>)values;
        }

        public override string ReportGuid
        {
            get { return "77B07648-8583-4E15-A18A-12C4E7181991"; }
        }
    }    
}
