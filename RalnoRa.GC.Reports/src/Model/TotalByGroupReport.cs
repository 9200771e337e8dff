/*
 * Builds an item-group totals report for one document type, which each subclass passes to the
 * constructor. The constructor builds parameter groups for tax mode, period mode, year, month,
 * date range and terminal filter, and subscribes handlers that keep the hidden date range and the
 * visibility of each control in step with the user's choices. The handlers also set _withTaxes and
 * terminalFilterSelected, which GetQuery reads, so the SQL text depends on the last selections.
 * Refresh turns the dates into parameter strings and runs GetQuery through ReportDataProvider. It
 * then maps the returned rows by column position in GetValuesFromDataTable, which also derives
 * profit and margins. For goods receiving notes the query negates several sums and the constructor
 * removes the credit, debit, cost, profit and margin columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// The parameterless constructor passes (EDocumentType)(-1), so its WHERE clause compares
    /// DocType.DocumentType with -1.
    /// </summary>
    [ClassTranslation(31220)]
    [ReportDataType(typeof(TotalByGroupData))]
    public abstract class TotalByGroupReport : ReportBase
    {
        #region Constants
        /// <summary>
        /// Modes of the terminal filter. In GetQuery, 1 selects a constant 0 as terminal, 2 adds a
        /// condition on the chosen terminal, and 3 groups the rows per terminal.
        /// </summary>
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

        #endregion

        #region Fields

        /// <summary>
        /// Written into the WHERE clause as an int. GoodsReceivingNote also adds sign prefixes in
        /// GetQuery and removes columns in the constructor.
        /// </summary>
        private readonly EDocumentType _docType;
        /// <summary>
        /// Period controls: _totals picks month (1), year (2) or custom range (3), and _anualTotals
        /// and _monthlyTotals feed the date range through the selection handlers.
        /// </summary>
        private ReportParameterList<int> _taxes;
        private ReportParameterList<int> _totals;
        private ReportParameterList<int> _anualTotals;
        private ReportParameterList<int> _monthlyTotals;
        /// <summary>
        /// These are hidden except in custom-range mode, but the handlers keep them set in every
        /// mode. Their ParamHolder names are what the WHERE clause filters on.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;

        /// <summary>
        /// These are not in any parameter group. They reach ExecuteQuery only through _extraParams,
        /// and Refresh recomputes their values from the date parameters.
        /// </summary>
        private ReportParameter<DateTime> _initialTime;
        private ReportParameter<DateTime> _finalTime;
        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Read by GetQuery to build the terminal SELECT, WHERE and GROUP BY fragments.
        /// </summary>
        private int terminalFilterSelected;
        private ReportParameterList<int> _terminal;
        private ReportParameterGroup _viewBy;
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Starts as an empty list, so Values has a list before the first Refresh.
        /// </summary>
        private List<TotalByGroupData> _values = new List<TotalByGroupData>();
        private List<ReportParameter> _extraParams;
        /// <summary>
        /// Defaults to false, which matches the _taxes default of 0, because the taxes handler is
        /// not run during setup.
        /// </summary>
        private bool _withTaxes;

        #endregion

        #region ctor
        /// <summary>
        /// SetupParams runs first, and only then are the columns read from TotalByGroupData.
        /// </summary>
        public TotalByGroupReport(EDocumentType docType)
        {
            _docType = docType;
            SetupParams();
            _columns = Utils.Extensions.GetColumns(typeof(TotalByGroupData));
            if (_docType == EDocumentType.GoodsReceivingNote)
            {
                List<string> columnsIdToRemove = new List<string>() { "TotalCredit", "TotalDebit", "Profit", "Cost", "CostMargin", "SalesMargin" };
                // Walks backwards so that RemoveAt does not shift entries that have not been
                // checked yet.
                for (int index = _columns.Count - 1; index >= 0; index--)
                {
                    if (columnsIdToRemove.Contains(_columns[index].FieldName))
                        _columns.RemoveAt(index);
                }
            }
        }
        public TotalByGroupReport() : this((EDocumentType)(-1)) { }
        #endregion

        /// <summary>
        /// Adds three parameter groups in display order: tax and period type, then dates, then
        /// terminal view. It ends by running two handlers so their defaults take effect.
        /// </summary>
        private void SetupParams()
        {
            // 1 means totals with taxes and 0 without. Only TaxesTypeSelectionChanged turns this
            // value into _withTaxes.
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
                                        new KeyValuePair<int, string>(1, Language.Translate(32986)),
                                        new KeyValuePair<int, string>(0, Language.Translate(32987))
                                    }
            };

            _taxes.SelectionChanged += TaxesTypeSelectionChanged;

            // The three entries match the branches of TotalsTypeSelectionChanged: 1 monthly, 2
            // yearly, anything else custom range.
            _totals = new ReportParameterList<int>
            {
                Name = "Totais",
                Description = "",
                Caption = Language.Translate(32979),
                ParamHolder = "@totals",
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                                    {
                                        new KeyValuePair<int, string>(1, Language.Translate(32980)),
                                        new KeyValuePair<int, string>(2, Language.Translate(32981)),
                                        new KeyValuePair<int, string>(3, Language.Translate(32982))
                                    }
            };

            _totals.SelectionChanged += TotalsTypeSelectionChanged;

            // Keys are month numbers 1 to 12, and the default is the current month.
            _monthlyTotals = new ReportParameterList<int>
            {
                Name = "Month",
                Description = Language.Translate(32983),
                Caption = Language.Translate(32984),
                ParamHolder = "@month",
                ValueList = PopulateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false
            };

            _monthlyTotals.SelectionChanged += MonthlyTotalsTypeSelectionChanged;

            // Offers the current year and the ten years before it, and defaults to the current
            // year.
            _anualTotals = new ReportParameterList<int>
            {
                Name = "AnualTotals",
                Description = "",
                Caption = Language.Translate(32985),
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = PopulateLastXYears(10)
            };

            _anualTotals.SelectionChanged += AnualTotalsTypeSelectionChanged;

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>() { _taxes, _totals }
            });

            // Starts as the whole current year. The handler call at the end of setup overwrites it
            // with the current month's range.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false
            };

            // The time strings are taken from the date values at setup and formatted again on each
            // Refresh.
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

            // A list box with three modes. Its handler shows _terminal only for mode 2.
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
                                        new KeyValuePair<int, string>(terminalFilterType_General, Language.Translate(32995)),
                                        new KeyValuePair<int, string>(terminalFilterType_ByTerminal, Language.Translate(32996)),
                                        new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997))
                                    },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            _terminalFilterType.SelectionChanged += TerminalFilterTypeSelectionChanged;

            // Lists the terminals held in GlobalVars when the report is built, and defaults to key
            // 1.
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
                ValueList = PopulateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            // Passed to ExecuteQuery apart from ParameterGroups, so they never appear as controls.
            _extraParams = new List<ReportParameter>(2) { _initialTime, _finalTime };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialDate,
                    _finalDate,
                    _anualTotals,
                    _monthlyTotals
                }
            });

            // The terminal mode and the terminal list sit side by side in this horizontal group.
            _viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(2),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);
            ParameterGroups.Add(_viewBy);

            // Both handlers ignore their arguments, so nulls are accepted here. With _totals at 1,
            // the year handler sets the range to the first and last day of the current month.
            AnualTotalsTypeSelectionChanged(null, null);
            TerminalFilterTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// terminalFilterSelected only changes through this handler, which the setup calls once so
        /// the default mode applies before the user picks an option.
        /// </summary>
        private void TerminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            // A value outside 1 to 3 leaves both _terminal visibility and terminalFilterSelected
            // unchanged.
            switch (_terminalFilterType.Value)
            {
                case (terminalFilterType_General):
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_General;
                    break;
                case (terminalFilterType_ByTerminal):
                    _terminal.IsVisible = true;
                    terminalFilterSelected = terminalFilterType_ByTerminal;
                    break;
                case (terminalFilterType_AllTerminals):
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_AllTerminals;
                    break;
            }
        }

        private void TaxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Any value other than 1 means without taxes.
            _withTaxes = _taxes.Value == 1;
        }

        private void TotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Mode 1 shows both pickers and sets the range to the chosen month. Mode 2 hides the
            // month and uses the whole chosen year. Any other value shows the free date fields.
            if (_totals.Value == 1)
            {

                _monthlyTotals.IsVisible = true;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;

                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                // DaysInMonth gives the last day, so month 2 of a leap year spans day 1 to day 29.
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else if (_totals.Value == 2)
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;

                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
            else
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;

                // Switching to custom range resets the fields to the whole current year instead of
                // keeping the previous range.
                _initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1);
                _finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
            }
        }
        private void MonthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Uses the month range without checking _totals.
            _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
            _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
        }

        private void AnualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Mode 1 gives the chosen month of the chosen year. Every other mode, including custom
            // range, gives the whole chosen year.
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

        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }

        /// <summary>
        /// Each key is the terminal Id, and the text is the Id followed by the description in
        /// brackets, so terminal 3 described as Bar shows as "3 [Bar]".
        /// </summary>
        public List<KeyValuePair<int, string>> PopulateTerminal()
        {
            List<KeyValuePair<int, string>> terminalValueList = new List<KeyValuePair<int, string>>();

            foreach (TerminalIdentification terminal in GlobalVars.GlobalListTerminals)
            {
                terminalValueList.Add(new KeyValuePair<int, string>(terminal.Id, terminal.Id + " [" + terminal.Description + "]"));
            }

            return terminalValueList;
        }

        public List<KeyValuePair<int, string>> PopulateMonthNames()
        {
            List<KeyValuePair<int, string>> renachValueList = new List<KeyValuePair<int, string>>();

            // DateTimeFormat.MonthNames holds 13 entries, so the loop takes only the first 12 and
            // gives them keys 1 to 12 in the current UI culture.
            for (int i = 0; i <= 11; i++)
            {
                renachValueList.Add(new KeyValuePair<int, string>(i + 1, System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i] ?? ""));
            }

            return renachValueList;
        }

        public List<KeyValuePair<int, string>> PopulateLastXYears(int years)
        {
            List<KeyValuePair<int, string>> renachValueList = new List<KeyValuePair<int, string>>();

            // The loop bound is inclusive, so the list has years + 1 entries: 10 gives the current
            // year down to ten years earlier.
            for (int i = 0; i <= years; i++)
            {
                renachValueList.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }

            return renachValueList;
        }

        public override string Name
        {
            get { return Language.Translate(31220); }
        }


        public override IList Values
        {
            get { return _values; }
        }

        public override void Refresh()
        {
            // The query compares DATE() values, so only the date part is sent here. The time part
            // goes through _initialTime and _finalTime.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            _initialTime.ParamValue = _initialDate.Value.ToString("HH:mm:ss");
            _finalTime.ParamValue = _finalDate.Value.ToString("HH:mm:ss");

            // GetQuery is called on every refresh, so changes to the tax or terminal mode apply to
            // the next run.
            DataTable table = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);

            // A null table keeps the previous values, and ReportRefreshed is raised in either
            // case.
            if (table != null)
                _values = (List<TotalByGroupData>)GetValuesFromDataTable(table);

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }
        public override Type ValuesType
        {
            get { return typeof(TotalByGroupData); }
        }
        /// <summary>
        /// Builds the SQL from string fragments chosen by the document type, _withTaxes, the cost
        /// flag and terminalFilterSelected.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // For goods receiving notes this "-" is placed before the Qnt and Cost sums and before
            // each discount Round, which negates them.
            string reverseValuesOnRefund = string.Empty;
            if (_docType == EDocumentType.GoodsReceivingNote)
                reverseValuesOnRefund = "-";

            // Every round() call in the query uses the global currency's number of decimal places.
            int decimalPlaces = GlobalVars.GlobalCurrency.DecimalPlaces;
            //Sempre que o PaymentDivisionDiscount <= 0 o total do body está com desconto
            string totalamountExtentedWithCurrency = string.Format(" (db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, {0}))) ", decimalPlaces);

            string totalAmountWithCurrency;
            if (_withTaxes)
                totalAmountWithCurrency = string.Format(" (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {0}))) ", decimalPlaces);
            else
                totalAmountWithCurrency = totalamountExtentedWithCurrency;


            // The AverageCost flag chooses between average and last cost price, and both are
            // converted with CurrencyRate.
            string costPrice = FlagSettingsManager.HasFlag<AdvancedFlags>(AdvancedFlags.AverageCost) ? "db.CurrencyRate * db.AverageCostPrice" : "db.CurrencyRate * db.LastCostPrice";

            string totalDiscounts = string.Empty;
            // Computes the line discount as list value minus amount charged, in the chosen tax
            // basis. The CASE picks retail or net price depending on whether the header's prices
            // already include tax.
            if (_withTaxes)
            {
                totalDiscounts = string.Format(@"CASE
                                            WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                    {0}Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), {1})
                                            ELSE
                                                    {2}Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), {3})
                                      END", reverseValuesOnRefund, decimalPlaces, reverseValuesOnRefund, decimalPlaces);
            }
            else
            {
                totalDiscounts = string.Format(@"CASE
                                            WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                    {0}Round((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), {1})
                                            ELSE
                                                    {2}Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), {3})
                                      END", reverseValuesOnRefund, decimalPlaces, reverseValuesOnRefund, decimalPlaces);
            }

            // Without taxes, the payment-division share is divided by 1 plus the tax rate. A Total
            // of 121 at 10 percent with 21 percent tax gives 12.1 / 1.21 = 10.
            string totalWithoutTaxes = _withTaxes ? "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";

            totalDiscounts = string.Format(totalDiscounts, decimalPlaces);

            // Mode 2 filters on the @terminals parameter, mode 3 adds terminal to GROUP BY, and
            // mode 1 returns 0 as the terminal so all terminals merge per group.
            string whereTerminal = terminalFilterSelected == terminalFilterType_ByTerminal ? " AND db.TERMINAL = " + _terminal.ParamHolder : "";
            string groupByterminal = terminalFilterSelected == terminalFilterType_AllTerminals ? " , db.terminal " : " ";
            string selectTerminal = terminalFilterSelected == terminalFilterType_General ? " 0 AS Terminal " : " db.Terminal ";

            // The SELECT column order must stay as GetValuesFromDataTable reads it: group id,
            // description, Qnt, TotalDiscounts, TotalCredit, TotalDebit, Total, Cost, CurrencyId,
            // Terminal, TotalWithoutTaxes. CashierFlow 1 adds and 2 subtracts. Quantity and cost
            // count only lines with ItemType 15 or an all-zero ParentGuid. A discount equal to a
            // positive PaymentDivisionDiscount counts as 0.
            ReportQuery query = new ReportQuery()
            {
                Sql =
                    string.Format(@"Select 
                            db.ItemGroupId,
                            ItemsGroups.Description,
                            {0} sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * db.Quantity
                                    else 0.000
                                end) as Qnt,
                             sum(case
                                    when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then round({1} - round({2}, {3}), {4})
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then {5}
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -round({6} - round({7}, {8}), {9})
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then - {10}
                                    else 0.000
                                end) AS TotalDiscounts,
                             sum(case
                                when DocType.CashierFlow = 1 then {11}
                                else 0.000
                                end) AS TotalCredit,
                                sum(case
                                when DocType.CashierFlow = 2 then {12}
                                else 0.000
                                end) AS TotalDebit,
                             sum(case
                                    when DocType.CashierFlow = 1 then {13}
                                    when DocType.CashierFlow = 2 then -1 * {14}
                                    else 0.000
                                end) AS Total,
                            {15}  sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then {16} * db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then {17} * -db.Quantity
                                    else 0.000
                                end) as Cost,
                                        db.CurrencyId,{18},
                                        sum(case
                                                when DocType.CashierFlow = 1 then  {19}
                                                when DocType.CashierFlow = 2 then -1 * {20}
                                                else 0.000
                                            end) AS TotalWithoutTaxes
                    	FROM documentsbodys as db
                                inner join
                            documentsheaders as dh ON dh.Guid = db.DocumentGuid
                                inner join 
                            items on db.ItemKeyId = items.KeyId
                                LEFT JOIN 
                            ItemsGroups ON db.ItemGroupId = ItemsGroups.Id
                    	left join xconfigdocumentstypes DocType
                    		ON DocType.Id = db.DocumentTypeId {21}
                        GROUP BY db.ItemGroupId{22}
                        ORDER BY DATE(db.CloseDate)", reverseValuesOnRefund, totalDiscounts, totalWithoutTaxes, decimalPlaces, decimalPlaces, totalDiscounts, totalDiscounts, totalWithoutTaxes, decimalPlaces, decimalPlaces, totalDiscounts, totalAmountWithCurrency, totalAmountWithCurrency, totalAmountWithCurrency, totalAmountWithCurrency, reverseValuesOnRefund, costPrice, costPrice, selectTerminal, totalamountExtentedWithCurrency, totalamountExtentedWithCurrency, ReportQuery.WHERE_CLAUSE, groupByterminal),
                WhereClause =
                    string.Format(@"WHERE db.ItemKeyId <> '='
                                AND db.ItemKeyId <> '9000'
                                AND db.ItemGroupId <> 0 AND items.InformativeTax = 0
                                AND DocType.DocumentType = {0} AND DocType.CashierFlow <> 0 
                                AND (DATE( db.CloseDate ) >= DATE({1})
                                AND DATE( db.CloseDate ) <= DATE({2}) {3})", (int)_docType, _initialDate.ParamHolder, _finalDate.ParamHolder, whereTerminal),
                DataTableName = "TotalPerDayReport"
            };

            // The WHERE text leaves out item keys '=' and '9000', group 0, informative-tax items
            // and CashierFlow 0. It keeps closing dates in the inclusive range.
            return query;
        }


        /// <summary>
        /// Holds the columns built in the constructor, without the removed ones for goods receiving
        /// notes.
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Columns are read by position, so their order must match the SELECT. Any exception stops
        /// the read and is passed on to the caller.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<TotalByGroupData> values = new List<TotalByGroupData>(dataTable.Rows.Count);

            // Declared outside the loop, so it is not reset between rows, and a null in column 10
            // keeps the previous row's value.
            decimal rawTotalFromDB = 0;

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];

                    TotalByGroupData total = new TotalByGroupData();

                    // Null cells leave the property at its default value.
                    if (!row.IsNull(0))
                        total.GroupId = Convert.ToInt32(row[0]);

                    if (!row.IsNull(1))
                        total.GroupDescription = (string)row[1];

                    if (!row.IsNull(2))
                        total.Qnt = Convert.ToDecimal(row[2]);

                    if (!row.IsNull(3))
                        total.TotalDiscounts = Convert.ToDecimal(row[3]);

                    if (!row.IsNull(4))
                        total.TotalCredit = Convert.ToDecimal(row[4]);

                    if (!row.IsNull(5))
                        total.TotalDebit = Convert.ToDecimal(row[5]);

                    if (!row.IsNull(6))
                        total.Total = Convert.ToDecimal(row[6]);

                    if (!row.IsNull(7))
                        total.Cost = Convert.ToDecimal(row[7]);

                    if (!row.IsNull(8))
                        total.CurrencyId = Convert.ToInt32(row[8]);

                    if (!row.IsNull(9))
                        total.Terminal = Convert.ToInt32(row[9]);

                    if (!row.IsNull(10))
                        rawTotalFromDB = Convert.ToDecimal(row[10]);

                    // Profit is TotalWithoutTaxes minus Cost. With 150 and 100, profit is 50 and
                    // the cost margin is 50 percent, and with a Total of 200 the sales margin is
                    // 25 percent.
                    total.Profit = rawTotalFromDB - total.Cost;

                    // A zero cost or zero total skips its margin, which avoids dividing by zero
                    // and leaves the margin at its default.
                    if (total.Cost != 0)
                        total.CostMargin = (total.Profit / total.Cost) * 100;

                    if (total.Total != 0)
                        total.SalesMargin = (total.Profit / total.Total) * 100;

                    if (total.GroupId != 0)
                    {
                        // Finds the group in the global item group list. With no match, ItemGroup
                        // is left unset.
                        ItemGroupBE grp = GlobalVars.GlobalListItemGroups.Find(x => x.Id == total.GroupId);

                        if (grp != null)
                            total.ItemGroup = grp;
                    }

                    values.Add(total);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return values;
        }

        public override void SetValues(IList values)
        {
            // A list that is not a List<TotalByGroupData> makes this cast throw
            // InvalidCastException.
            _values = (List<TotalByGroupData>)values;
        }
    }
}
