/*
 * Builds a per-item (PLU) totals report over sales or purchase documents in a chosen date range,
 * with options for taxes, terminals, item categories and item groups. The constructor builds the
 * parameter controls and their change handlers. Those handlers keep the hidden date-range
 * parameters and the terminal mode in step with what the user selects. Refresh copies the dates
 * into query parameters and runs the SQL that GetQuery assembles from that state. It then maps the
 * returned rows positionally into TotalPLUData, dropping items with zero net quantity and deriving
 * gross amount, profit and margins. Two subclasses fix the document type and report identifier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using System.Collections.ObjectModel;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using System.Data;
using RalnoRa.Business;
using RalnoRa.Utils.Localization;
using RalnoRa.Data.Providers;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Base report class for both document types; which columns show, the title and the sign of the
    /// sums depend on the EDocumentType given to the constructor.
    /// </summary>
    [ClassTranslation(31228)]
    [ReportDataType(typeof(TotalPLUData))]
    public class TotalPLUReport : ReportBase
    {
        /// <summary>
        /// Rows of the last successful refresh or SetValues call; stays empty until one of them
        /// runs.
        /// </summary>
        private List<TotalPLUData> _values = new List<TotalPLUData>();
        /// <summary>
        /// Title returned by Name; stays empty for EDocumentType.Undefined because neither
        /// constructor branch assigns it.
        /// </summary>
        private string _name = string.Empty;
        /// <summary>
        /// Keys of the terminal-mode list; GetQuery compares terminalFilterSelected against these
        /// to choose the terminal filter, selected column and grouping.
        /// </summary>
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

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
        /// Last valid terminal mode copied from _terminalFilterType by its handler; GetQuery reads
        /// this field, not the parameter value.
        /// </summary>
        private int terminalFilterSelected;
        private ReportParameterList<int> _terminal;
        private ReportParameterGroup _viewBy;

        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Time parameters passed to the query provider beside ParameterGroups; they sit in no
        /// group.
        /// </summary>
        private List<ReportParameter> _extraParams;
        /// <summary>
        /// Mirrors _taxes (Value 1 means true); starts false, which matches the default Value of 0,
        /// since the taxes handler is not run during setup.
        /// </summary>
        private bool _withTaxes;

        private EDocumentType _docType;
        private ReportParameterList<string> _itemCategories;
        private ReportParameterList<int> _itemGroup;

        /// <summary>
        /// Sets the document type first, because GetQuery and the column pruning below depend on
        /// it. It then builds parameters and takes the full column set from TotalPLUData before
        /// removing the columns that do not apply.
        /// </summary>
        public TotalPLUReport(EDocumentType docType)
        {
            this._docType = docType;
            this.SetupParams();
            this._columns = Extensions.GetColumns(typeof(TotalPLUData));
            if(_docType == EDocumentType.Sales)
            {
                List<string> list = new List<string>() { "OtherDebts" };
                // Walks backwards so RemoveAt does not shift indices that are still to be checked.
                for (int i = _columns.Count-1; i >= 0; i--)
                {
                    if (list.Contains(_columns[i].FieldName))
                    {
                        _columns.RemoveAt(i);
                    }
                }
                // Sales reports drop OtherDebts; purchase reports drop credit, debit, cost, profit
                // and margin columns; Undefined keeps every column.
                this._name = Language.Translate(45461);
            }
            else if (_docType == EDocumentType.Purchases)
            {
                List<string> list = new List<string>() { "TotalCredit", "TotalDebit", "Cost", "Profit", "CostMargin", "SalesMargin" };
                for (int i = _columns.Count - 1; i >= 0; i--)
                {
                    if (list.Contains(_columns[i].FieldName))
                    {
                        _columns.RemoveAt(i);
                    }
                }
                this._name = Language.Translate(46301);
            }

        }


        /// <summary>
        /// Parameterless form uses EDocumentType.Undefined, so no columns are removed and no title
        /// is set.
        /// </summary>
        public TotalPLUReport()
            : this(EDocumentType.Undefined)
        {

        }

        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            var typesList = new List<KeyValuePair<int, string>>();

            foreach (TerminalIdentification tt in GlobalVars.GlobalListTerminals)
            {
                typesList.Add(new KeyValuePair<int, string>(tt.Id, tt.Id + " [" + tt.Description + "]"));
            }

            return typesList;
        }
        /// <summary>
        /// Keys are month numbers 1 to 12; index i of MonthNames is paired with i + 1, and the loop
        /// stops at index 11.
        /// </summary>
        public List<KeyValuePair<int, string>> populateMonthNames()
        {
            var typesList = new List<KeyValuePair<int, string>>();
            for (int i = 0; i <= 11; i++)
            {
                typesList.Add(new KeyValuePair<int, string>(i + 1, System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i]));
            }

            return typesList;
        }

        /// <summary>
        /// Returns years + 1 entries from the current year downwards, so populateLastXYears(10)
        /// gives the current year and the ten before it.
        /// </summary>
        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            var typesList = new List<KeyValuePair<int, string>>();
            for (int i = 0; i <= years; i++)
            {
                typesList.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }

            return typesList;
        }

        #region SetupParams
        /// <summary>
        /// Creates every parameter, wires the change handlers and adds four groups in display
        /// order: taxes/totals, period, terminal view, then categories/groups.
        /// </summary>
        private void SetupParams()
        {
            //Setup Taxes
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
            // Only this handler updates _withTaxes, and GetQuery reads that flag to choose amounts
            // with or without tax.
            this._taxes.SelectionChanged += new System.EventHandler<System.EventArgs>(taxesTypeSelectionChanged);

            //Setup Totals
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
            // Totals mode: 1 is a single month, 2 is a whole year, 3 is a free date range; the
            // handler shows the matching inputs and recomputes the dates.
            this._totals.SelectionChanged += new System.EventHandler<System.EventArgs>(totalsTypeSelectionChanged);

            //Setup MonthlyTotals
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
            // Month keys 1 to 12 are used directly as the month in the Date built by the handlers.
            this._monthlyTotals.SelectionChanged += new System.EventHandler<System.EventArgs>(monthlyTotalsTypeSelectionChanged);

            //Setup Anual Totals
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
            // Annual list values are calendar years, so handlers can pass them straight to Date
            // and DateTime constructors.
            this._anualTotals.SelectionChanged += new System.EventHandler<System.EventArgs>(anualTotalsTypeSelectionChanged);

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>(2) { _taxes, _totals }
            });

            //Period
            this._initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false
            };
            this._finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false
            };

            //Time
            this._initialTime = new ReportParameter<DateTime>()
            {
                ParamHolder = "@initialTime",
                ParamValue = this._initialDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };
            this._finalTime = new ReportParameter<DateTime>()
            {
                ParamHolder = "@finalTime",
                ParamValue = this._finalDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };
            // Terminal mode is general, one chosen terminal, or all terminals; only the middle
            // mode shows the _terminal list.
            this._terminalFilterType = new ReportParameterList<int>()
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
                    new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997)),
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox

            };
            this._terminalFilterType.SelectionChanged += new System.EventHandler<System.EventArgs>(terminalFilterTypeSelectionChanged);
            //Setup terminal
            this._terminal = new ReportParameterList<int>()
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
                ValueList = this.populateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            // Collected apart from ParameterGroups so they reach the query without appearing in
            // any parameter group.
            this._extraParams = new List<ReportParameter>(2) { (ReportParameter)this._initialTime, (ReportParameter)this._finalTime };

            // Start date, end date, year and month share one group; the handlers decide which of
            // them are visible.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { (ReportParameter)this._initialDate, (ReportParameter)this._finalDate, (ReportParameter)this._anualTotals, (ReportParameter)this._monthlyTotals }
            });
            // Horizontal group so the mode list and the terminal list appear side by side.
            this._viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(2),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);
            this.ParameterGroups.Add(this._viewBy);


            //Setup Anual Totals
            anualTotalsTypeSelectionChanged(null, null);
            // Run once by hand after the annual handler so that terminalFilterSelected and
            // _terminal visibility match the default general mode before any user change.
            terminalFilterTypeSelectionChanged(null, null);

            // Category keys are ids turned into strings, so the "All" default can share the list
            // with real ids.
            var itemCategoriesOptions = new ItemCategoriesProvider().GetAll().Select(x =>
            {
                return new KeyValuePair<string, string>(x.Id.ToString(), x.Description);
            }).ToList();
            // The "All" value makes GetQuery drop the category join entirely.
            _itemCategories = CreateListParameter("ItemCategories", 39349, "@p_category", itemCategoriesOptions, "All", 33022, false);

            var itemGroupOptions = GlobalVars.GlobalListItemGroups.Select(x =>
            {
                return new KeyValuePair<int, string>(x.Id, x.Description);
            }).ToList();
            // Default -1 makes GetQuery accept every item group, including lines with no matching
            // group row.
            _itemGroup = CreateListParameter("ItemGroup", 39377, "@p_itemgroup", itemGroupOptions, -1, 33072, true);

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(39349))
            {
                Parameters = new List<ReportParameter>(1) { _itemCategories, _itemGroup }
            });
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Copies the mode into terminalFilterSelected and shows the terminal list only for
        /// by-terminal. An unknown value returns early and keeps the previous mode and visibility.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            switch (this._terminalFilterType.Value)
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
                default:
                    return;
            }
        }

        /// <summary>
        /// Any value other than 1 turns taxes off.
        /// </summary>
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            this._withTaxes = this._taxes.Value == 1;
        }

        /// <summary>
        /// Mode 1 shows month and year and sets the range from day 1 to the month's last day, e.g.
        /// month 2 ends on day 28 or 29. Mode 2 shows only the year and covers 1 January to 31
        /// December. Any other mode shows the free dates and resets them to the current year.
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
        /// Always sets a whole-month range from the current year and month, whatever the totals
        /// mode; the month list is shown only in mode 1.
        /// </summary>
        private void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            this._initialDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, 1);
            this._finalDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, Date.DaysInMonth(this._anualTotals.Value, this._monthlyTotals.Value));
        }

        /// <summary>
        /// A year change keeps the range type: mode 1 stays on the selected month of the new year,
        /// and every other mode, including 3, becomes the whole new year.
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
        #endregion

        /// <summary>
        /// Empty for the parameterless constructor; see the constructor.
        /// </summary>
        public override string Name
        {
            get
            {
                return this._name;
            }
        }

        public override IList Values
        {
            get
            {
                return (IList)this._values;
            }
        }

        /// <summary>
        /// Dates go to the query as yyyy-MM-dd, and the time parameters get the time of day of
        /// those same values. A null DataTable keeps the previous rows, but ReportRefreshed is
        /// raised either way.
        /// </summary>
        public override void Refresh()
        {
            this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");
            this._initialTime.ParamValue = this._initialDate.Value.ToString("HH:mm:ss");
            this._finalTime.ParamValue = this._finalDate.Value.ToString("HH:mm:ss");
            DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups, this._extraParams);

            if (dt != null)
                this._values = (List<TotalPLUData>)this.GetValuesFromDataTable(dt);

            if (this.ReportRefreshed != null)
                this.ReportRefreshed((object)this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(TotalPLUData);
            }
        }

        #region Query FOR REPORT

        /// <summary>
        /// Builds the SQL from the current state: document type, _withTaxes, the cost flag,
        /// terminal mode, item group and category. Call it after the handlers have run, because it
        /// reads their fields and not the UI.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Purchases put a minus in front of the amount sums so their totals come out with the
            // opposite sign to sales.
            String withSignal = String.Empty;
            if (_docType == EDocumentType.Purchases)
            {
                withSignal = "-";
            }

            // Every round() in the SQL uses the currency's decimal places, e.g. 2 for a
            // two-decimal currency.
            int roundDecimals = GlobalVars.GlobalCurrency.DecimalPlaces;
            // Net line amount in the document currency rate plus the payment-division share of
            // TotalIncome. With rate 1, net 80, income 100 and 10 % share, this gives 80 + 10 =
            // 90.
            string totalWithoutTaxes = String.Format(" {0} (db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, {1}))) ", withSignal, roundDecimals);

            // With taxes the same shape uses TotalAmount and Total instead of the net figures;
            // without taxes it reuses totalWithoutTaxes.
            String totalValue = this._withTaxes ? String.Format("{0} (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {1}))) ", withSignal, roundDecimals) : totalWithoutTaxes;
            // The AdvancedFlags.PLUReportWithAverageCost flag switches item cost from last cost
            // price to average cost price; both are multiplied by the currency rate.
            string lastCost = FlagSettingsManager.HasFlag(AdvancedFlags.PLUReportWithAverageCost) ? "db.CurrencyRate * db.AverageCostPrice" : "db.CurrencyRate * db.LastCostPrice";
            // This cost is half of the chosen cost, which already includes the currency rate.
            string overCost = " (" + lastCost + "/2) ";
            string taxAmount = String.Empty;
            // With taxes, the expression is the list value minus what was charged: for
            // tax-included documents retail price × quantity minus TotalAmount, else net price ×
            // quantity plus tax minus TotalAmount.
            if (_withTaxes)
            {
                taxAmount = String.Format(@"CASE
                                            WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                   {0}Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), {1})
                                            ELSE
                                                    {2}Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), {3})
                                      END", withSignal, roundDecimals, withSignal, roundDecimals);
            }
            else
            {
                // Without taxes, the expression compares list value minus tax against
                // TotalNetAmount, rounding the list value to 2 places first.
                taxAmount = String.Format(@"CASE
                                            WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                    {0}Round(ROUND(db.CurrencyRate * db.NetPrice * db.quantity,2) - (db.CurrencyRate * db.TotalNetAmount), {1})
                                            ELSE
                                                    {2}Round(ROUND(db.CurrencyRate * db.RetailPrice * db.quantity,2) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), {3})
                                      END", withSignal, roundDecimals, withSignal, roundDecimals);
            }

            // Payment-division discount on the line total; without taxes it is divided by (1 +
            // rate/100). With Total 100, 10 % and tax 23 % that is 10 with taxes and about 8.13
            // without.
            string cyclicTax = this._withTaxes ? "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";
            taxAmount = String.Format(taxAmount, roundDecimals);

            // terminalFilterSelected is set only in the selection handler, which the setup calls
            // once for the default mode.
            string terminalFilter = terminalFilterSelected == terminalFilterType_ByTerminal ? " AND db.TERMINAL = " + _terminal.ParamHolder : "";
            // By-terminal adds a terminal equality to the WHERE clause; all-terminals adds
            // db.terminal to GROUP BY, giving one row per item per terminal.
            string extraGroupingParameter = terminalFilterSelected == terminalFilterType_AllTerminals ? " , db.terminal " : " ";
            // General mode reports Terminal as 0 and groups by item alone; the other modes return
            // the real terminal column.
            string terminalSelectFilter = terminalFilterSelected == terminalFilterType_General ? " 0 AS Terminal " : " db.Terminal " ;

            // The SELECT column order is what GetValuesFromDataTable reads by index (0 ItemKeyId
            // up to 13 TotalWithoutTaxes), so adding or moving a column needs the same change
            // there. CashierFlow 1 adds and 2 subtracts, and the WHERE clause removes flow 0.
            // TotalTaxAmount is gross minus gross/(1+rate/100), e.g. 123 at 23 % gives 23. The
            // WhereClause text holds the filters for the marker after the joins: document type,
            // informative-tax items excluded, item group and CloseDate range.
            ReportQuery query = new ReportQuery
            {
                Sql = $@"Select 
                    db.ItemKeyId,
                    Items.Description as ItemDescription,
                    {withSignal}sum(case
                            when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then db.Quantity
                            when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * db.Quantity
                            else 0.000
                        end) as Qnt,
                    sum(case
                            when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                            when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then round({taxAmount} - round({cyclicTax}, {roundDecimals}), {roundDecimals})
                            when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then {taxAmount}
                            when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -round({taxAmount} - round({cyclicTax}, {roundDecimals}), {roundDecimals})
                            when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -{taxAmount}
                            else 0.000
                        end) AS TotalDiscounts,
                   {withSignal} sum(case
                            when DocType.CashierFlow = 1 then (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {roundDecimals}))) - round(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {roundDecimals})) / (1 + (db.taxvalue / 100)),{roundDecimals})
                            when DocType.CashierFlow = 2 then -(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {roundDecimals}))) + round(db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, {roundDecimals})) / (1 + (db.taxvalue / 100)),{roundDecimals})
                            else 0.000
                        end) as TotalTaxAmount,
                    sum(case
                        when DocType.CashierFlow = 1 then {totalValue}
                        else 0.000
                    end) AS TotalCredit,
                    sum(case
                        when DocType.CashierFlow = 2 then {totalValue}
                        else 0.000
                    end) AS TotalDebit,
                    sum(case
                            when DocType.CashierFlow = 1 then {totalValue}
                            when DocType.CashierFlow = 2 then -1 * {totalValue}
                            else 0.000
                        end) AS Total,
                    db.ItemGroupId,
                    ItemsGroups.Description AS GroupDescription,
                    {withSignal}sum(case
                            when DocType.CashierFlow = 1 and items.TaxOverProfit <> 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then {lastCost} * db.Quantity
                            when DocType.CashierFlow = 1 and items.TaxOverProfit = 1 and db.ParentGuid <> '00000000-0000-0000-0000-000000000000' then {overCost} * db.Quantity
                            when DocType.CashierFlow = 2 and items.TaxOverProfit <> 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then {lastCost} * -db.Quantity
                            when DocType.CashierFlow = 2 and items.TaxOverProfit = 1 and db.ParentGuid <> '00000000-0000-0000-0000-000000000000' then {overCost} * -db.Quantity
                            else 0.000
                        end) as Cost,
                    db.CurrencyId,{terminalSelectFilter},
                    sum(case
                               when DocType.CashierFlow = 1 then {totalWithoutTaxes}
                               when DocType.CashierFlow = 2 then -1 * {totalWithoutTaxes}
                               else 0.000
                         end) AS TotalWithoutTaxes                    
                FROM documentsbodys as db
                        inner join
                     documentsheaders as dh ON dh.Guid = db.DocumentGuid
                        inner join 
                     items on db.ItemKeyId = items.KeyId
                    <<ITEMCATEGORIES>>
                        left join 
                     ItemsGroups ON db.ItemGroupId = ItemsGroups.Id 
                        left join 
                     xconfigdocumentstypes DocType ON DocType.Id = db.DocumentTypeId {ReportQuery.WHERE_CLAUSE}
                GROUP BY db.itemkeyid{extraGroupingParameter}ORDER BY db.itemkeyid", 

                WhereClause = "WHERE db.ItemKeyId <> '9000' AND DocType.DocumentType = " + ((int)_docType).ToString()
                +" AND DocType.CashierFlow <> 0 AND items.InformativeTax = 0 AND "
                +(_itemGroup.Value != -1 ? "ItemsGroups.Id = "+_itemGroup.ParamHolder+" " : "(ItemsGroups.Id >= 0 OR ItemsGroups.Id IS NULL)")
                +" AND (DATE( db.CloseDate ) >= DATE(" + _initialDate.ParamHolder + ") AND  DATE( db.CloseDate ) <= DATE(" + this._finalDate.ParamHolder + ")" + terminalFilter + ")",
                DataTableName = "TotalPLUReport"
            };

            // The <<ITEMCATEGORIES>> marker is removed for "All"; otherwise an inner join keeps
            // only items linked to the chosen category.
            if (_itemCategories.Value == "All")
            {
                query.Sql = query.Sql.Replace("<<ITEMCATEGORIES>>", "");
            }
            else
            {
                query.Sql = query.Sql.Replace("<<ITEMCATEGORIES>>", "INNER JOIN ItemCategoriesReference ON ItemCategoriesReference.ItemKeyId = db.ItemKeyId "
                    + "     AND ItemCategoriesReference.ItemCategoriesId = "+_itemCategories.ParamHolder+" ");
            }

            return query;
        }

        #endregion

        /// <summary>
        /// Already pruned by the constructor for the document type.
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get
            {
                return this._columns;
            }
        }


        /// <summary>
        /// Maps each row by column index in the order GetQuery selects, skipping null cells so
        /// those properties keep their defaults. Rows whose quantity is zero are left out of the
        /// result.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Capacity is the row count, the upper bound since zero-quantity rows are dropped.
            var returnList = new List<TotalPLUData>(dataTable.Rows.Count);

            // Receives column 13, TotalWithoutTaxes, which serves as the revenue side of the
            // profit calculation.
            var documentCost = default(decimal);
            try
            {
                for (int index = 0; index < dataTable.Rows.Count; ++index)
                {
                    DataRow dataRow = dataTable.Rows[index];
                    var description = new TotalPLUData();

                    if (!dataRow.IsNull(0))
                    {
                        description.ItemKeyId = (string)dataRow[0];
                    }

                    if (!dataRow.IsNull(1))
                    {
                        description.ItemDescription = (string)dataRow[1];
                    }
                    if (!dataRow.IsNull(2))
                    {
                        description.Quantity = Convert.ToDecimal(dataRow[2]);
                    }
                    if (!dataRow.IsNull(3))
                    {
                        description.TotalDiscounts = Convert.ToDecimal(dataRow[3]);
                    }
                    if (!dataRow.IsNull(4))
                    {
                        description.TotalTaxes = Convert.ToDecimal(dataRow[4]);
                    }
                    if (!dataRow.IsNull(5))
                    {
                        description.TotalCredit = Convert.ToDecimal(dataRow[5]);
                    }
                    if (!dataRow.IsNull(5))
                    {
                        description.OtherDebts = Convert.ToDecimal(dataRow[5]);
                    }
                    if (!dataRow.IsNull(6))
                    {
                        description.TotalDebit = Convert.ToDecimal(dataRow[6]);
                    }
                    if (!dataRow.IsNull(7))
                    {
                        description.Total = Convert.ToDecimal(dataRow[7]);
                    }
                    if (!dataRow.IsNull(8))
                    {
                        // Cast directly, so the provider has to return ItemGroupId as a 32-bit
                        // integer.
                        description.GroupId = (int)dataRow[8];
                    }
                    if (!dataRow.IsNull(9))
                    {
                        description.GroupDescription = (string)dataRow[9];
                    }
                    if (!dataRow.IsNull(10))
                    {
                        description.Cost = Convert.ToDecimal(dataRow[10]);
                    }
                    if (!dataRow.IsNull(11))
                    {
                        description.CurrencyId = Convert.ToInt32(dataRow[11]);
                    }
                    if (!dataRow.IsNull(12))
                    {
                        description.Terminal = Convert.ToInt32(dataRow[12]);
                    }
                    if (!dataRow.IsNull(13))
                    {
                        documentCost = Convert.ToDecimal(dataRow[13]);
                    }


                    // Items whose flow-1 and flow-2 quantities cancel out to zero produce no row.
                    if (description.Quantity != decimal.Zero)
                    {
                        // Gross is net total plus discounts, e.g. Total 90 and TotalDiscounts 10
                        // give 100.
                        description.TotalGrossAmount = description.Total + description.TotalDiscounts;
                        // Profit is revenue without taxes minus cost: 80 - 50 = 30.
                        description.Profit = documentCost - description.Cost;
                        if (description.Cost != decimal.Zero)
                        {
                            // Cost margin is profit over cost as a percentage, 30 / 50 × 100 = 60;
                            // it stays at its default when cost is zero.
                            description.CostMargin = description.Profit / description.Cost * 100M;
                        }
                        if (description.Total != decimal.Zero)
                        {
                            // Sales margin divides by Total, e.g. 30 / 90 × 100 ≈ 33.33; it stays
                            // at its default when Total is zero.
                            description.SalesMargin = description.Profit / description.Total * 100M;
                        }

                        // Attaches the item from GlobalVars.GlobalDictionaryItems when its key is
                        // found; otherwise Item stays unset.
                        if (GlobalVars.GlobalDictionaryItems.ContainsKey(description.ItemKeyId))
                        {
                            description.Item = GlobalVars.GlobalDictionaryItems[description.ItemKeyId];
                        }


                        returnList.Add(description);
                    }
                }
            }
            catch (Exception)
            {
            }

            return returnList;
        }

        /// <summary>
        /// The cast needs a List&lt;TotalPLUData&gt;; any other IList type throws
        /// InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<TotalPLUData>)values;
        }
    }

    /// <summary>
    /// Fixes the document type to Sales, so OtherDebts is hidden and the sums keep their sign.
    /// </summary>
    [ClassTranslation(45461)]
    [ReportDataType(typeof(TotalPLUData))]
    public class TotalSalesPLUReport : TotalPLUReport
    {

        public TotalSalesPLUReport()
            : base(EDocumentType.Sales)
        {
        }

        /// <summary>
        /// Fixed identifier for this report type, separate from the purchases one.
        /// </summary>
        public override string ReportGuid => "35A0BB04-21BA-4E1A-90DE-CBE55789EB4E";
    }

    /// <summary>
    /// Fixes the document type to Purchases, so cost and profit columns are hidden and the amount
    /// sums are negated.
    /// </summary>
    [ClassTranslation(46301)]
    [ReportDataType(typeof(TotalPLUData))]
    public class TotalPurchasesPLUReport : TotalPLUReport
    {
 
        public TotalPurchasesPLUReport()
            : base(EDocumentType.Purchases)
        {

        }
        /// <summary>
        /// Fixed identifier for this report type, separate from the sales one.
        /// </summary>
        public override string ReportGuid => "AC826A7E-CAE3-454D-AF40-5DD2EF2C53F4";
    }

}
