/*
 * Builds a sales-totals report grouped by terminal or by shop. The user can choose how taxes are
 * handled and whether totals cover a month, a year or a free period. SetupParams creates the
 * parameters, wires their SelectionChanged handlers and registers them in ParameterGroups. The
 * handlers keep _initialDate and _finalDate in step with the chosen month, year or period. Refresh
 * turns those dates into parameter strings, runs the SQL from GetQuery through ReportDataProvider,
 * and maps the rows with GetValuesFromDataTable into TotalByTerminalData items with derived profit
 * and margins. _withTaxes decides which amount expressions GetQuery emits.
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

namespace RalnoRa.GC.Reports.Model {
    /// <summary>
    /// Name returns the same translation key 31223, so the class label and the report name match.
    /// </summary>
    [ClassTranslation(31223)]
    [ReportDataType(typeof(TotalByTerminalData))]

    public class TotalByTerminalReport : ReportBase {
        #region Fields
        /// <summary>
        /// Starts empty so Values is never null before the first Refresh. Refresh and SetValues
        /// replace the list as a whole.
        /// </summary>
        private List<TotalByTerminalData> _values = new List<TotalByTerminalData>();
        private ReportParameterList<int> _groupType;
        private ReportParameterList<int> _taxes;
        private ReportParameterList<int> _totals;
        private ReportParameterList<int> _anualTotals;
        private ReportParameterList<int> _monthlyTotals;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<DateTime> _initialTime;
        private ReportParameter<DateTime> _finalTime;
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// The time parameters are kept out of ParameterGroups, so the user never sees them.
        /// Refresh hands them to the query as a separate list.
        /// </summary>
        private List<ReportParameter> _extraParams;
        /// <summary>
        /// Starts false, which matches the initial _taxes value of 0. Only
        /// taxesTypeSelectionChanged changes it.
        /// </summary>
        private bool _withTaxes;
        #endregion

        #region Constructors
        public TotalByTerminalReport() {
            SetupParams();
            // TranslateColunms later relabels the "Terminal" entry of this collection, so that
            // column has to be present in TotalByTerminalData.
            _columns = Extensions.GetColumns(typeof(TotalByTerminalData));
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        private void SetupParams() {
            // Value 0 groups by dh.Terminal and 1 by dh.idShop. It has no ParamHolder: it only
            // shapes the SQL text in GetQuery and the caption of the Terminal column.
            _groupType = new ReportParameterList<int> {
                Name = "groupType",
                Description = "",
                Caption = Language.Translate(45804),
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>> {
                                    new KeyValuePair<int, string>(0, Language.Translate(4029)),           // TERMINAL
                                    new KeyValuePair<int, string>(1, Language.Translate(6012))               // LOJA
                }
            };

            // Choosing value 1 makes _withTaxes true through taxesTypeSelectionChanged, which
            // switches GetQuery to tax-inclusive amounts.
            _taxes = new ReportParameterList<int> {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>> {
                                    new KeyValuePair<int,string>(1,Language.Translate(32986)),    // Com impostos
                                    new KeyValuePair<int,string>(0,Language.Translate(32987))     // Sem impostos
                                    }
            };

            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // The values 1, 2 and 3 select the branches of totalsTypeSelectionChanged, and
            // anualTotalsTypeSelectionChanged checks for 1. The default of 1 starts the report in
            // monthly mode.
            _totals = new ReportParameterList<int> {
                Name = "Totais",
                Description = "",
                Caption = Language.Translate(32979),
                ParamHolder = "@totals",
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>> {
                                    new KeyValuePair<int,string>(1,Language.Translate(32980)),    // Visualizar totais mensais
                                    new KeyValuePair<int,string>(2,Language.Translate(32981)),    // Visualizar totais anuais
                                    new KeyValuePair<int,string>(3,Language.Translate(32982))     // Visualizar totais por período
                }
            };

            _totals.SelectionChanged += totalsTypeSelectionChanged;

            // Keys are month numbers 1 to 12, while MonthNames is zero-based, so each index is the
            // key minus one. Names follow the current UI culture, and the current month is the
            // default.
            _monthlyTotals = new ReportParameterList<int> {
                Name = "Month",
                Description = Language.Translate(32983),
                Caption = Language.Translate(32984),
                ParamHolder = "@month",
                ValueList = new List<KeyValuePair<int, string>> {
                                    new KeyValuePair<int,string>(1,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[0]),    // Jan
                                    new KeyValuePair<int,string>(2,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[1]),    // Fev
                                    new KeyValuePair<int,string>(3,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[2]),    // Mar
                                    new KeyValuePair<int,string>(4,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[3]),    // Abr
                                    new KeyValuePair<int,string>(5,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[4]),    // Mai
                                    new KeyValuePair<int,string>(6,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[5]),    // Jun
                                    new KeyValuePair<int,string>(7,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[6]),    // Jul
                                    new KeyValuePair<int,string>(8,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[7]),    // Ago
                                    new KeyValuePair<int,string>(9,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[8]),    // Set
                                    new KeyValuePair<int,string>(10,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[9]),   // Out
                                    new KeyValuePair<int,string>(11,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[10]),  // Nov
                                    new KeyValuePair<int,string>(12,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[11])   // Dez
                                    },
                Value = DateTime.Today.Month,
                Dynamic = false
            };
            _monthlyTotals.SelectionChanged += monthlyTotalsTypeSelectionChanged;

            // Offers eleven choices: the current year and the ten before it, with the current year
            // as the default. The key is the year number itself and feeds the date construction
            // directly.
            _anualTotals = new ReportParameterList<int> {
                Name = "AnualTotals",
                Description = "",
                Caption = Language.Translate(32985),
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList =
                    new List<KeyValuePair<int, string>> {
                        new KeyValuePair<int, string>(DateTime.Now.Year, DateTime.Now.Year.ToString()),
                        new KeyValuePair<int, string>(DateTime.Now.Year - 1, (DateTime.Now.Year - 1).ToString()),
                        new KeyValuePair<int, string>(DateTime.Now.Year - 2, (DateTime.Now.Year - 2).ToString()),
                        new KeyValuePair<int, string>(DateTime.Now.Year - 3, (DateTime.Now.Year - 3).ToString()),
                        new KeyValuePair<int, string>(DateTime.Now.Year - 4, (DateTime.Now.Year - 4).ToString()),
                        new KeyValuePair<int, string>(DateTime.Now.Year - 5, (DateTime.Now.Year - 5).ToString()),
                        new KeyValuePair<int, string>(DateTime.Now.Year - 6, (DateTime.Now.Year - 6).ToString()),
                        new KeyValuePair<int, string>(DateTime.Now.Year - 7, (DateTime.Now.Year - 7).ToString()),
                        new KeyValuePair<int, string>(DateTime.Now.Year - 8, (DateTime.Now.Year - 8).ToString()),
                        new KeyValuePair<int, string>(DateTime.Now.Year - 9, (DateTime.Now.Year - 9).ToString()),
                        new KeyValuePair<int, string>(DateTime.Now.Year - 10, (DateTime.Now.Year - 10).ToString())
                    }
            };
            _anualTotals.SelectionChanged += anualTotalsTypeSelectionChanged;

            // The first group holds only the grouping choice and the second holds the tax and
            // totals-mode choices; both use caption key 32988.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988)){
                                                Parameters = new List<ReportParameter>(){_groupType}});

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988)) {
                                                Parameters = new List<ReportParameter>(2) {_taxes, _totals}
                                            });


            // The 1 January to 31 December defaults set here and on _finalDate are overwritten at
            // the end of SetupParams. There, anualTotalsTypeSelectionChanged runs with totals mode
            // 1 and narrows the range to the current month of the current year.
            _initialDate = new ReportParameter<Date>() {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = (Date) new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false
            };
            _finalDate = new ReportParameter<Date>() {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = (Date)new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false
            };

            // Refresh recomputes this ParamValue from _initialDate, so the value set here only
            // lasts until the first refresh; the same holds for _finalTime.
            _initialTime = new ReportParameter<DateTime>() {
                ParamHolder = "@initialTime",
                ParamValue = _initialDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            _finalTime = new ReportParameter<DateTime>() {
                ParamHolder = "@finalTime",
                ParamValue = _finalDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            // Passed to ExecuteQuery alongside ParameterGroups, so the hidden time placeholders
            // still get values.
            _extraParams = new List<ReportParameter>(2){_initialTime, _finalTime};
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) {
                                                Parameters = new List<ReportParameter>(2) {
                                                                                        _initialDate,
                                                                                        _finalDate,
                                                                                        _anualTotals,
                                                                                        _monthlyTotals
                }
            });

            // Force update query
            anualTotalsTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// GetQuery reads the flag only when the query is built, so a new tax choice takes effect
        /// on the next Refresh.
        /// </summary>
        private void taxesTypeSelectionChanged(object sender, EventArgs e) {
            _withTaxes = _taxes.Value == 1;
        }

        /// <summary>
        /// Sets which date controls are visible and derives the range for the chosen mode. In mode
        /// 1 with month 2 of a leap year, the range runs from day 1 to day 29 via DaysInMonth. Mode
        /// 2 covers the whole selected year. Mode 3 shows the two date pickers and resets them to
        /// the current calendar year for the user to edit.
        /// </summary>
        private void totalsTypeSelectionChanged(object sender, EventArgs e) {
            if (_totals.Value == 1) {  // Visualizar Totais Mensais
                _monthlyTotals.IsVisible = true;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            } else if (_totals.Value == 2) { // Visualizar Totais Anuais
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                _initialDate.Value = (Date)new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = (Date)new DateTime(_anualTotals.Value, 12, 31);
            }
            else { // Visualizar por periodo
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;
                _initialDate.Value = (Date)new DateTime(DateTime.Now.Year, 1, 1);
                _finalDate.Value = (Date)new DateTime(DateTime.Now.Year, 12, 31);
            }
        }

        /// <summary>
        /// Rebuilds the month range from the selected year and month without checking _totals.
        /// Example: month 4 gives days 1 to 30 of the selected year.
        /// </summary>
        private void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e) {
            _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
            _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
        }

        /// <summary>
        /// Mode 1 keeps the selected month. Any other mode, including 3, gets the full selected
        /// year. SetupParams also calls this handler once with null arguments, which it never
        /// reads.
        /// </summary>
        private void anualTotalsTypeSelectionChanged(object sender, EventArgs e) {
            if (_totals.Value == 1) {
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            } else {
                _initialDate.Value = (Date)new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = (Date)new DateTime(_anualTotals.Value, 12, 31);
            }
        }
        #endregion

        #region Properties
        public override string Name {
            get { return Language.Translate(31223); }
        }

        public override IList Values
        {
            get { return _values; }
        }
        #endregion

        #region Methods
        public override void Refresh() {
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialTime.ParamValue = _initialDate.Value.ToString("HH:mm:ss");
            _finalTime.ParamValue = _finalDate.Value.ToString("HH:mm:ss");

            var dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);
            if (dataTable != null) {
                // The cast holds because GetValuesFromDataTable always builds a
                // List<TotalByTerminalData>.
                _values = (List<TotalByTerminalData>)GetValuesFromDataTable(dataTable);
            }
            if (ReportRefreshed != null) {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override Type ValuesType
        {
            get { return typeof(TotalByTerminalData); }
        }

        /// <summary>
        /// Built anew on each Refresh, so it reflects the current _withTaxes, _groupType and cost
        /// flag. WhereClause keeps lines whose document type has DocumentType 0 and a nonzero
        /// CashierFlow. It drops item '9000' and items with InformativeTax set, and bounds
        /// db.CloseDate by the two date placeholders, compared by date only.
        /// </summary>
        public override ReportQuery GetQuery() {
            // Decimal places of the global currency, used as the precision of every round() in the
            // SQL.
            var rounding = GlobalVars.GlobalCurrency.DecimalPlaces;

            // Net line amount plus its share of the payment-division discount, converted by
            // CurrencyRate. With 2 decimal places the rounding part reads round(db.TotalIncome *
            // db.PaymentDivisionDiscount / 100, 2).
            var sumWithoutTaxes = string.Format(
                    @" (db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, {0}))) ",
                    rounding);
            // When taxes are excluded, this falls back to the net expression, so Total,
            // TotalCredit and TotalDebit then match TotalWithoutTaxes.
            var sumWithTaxes = _withTaxes ? 
                string.Format(
                    @" (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {0}))) ",
                    rounding) : 
                    sumWithoutTaxes;
            
            // AdvancedFlags.Settings15 chooses average cost over last cost price as the cost
            // basis, in both cases converted by CurrencyRate.
            var cost = FlagSettingsManager.HasFlag(AdvancedFlags.Settings15) ?
                "db.CurrencyRate * db.AverageCostPrice" :
                "db.CurrencyRate * db.LastCostPrice";

            var sumVolume = string.Empty;
            // The same column feeds the Id select, GROUP BY and ORDER BY, so each result row is
            // one terminal or one shop.
            var groupType = _groupType.Value == 0 ? "Terminal" : "idShop";

            // sumVolume is the line discount: list price times quantity minus the charged amount.
            // Tax is added or removed according to dh.HasTaxIncludedPrices, so the price and the
            // amount are compared on the chosen tax basis.
            if (_withTaxes) {
                sumVolume = string.Format(@"CASE
                                            WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), {1})
                                      END", rounding, rounding);
            } else {
                sumVolume = string.Format(@"CASE
                                            WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), {1})
                                      END", rounding, rounding);
            }

            // Without taxes, the payment discount is divided by (1 + TaxValue/100) to take the tax
            // out. For example, 123 with TaxValue 23 becomes 100.
            var paymentDiscount = _withTaxes ? 
                @"db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : 
                @"db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";

            sumVolume = string.Format(sumVolume, rounding);

            // Placeholder order must match the arguments: {0}, {20} and {21} are groupType; {1},
            // {5}, {6} and {10} are sumVolume; {2} and {7} are paymentDiscount; {3}, {4}, {8} and
            // {9} are rounding; {11} to {14} are sumWithTaxes; {15} and {16} are cost; {17} and
            // {18} are sumWithoutTaxes; {19} is ReportQuery.WHERE_CLAUSE. CashierFlow 1 adds and 2
            // subtracts. Qnt and Cost count only lines that pass the ItemType/ParentGuid test.
            // TotalDiscounts is 0 where DiscountValue equals a positive PaymentDivisionDiscount.
            // The column order is relied on by GetValuesFromDataTable.
            var query = new ReportQuery {
                Sql = string.Format(@"Select 
                            dh.{0} as Id,
                            sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then -db.Quantity
                                    else 0.000
                                end) as Qnt,
                            sum(case                                
                                    when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then round({1} - round({2}, {3}), {4})
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then {5}
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -round({6} - round({7}, {8}), {9})
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -{10}
                                else 0
                            end) as TotalDiscounts,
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
                                    when DocType.CashierFlow = 2 then -{14}
                                    else 0.000
                                end) AS Total,
                            sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then {15} * db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then {16} * -db.Quantity
                                    else 0.000
                                end) as Cost,
                            db.CurrencyId,
                            sum(case
                                    when DocType.CashierFlow = 1 then {17}
                                    when DocType.CashierFlow = 2 then -1 * {18}
                                    else 0.000
                                end) AS TotalWithoutTaxes
                    	FROM 
                            documentsbodys as db
                                inner join 
                            items on db.ItemKeyId = items.KeyId
                                INNER JOIN 
                            DocumentsHeaders as dh ON db.DocumentGuid = dh.Guid
                    	        LEFT JOIN 
                            xconfigdocumentstypes DocType ON DocType.Id = db.DocumentTypeId {19}
                        GROUP BY dh.{20}
                        ORDER BY dh.{21}",
                                                    groupType, sumVolume, paymentDiscount, rounding, rounding, sumVolume, sumVolume, paymentDiscount, rounding, rounding, sumVolume,
                                                    sumWithTaxes, sumWithTaxes, sumWithTaxes, sumWithTaxes, cost, cost, sumWithoutTaxes, sumWithoutTaxes, ReportQuery.WHERE_CLAUSE, groupType, groupType),
                WhereClause = @"WHERE DocType.DocumentType = 0
                                    AND db.ItemKeyId <> '9000' 
                                    AND DocType.CashierFlow <> 0 
                                    AND items.InformativeTax = 0 
                                    AND (DATE( db.CloseDate ) >= DATE(" + _initialDate.ParamHolder + @") 
                                    AND DATE( db.CloseDate ) <= DATE(" + _finalDate.ParamHolder + "))",
                DataTableName = "TotalByTerminalOrShopReport"
            };
            return query;
        }

        public override ObservableCollection<Column> Columns {
            get { return _columns; }
        }

        /// <summary>
        /// Reads the columns by position in SELECT order: Id, Qnt, TotalDiscounts, TotalCredit,
        /// TotalDebit, Total, Cost, CurrencyId, TotalWithoutTaxes. A NULL cell leaves the property
        /// at its default. If a conversion throws, the loop stops and the rows built so far are
        /// returned.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable) {
            var reportData = new List<TotalByTerminalData>(dataTable.Rows.Count);
            decimal sumCost = 0;
            try {
                for (var i = 0; i < dataTable.Rows.Count; i++) {
                    var dataRow = dataTable.Rows[i];
                    var tempReport = new TotalByTerminalData();
                    if (!dataRow.IsNull(0)) {
                        // The direct cast needs the grouped column, dh.Terminal or dh.idShop, to
                        // come back as int.
                        tempReport.Terminal = (int)dataRow[0];
                    }
                    if (!dataRow.IsNull(1)) {
                        tempReport.Qnt = Convert.ToDecimal(dataRow[1]);
                    }
                    if (!dataRow.IsNull(2)) {
                        tempReport.TotalDiscounts = Convert.ToDecimal(dataRow[2]);
                    }
                    if (!dataRow.IsNull(3)) {
                        tempReport.TotalCredit = Convert.ToDecimal(dataRow[3]);
                    }
                    if (!dataRow.IsNull(4)) {
                        tempReport.TotalDebit = Convert.ToDecimal(dataRow[4]);
                    }
                    if (!dataRow.IsNull(5)) {
                        tempReport.Total = Convert.ToDecimal(dataRow[5]);
                    }
                    if (!dataRow.IsNull(6)) {
                        tempReport.Cost = Convert.ToDecimal(dataRow[6]);
                    }
                    if (!dataRow.IsNull(7)) {
                        tempReport.CurrencyId = Convert.ToInt32(dataRow[7]);
                    }
                    if (!dataRow.IsNull(8)) {
                        // sumCost receives the row's TotalWithoutTaxes, which is the base for
                        // profit.
                        sumCost = Convert.ToDecimal(dataRow[8]);
                    }

                    // Example: TotalWithoutTaxes 150 and Cost 100 give Profit 50 and CostMargin
                    // 50; with Total 200, SalesMargin is 25. A zero Cost or zero Total leaves that
                    // margin at its default.
                    tempReport.Profit = sumCost - tempReport.Cost;
                    if (tempReport.Cost != 0) {
                        tempReport.CostMargin = (tempReport.Profit / tempReport.Cost) * 100;
                    }
                    if (tempReport.Total != 0) {
                        tempReport.SalesMargin = (tempReport.Profit / tempReport.Total) * 100;
                    }

                    reportData.Add(tempReport);
                }
            } catch (Exception) {

            }
            // Runs after every load so the Terminal caption follows the current grouping choice.
            TranslateColunms();
            return reportData;
        }

        public override void SetValues(IList values)
        {
            // The cast expects a List<TotalByTerminalData>.
            _values = (List<TotalByTerminalData>)values;
        }
        #endregion

        public override string ReportGuid
        {
            // Fixed identifier returned for this report type.
            get { return "075D0CAD-DA5C-454E-B4EE-6B36297264AE"; }
        }

        /// <summary>
        /// Sends only the Terminal column, captioned with key 45811 when grouping by terminal and
        /// 45812 when grouping by shop.
        /// </summary>
        private void TranslateColunms() {
            List<Column> columnsList = new List<Column>();

            Column column = _columns.FirstOrDefault(x => x.FieldName == "Terminal");
            column.FieldCaption = _groupType.Value == 0 ? Language.Translate(45811) : Language.Translate(45812);

            columnsList.Add(column);

            RefreshColumnCaptions(this, new ColumnCaptionRefreshEventArgs(columnsList));
        }
    }
}
