/*
 * Builds a report of sales per user and item, with quantity, discounts, taxes, totals, cost and
 * margins, from document body rows in a SQL database. SetupParams creates the parameter controls
 * and wires their SelectionChanged handlers. Those handlers keep the hidden date parameters and
 * the fields _withTaxes and terminalFilterSelected in step with the user's choices. Refresh
 * formats the dates into parameter values, runs the SQL from GetQuery through ReportDataProvider,
 * and maps each row by column position into the _values list that Values exposes. The SELECT
 * column order and GetValuesFromDataTable must change together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Business;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(35311)]
    [ReportDataType(typeof(TotalSalesPluBySalesmanData))]
    public class TotalSalesPluBySalesmanReport : ReportBase
    {
        /// <summary>
        /// Keys of the terminal filter list: 1 merges all terminals into one row per user and item,
        /// 2 restricts to the terminal chosen in _terminal, 3 keeps a separate row per terminal;
        /// GetQuery turns each into SQL fragments.
        /// </summary>
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

        /// <summary>
        /// Refresh and SetValues replace this reference rather than mutate the list; Values hands
        /// out the same object.
        /// </summary>
        List<TotalSalesPluBySalesmanData> _values = new List<TotalSalesPluBySalesmanData>();

        #region parameters
        ReportParameterList<int> _taxes;
        ReportParameterList<int> _totals;
        ReportParameterList<int> _anualTotals;
        ReportParameterList<int> _monthlyTotals;
        /// <summary>
        /// Hidden by default; while _totals is 1 or 2 their values are derived from the year and
        /// month pickers.
        /// </summary>
        ReportParameter<Date> _initialDate;
        ReportParameter<Date> _finalDate;
        ReportParameter<DateTime> _initialTime;
        ReportParameter<DateTime> _finalTime;

        ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Starts in the merged mode, matching the default of the filter list, and is updated by
        /// terminalFilterTypeSelectionChanged when the user changes the filter.
        /// </summary>
        int terminalFilterSelected = terminalFilterType_General;
        ReportParameterList<int> _terminal;

        ReportParameterGroup _viewBy;

        ObservableCollection<Column> _columns;
        List<ReportParameter> _extraParams;

        /// <summary>
        /// Mirrors _taxes being 1; it starts false, matching the default of 0, and selects the
        /// tax-including formulas in GetQuery.
        /// </summary>
        bool _withTaxes;
		#endregion parameters

		public TotalSalesPluBySalesmanReport()
        {
            // SetupParams also computes the initial dates, so the report has a usable range before
            // the first Refresh.
            SetupParams();

            // Computed once from the data type; Columns returns this same collection.
            _columns = typeof(TotalSalesPluBySalesmanData).GetColumns();
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        /// <summary>
        /// Each entry keys on the terminal Id and shows it as "Id [Description]", e.g. terminal 3
        /// described as Bar appears as "3 [Bar]"; order follows GlobalVars.GlobalListTerminals.
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            List<KeyValuePair<int, string>> terminals = new List<KeyValuePair<int, string>>();

            foreach (TerminalIdentification tid in GlobalVars.GlobalListTerminals)
            {
                terminals.Add(new KeyValuePair<int, string>(tid.Id, tid.Id.ToString() + " [" + tid.Description + "]"));
            }

            return terminals;
        }

        /// <summary>
        /// Keys 1 to 12 pair with MonthNames[0..11] of the current UI culture, so each key equals
        /// the calendar month number; the thirteenth MonthNames slot is never read.
        /// </summary>
        public List<KeyValuePair<int, string>> populateMonthNames()
        {
            List<KeyValuePair<int, string>> monthNames = new List<KeyValuePair<int, string>>();

            for (int i = 0; i <= 11; i++)
            {
                monthNames.Add(new KeyValuePair<int, string>(i + 1, System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i] ?? ""));
            }

            return monthNames;
        }

        /// <summary>
        /// The loop is inclusive, so it yields years + 1 entries counting down from the current
        /// year; with 10 the list holds the current year and the ten before it.
        /// </summary>
        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            List<KeyValuePair<int, string>> lastYears = new List<KeyValuePair<int, string>>();
            for (int i = 0; i <= years; i++)
            {
                lastYears.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }

            return lastYears;
        }

        private void SetupParams()
        {
            // Key 1 means taxes included; the default 0 matches the initial false of _withTaxes,
            // so no handler call is needed at start.
            _taxes = new ReportParameterList<int>()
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
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // Totals mode, as handled in totalsTypeSelectionChanged: 1 picks a month of a year, 2
            // a whole year, 3 a free date range.
            _totals = new ReportParameterList<int>()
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
            _totals.SelectionChanged += totalsTypeSelectionChanged;

            // Keys are month numbers 1 to 12, defaulting to the current month, so the first date
            // range covers the current month.
            _monthlyTotals = new ReportParameterList<int>()
            {
                Name = "Month",
                Description = Language.Translate(32983),
                Caption = Language.Translate(32984),
                ParamHolder = "@month",
                ValueList = populateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false
            };
            _monthlyTotals.SelectionChanged += monthlyTotalsTypeSelectionChanged;

            // Keys are years; the default current year is the first entry produced by
            // populateLastXYears.
            _anualTotals = new ReportParameterList<int>()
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

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>(2) { _taxes, _totals }
            });

            // Both dates start as January 1 to December 31 of the current year and are hidden; the
            // handler call at the end of SetupParams overwrites them for the default month mode.
            _initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = (Date)new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = (Date)new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false
            };

            // These two time parameters belong to no parameter group; they reach ExecuteQuery
            // through _extraParams, and Refresh rewrites their ParamValue before each run.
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

            // ListBox of the three terminal modes; its handler updates terminalFilterSelected and
            // shows _terminal only for mode 2.
            _terminalFilterType = new ReportParameterList<int>()
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(32994),
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(terminalFilterType_General, Language.Translate(32995)), 
                    new KeyValuePair<int, string>(terminalFilterType_ByTerminal, Language.Translate(32996)), 
                    new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997))
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            _terminalFilterType.SelectionChanged += terminalFilterTypeSelectionChanged;

            // Its ParamHolder @terminals is compared to db.TERMINAL only when
            // terminalFilterSelected is ByTerminal.
            _terminal = new ReportParameterList<int>()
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

            _extraParams = new List<ReportParameter>(2) { _initialTime, _finalTime };

            // Which of these four are shown depends on _totals; the hidden ones still hold the
            // values the handlers derive, and those values are sent with the query.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate, _anualTotals, _monthlyTotals }
            });

            // Horizontal group that places the terminal mode list and the terminal list side by
            // side.
            _viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(2),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);
            ParameterGroups.Add(_viewBy);

            //assuming Values already contains a value we need to match the years of that value to the value in the combobox
            anualTotalsTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// GetQuery reads only terminalFilterSelected, not _terminalFilterType, so a change reaches
        /// the SQL only through this handler. Values other than the three constants leave both
        /// visibility and terminalFilterSelected unchanged.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            switch (_terminalFilterType.Value)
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
            }
        }

        /// <summary>
        /// Only stores a flag; the other formulas take effect the next time GetQuery runs, through
        /// Refresh.
        /// </summary>
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            _withTaxes = _taxes.Value == 1;
        }

        /// <summary>
        /// Any value other than 1 or 2 falls to the free-range branch, which shows the date pickers
        /// and resets them to the current calendar year.
        /// </summary>
        private void totalsTypeSelectionChanged(object sender, EventArgs e)
        {
            if (_totals.Value == 1)
            {
                _monthlyTotals.IsVisible = true;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;

                // Month range from the pickers: month 2 of a non-leap year gives day 1 to day 28
                // through Date.DaysInMonth.
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else if (_totals.Value == 2)
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;

                _initialDate.Value = (Date)new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = (Date)new DateTime(_anualTotals.Value, 12, 31);
            }
            else
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;

                _initialDate.Value = (Date)new DateTime(DateTime.Now.Year, 1, 1);
                _finalDate.Value = (Date)new DateTime(DateTime.Now.Year, 12, 31);
            }
        }

        /// <summary>
        /// Does not check _totals; the month list is visible only in mode 1, where this matches the
        /// mode 1 branch of the other handlers.
        /// </summary>
        private void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
            _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
        }

        /// <summary>
        /// Also called from SetupParams with null arguments, which it never reads. In any mode
        /// other than 1, including the free range, it sets the whole selected year.
        /// </summary>
        private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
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

        public override string Name { get { return Language.Translate(35318); } }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public override IList Values { get { return _values; } }

        /// <summary>
        /// Dates are sent as yyyy-MM-dd text, and the time parameters take the time of day of the
        /// same date values.
        /// </summary>
        public override void Refresh()
        {
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialTime.ParamValue = _initialDate.Value.ToString("HH:mm:ss");
            _finalTime.ParamValue = _finalDate.Value.ToString("HH:mm:ss");

            // _withTaxes and terminalFilterSelected were already set by the handlers, and GetQuery
            // reads them here.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);
            // On a null table the previous rows stay in _values, yet ReportRefreshed is still
            // raised.
            if (dataTable != null)
            {
                _values = (List<TotalSalesPluBySalesmanData>)GetValuesFromDataTable(dataTable);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }


        public override Type ValuesType
        {
            get { return typeof(TotalSalesPluBySalesmanData); }
        }

		/// <summary>
		/// Formula strings use {0} for the currency decimal places. totalFormula and
		/// totalsWithoutTaxesFormula keep their {0}, and the final string.Format fills it;
		/// discountFormula is formatted on its own first. Because the whole SQL passes through
		/// string.Format, any literal brace added to it must be doubled.
		/// </summary>
		public override ReportQuery GetQuery()
        {
            // Obtém o número de casas decimais para ser usado em arredondamentos a monetário
            int monetaryDecimalPlaces = GlobalVars.GlobalCurrency.DecimalPlaces;

            // Fórmula para obter os Totais sem IVA
            string totalsWithoutTaxesFormula = @" (db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, {0}))) ";

            //setup the ValueFormula
            string totalFormula = _withTaxes ? @" (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {0}))) " : totalsWithoutTaxesFormula;

            //setup the CostPriceFormula
            string costPriceFormula = FlagSettingsManager.HasFlag<AdvancedFlags>(AdvancedFlags.UseAverageCostPriceForDocuments) ? "db.CurrencyRate * db.AverageCostPrice" : "db.CurrencyRate * db.LastCostPrice";  // Preço custo médio ponderado ou último preço custo, conforme as preferências de empresa

            //setup the discount amount
            string discountFormula = @""; 
            // Discount is list value minus charged amount, both scaled by CurrencyRate. With
            // taxes, tax-included lines use RetailPrice*quantity - TotalAmount; other lines
            // rebuild the gross list value as NetPrice*quantity + TotalTaxAmount.
            if (_withTaxes)
            {
                discountFormula = @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), {0})
                                      END";
            } else {
                // Without taxes, net-priced lines use NetPrice*quantity - TotalNetAmount.
                // Tax-included lines strip TotalTaxAmount from RetailPrice*quantity before
                // subtracting TotalNetAmount.
                discountFormula = @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                      END";
            }

            // Fórmula para obter os descontos dos créditos de consumidor final
            string paymentDivisionFormula = _withTaxes ? "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";
            // Formatted here so that no {0} remains once it is concatenated into the query.
            // paymentDivisionFormula has no placeholder; with CurrencyRate 1, Total 100,
            // PaymentDivisionDiscount 10 and TaxValue 25, it gives 10 with taxes and 8 without.
            discountFormula = string.Format(discountFormula, monetaryDecimalPlaces);

			bool terminalFilterActive = terminalFilterSelected == terminalFilterType_ByTerminal ? true : false;
			// The filter is appended inside the parenthesised date condition of WhereClause.
			string terminalFilter = terminalFilterActive ? " AND db.TERMINAL = " + _terminal.ParamHolder : "";
			// Only mode 3 adds the terminal to GROUP BY, giving one row per user, item and
			// terminal.
			string terminalColumn = terminalFilterSelected == terminalFilterType_AllTerminals ? " , db.terminal " : " ";
			// Mode 1 selects a constant 0, so column 12 exists in every mode and the positions
			// read by GetValuesFromDataTable hold.
			string terminalValue = terminalFilterSelected == terminalFilterType_General ? " 0 AS Terminal " : " db.Terminal ";

            ReportQuery query = new ReportQuery();
            // GetValuesFromDataTable reads columns by position: 0 UserId, 1 UserName, 2 ItemKeyId,
            // 3 ItemDescription, 4 Quantity, 5 TotalDiscounts, 6 TotalTaxAmount, 7 Total, 8
            // ItemGroupId, 9 ItemGroupDescription, 10 Cost, 11 CurrencyId, 12 Terminal, 13
            // TotalWithoutTaxes. Each sum adds rows with CashierFlow 1, subtracts rows with 2 and
            // adds 0 for any other value. TotalTaxAmount is gross minus gross/(1 + taxvalue/100),
            // so gross 123 at 23 gives 123 - 100 = 23.
            query.Sql = string.Format(@"select 
	                       	users.Id as UserId,
	                       	users.Name as UserName,
                           	db.ItemKeyId,
                           	Items.Description as ItemDescription,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000'	) then db.Quantity
                                    when xconfigdocumentstypes.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000'	) then -1 * db.Quantity
                                    else 0.000
                                end) as Quantity,
                            sum(case                                
                                    when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                                    when xconfigdocumentstypes.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then round(" + discountFormula + @" - round(" + paymentDivisionFormula + @", {0}), {0})
                                    when xconfigdocumentstypes.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then " + discountFormula + @"
                                    when xconfigdocumentstypes.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -round(" + discountFormula + @" - round(" + paymentDivisionFormula + @", {0}), {0})
                                    when xconfigdocumentstypes.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -" + discountFormula + @"
                                else 0
                            end) as TotalDiscounts,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {0}))) - round(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {0})) / (1 + (db.taxvalue / 100)),{0})
                                    when xconfigdocumentstypes.CashierFlow = 2 then -(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {0}))) + round(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {0})) / (1 + (db.taxvalue / 100)),{0})
                                    else 0.000
                                end) as TotalTaxAmount,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then " + totalFormula + @"
                                    when xconfigdocumentstypes.CashierFlow = 2 then -1 * " + totalFormula + @"
                                    else 0.000
                                end) as Total,
                           	ItemGroupId,
	                       	ItemsGroups.Description as ItemGroupDescription,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + costPriceFormula + @" * db.Quantity
                                    when xconfigdocumentstypes.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + costPriceFormula + @" * -db.Quantity
                                    else 0.000
                                end) as Cost,
							db.CurrencyId," + terminalValue + @",
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then " + totalsWithoutTaxesFormula + @"
                                    when xconfigdocumentstypes.CashierFlow = 2 then -1 * " + totalsWithoutTaxesFormula + @"
                                    else 0.000
                                end) AS TotalWithoutTaxes
                    	from documentsbodys as db
                                inner join
                             documentsheaders as dh ON dh.Guid = db.DocumentGuid
                                inner join 
                             items on db.ItemKeyId = items.KeyId
                           	    left join 
                           			ItemsGroups on db.ItemGroupId = ItemsGroups.Id 
                    	   	    left join 
                           			xconfigdocumentstypes on xconfigdocumentstypes.Id = db.DocumentTypeId
                           	    left join 
                           			users ON db.CreationUserId = users.Id " + ReportQuery.WHERE_CLAUSE + @"
                        group by users.Id, db.itemkeyid" + terminalColumn + @"
                        order by users.Id, db.itemkeyid",
								monetaryDecimalPlaces);

			// DATE() drops the time of CloseDate, so both ends are inclusive and the whole final
			// day counts. Only rows with DocumentType 0 and a non-zero CashierFlow are read, and
			// item key 9000 and InformativeTax items are left out.
			query.WhereClause = "WHERE xconfigdocumentstypes.DocumentType = 0 AND xconfigdocumentstypes.CashierFlow <> 0 AND db.ItemKeyId <> '9000' AND items.InformativeTax = 0 AND " +
								"(DATE( db.CloseDate ) >= DATE(" + _initialDate.ParamHolder + ") " +
								" AND DATE( db.CloseDate ) <= DATE(" + _finalDate.ParamHolder + ")" + terminalFilter + ")";

			query.DataTableName = "TotalSalesPluBySalesmanReport";

			return query;
        }

        public override ObservableCollection<Column> Columns { get { return _columns; } }

        /// <summary>
        /// Maps rows by column position; a value of the wrong type ends the loop and the exception
        /// is passed on to the caller.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Capacity matches the row count, and rows keep the order that the SQL ORDER BY on
            // user and item gives them.
            List<TotalSalesPluBySalesmanData> list = new List<TotalSalesPluBySalesmanData>(dataTable.Rows.Count);
            decimal profit = new decimal();
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];

                    TotalSalesPluBySalesmanData reportData = new TotalSalesPluBySalesmanData();

                    // A null cell skips its assignment and leaves whatever the new
                    // TotalSalesPluBySalesmanData already holds.
                    if (!dataRow.IsNull(0))
                    {
                        reportData.UserId = (int)dataRow[0];
                    }

                    if (!dataRow.IsNull(1))
                    {
                        reportData.UserName = (string)dataRow[1];
                    }

                    if (!dataRow.IsNull(2))
                    {
                        reportData.ItemKeyId = (string)dataRow[2];
                    }

                    if (!dataRow.IsNull(3))
                    {
                        reportData.ItemDescription = (string)dataRow[3];
                    }

                    if (!dataRow.IsNull(4))
                    {
                        reportData.Quantity = Convert.ToDecimal(dataRow[4]);
                    }

                    if (!dataRow.IsNull(5))
                    {
                        reportData.TotalDiscounts = Convert.ToDecimal(dataRow[5]);
                    }

                    if (!dataRow.IsNull(6))
                    {
                        reportData.TotalTaxes = Convert.ToDecimal(dataRow[6]);
                    }

                    if (!dataRow.IsNull(7))
                    {
                        reportData.Total = Convert.ToDecimal(dataRow[7]);
                    }

                    if (!dataRow.IsNull(8))
                    {
                        reportData.GroupId = (int)dataRow[8];
                    }

                    if (!dataRow.IsNull(9))
                    {
                        reportData.GroupDescription = (string)dataRow[9];
                    }

                    if (!dataRow.IsNull(10))
                    {
                        reportData.Cost = Convert.ToDecimal(dataRow[10]);
                    }

                    if (!dataRow.IsNull(11))
                    {
                        reportData.CurrencyId = Convert.ToInt32(dataRow[11]);
                    }

                    if (!dataRow.IsNull(12))
                    {
                        reportData.Terminal = Convert.ToInt32(dataRow[12]);
                    }

                    if (!dataRow.IsNull(12))
                    {
                        reportData.Terminal = Convert.ToInt32(dataRow[12]);
                    }

                    // Column 13 is TotalWithoutTaxes, the amount that profit is measured from.
                    if (!dataRow.IsNull(13))
                    {
                        profit = Convert.ToDecimal(dataRow[13]);
                    }

                    // Profit is TotalWithoutTaxes - Cost, and both margins return zero instead of
                    // dividing by zero. Revenue 150, Cost 100 and Total 200 give Profit 50,
                    // CostMargin 50 and SalesMargin 25.
                    reportData.Profit = profit - reportData.Cost;
                    reportData.CostMargin = reportData.Cost != decimal.Zero ? reportData.Profit / reportData.Cost * 100 : decimal.Zero;
                    reportData.SalesMargin = reportData.Total != decimal.Zero ? reportData.Profit / reportData.Total * 100 : decimal.Zero;
                    // Adds TotalDiscounts back onto Total.
                    reportData.TotalGrossAmount = reportData.Total + reportData.TotalDiscounts;

                    list.Add(reportData);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return list;
        }

        /// <summary>
        /// The cast requires a List&lt;TotalSalesPluBySalesmanData&gt;; any other IList type throws
        /// InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalSalesPluBySalesmanData>)values;
        }

        /// <summary>
        /// Returns a constant, so every instance reports the same identifier.
        /// </summary>
        public override string ReportGuid
        { get { return "25708E4B-AF5B-4C55-8637-602B480B0BCE"; } }

    }
}
