/*
 * Builds a monthly purchase report and bar chart. SetupParams creates the tax, totals, date, year
 * and terminal parameters and wires their SelectionChanged handlers, which keep the date range,
 * visibility and the private _withTaxes and terminalFilterSelected fields in step with the user's
 * choices. Refresh writes the dates as text, asks ReportDataProvider to run the SQL from GetQuery
 * against the parameter groups, and turns the returned table into TotalPurchasesPerMonthData rows
 * through GetValuesFromDataTable, which also rebuilds the chart series. GetQuery reads those two
 * private fields, so the handlers must have run before a refresh for the query to match the
 * selections. The chart plots each row's Total against its DateHolder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// One row of the report, holding the totals for one month, or for one month and terminal in
    /// the all-terminals mode; the attributes give each column its caption, template and width.
    /// </summary>
    [ClassTranslation(40524)]
    public class TotalPurchasesPerMonthData
    {
        [DisplayNameLocalized(10346)]
        public int Year { get; set; }

        /// <summary>
        /// Filled from MONTH(CloseDate), so 1 to 12 when the query returns a month; zero decimal
        /// places keeps it shown as a whole number.
        /// </summary>
        [QuantityCellTemplate(DecimalPlaces = 0)]
        [DisplayNameLocalized(31594)]
        public int Month { get; set; }

        /// <summary>
        /// Net quantity for the month: the query adds quantities of lines whose document type has
        /// CashierFlow 2 and subtracts those with CashierFlow 1, counting only lines that pass its
        /// ItemType or ParentGuid test.
        /// </summary>
        [QuantityCellTemplate]
        [DisplayNameLocalized(35147)]
        public decimal Qnt { get; set; }

        /// <summary>
        /// Summed discount amount, rounded in the query to the global currency's decimal places and
        /// negated for CashierFlow 1 documents.
        /// </summary>
        [AmountCellTemplate]
        [DisplayNameLocalized(35148)]
        public decimal TotalDiscounts { get; set; }

        /// <summary>
        /// Summed line amount, with or without tax depending on the tax choice when GetQuery ran;
        /// it is also the value the chart draws.
        /// </summary>
        [AmountCellTemplate]
        [DisplayNameLocalized(35149)]
        public decimal Total { get; set; }

        /// <summary>
        /// Read from the selected DocBodys.CurrencyId column and shown by name through its cell
        /// template.
        /// </summary>
        [CurrencyNameCellTemplate]
        [DisplayNameLocalized(35042)]
        [ColumnWidth(60)]
        public int CurrencyId { get; set; }

        /// <summary>
        /// Holds 0 in General mode, where the query selects a constant; in the other modes it is
        /// the terminal id, shown as a link to the terminal entity.
        /// </summary>
        [DisplayNameLocalized(35048)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal { get; set; }

        /// <summary>
        /// Chart argument: the first day of the row's month, so Year Y with Month 4 gives the first
        /// of April of Y. Month must be 1 to 12 for the DateTime constructor, so a row whose month
        /// cell was NULL and stayed at 0 cannot produce this value.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.BrowsableOnlyOnCode)]
        [DisplayNameLocalized(41947)]
        public DateTime DateHolder => new DateTime(Year, Month, 1);
    }

    /// <summary>
    /// Queries document lines, groups them by close month and exposes the result both as grid rows
    /// and as one bar-chart series.
    /// </summary>
    [ClassTranslation(40524)]
    [ReportDataType(typeof(TotalPurchasesPerMonthData))]
    public class TotalPurchasesPerMonthReport : ChartReport
    {
        /// <summary>
        /// Rows shown in the grid; Refresh and SetValues replace the whole list rather than editing
        /// it.
        /// </summary>
        private List<TotalPurchasesPerMonthData> _values = new List<TotalPurchasesPerMonthData>();
        /// <summary>
        /// Empty until GetValuesFromDataTable first runs, so Series returns an empty list before
        /// the first load.
        /// </summary>
        private List<ChartSeries> _series = new List<ChartSeries>();

        // params
        private ReportParameterList<int> _taxes;
        /// <summary>
        /// Range mode: 2 uses a whole chosen year, 3 uses a free date range.
        /// </summary>
        private ReportParameterList<int> _totals;
        /// <summary>
        /// Year chooser for annual mode; anualTotalsTypeSelectionChanged and
        /// totalsTypeSelectionChanged turn its value into the date range.
        /// </summary>
        private ReportParameterList<int> _anualTotals;
        /// <summary>
        /// Start and end of the range tested in the WHERE clause; Refresh copies both into
        /// ParamValue as text before each query.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;

        //Terminal Filter Type
        private const int terminalFilterType_General = 1;
        /// <summary>
        /// Adds a terminal condition to the WHERE clause and shows the terminal picker.
        /// </summary>
        private const int terminalFilterType_ByTerminal = 2;
        /// <summary>
        /// Groups by terminal as well as month, giving one row per month and terminal.
        /// </summary>
        private const int terminalFilterType_AllTerminals = 3;

        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Copy of the filter-type choice read by GetQuery; it is only written by
        /// terminalFilterTypeSelectionChanged.
        /// </summary>
        private int terminalFilterSelected;
        private ReportParameterList<int> _terminal;

        /// <summary>
        /// Horizontal group that lays the filter type and terminal lists side by side.
        /// </summary>
        private ReportParameterGroup _viewBy;

        //Columns
        private ObservableCollection<Column> _columns;

        /// <summary>
        /// SetupParams also runs the year and terminal handlers, so the date range and terminal
        /// mode are already set when the constructor returns.
        /// </summary>
        public TotalPurchasesPerMonthReport()
        {
            this.SetupParams();
            // Columns come from the attributes on TotalPurchasesPerMonthData, so the display order
            // and templates follow that class.
            _columns = Extensions.GetColumns(typeof(TotalPurchasesPerMonthData));
        }

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// SetupParams calls this once to fill the terminal picker, so the list reflects
        /// GlobalListTerminals as it was then; an empty global list gives an empty picker.
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            var retValues = new List<KeyValuePair<int, string>>();
            foreach (TerminalIdentification terminalID in GlobalVars.GlobalListTerminals)
            {
                // The label reads as the id followed by the description in brackets, for example
                // "3 [Front desk]".
                retValues.Add(new KeyValuePair<int, string>(terminalID.Id, string.Concat(terminalID.Id, " [", terminalID.Description, "]")));
            }

            return retValues;
        }

        /// <summary>
        /// Returns years + 1 entries, the current year and each of the previous years down to
        /// Now.Year - years; 10 gives 11 years.
        /// </summary>
        public List<KeyValuePair<int, string>> populateLastXYears(Int32 years)
        {
            var retValues = new List<KeyValuePair<int, string>>();
            // i runs from 0 to years inclusive, so entries come newest first, starting with the
            // current year.
            for (int i = 0; i <= years; i++)
            {
                retValues.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }

            return retValues;
        }

        private void SetupParams()
        {
            #region taxas

            // 1 means with tax and 0 without; taxesTypeSelectionChanged turns this into
            // _withTaxes, which GetQuery uses to choose the SQL expressions.
            this._taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978), //Iva
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32986)), // Com
                    new KeyValuePair<int, string>(0, Language.Translate(32987)), // Sem
                }
            };
            this._taxes.SelectionChanged += this.taxesTypeSelectionChanged;

            #endregion

            #region totais

            // Defaults to 2, annual mode, which matches the year list defaulting to the current
            // year and the dates set from that year.
            this._totals = new ReportParameterList<int>
            {
                Name = "Totais",
                Description = "",
                Caption = Language.Translate(32979), //Totais
                ParamHolder = "@totals",
                Value = 2,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(2, Language.Translate(32981)), //Anuais
                    new KeyValuePair<int, string>(3, Language.Translate(32982)), //Entre datas
                }
            };
            this._totals.SelectionChanged += this.totalsTypeSelectionChanged;
            // Offers the current year and the ten before it; the int value is used directly as the
            // year of the date range.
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
            _anualTotals.SelectionChanged += this.anualTotalsTypeSelectionChanged;

            // First group holds the tax choice and the range mode.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988)) { Parameters = new List<ReportParameter> { _taxes, _totals } });

            #endregion

            #region terminais

            // Starts hidden because the default range mode is annual, where the year list drives
            // the range.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989), //Data Inicio
                Caption = Language.Translate(32970), // Desde
                Value = (Date)new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
				Dynamic = false,
                ShowOnWidget = true,
                IsVisibleOnWidget = true
            };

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

            // Dates and year list share one group; totalsTypeSelectionChanged toggles which of
            // them is visible.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _initialDate, _finalDate, _anualTotals} });


            // Defaults to General, so the terminal picker is hidden once
            // terminalFilterTypeSelectionChanged runs at the end of setup.
            this._terminalFilterType = new ReportParameterList<int>
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(32994), // Visualizar por:
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(terminalFilterType_General, Language.Translate(32995)), //Geral
                    new KeyValuePair<int, string>(terminalFilterType_ByTerminal, Language.Translate(32996)), //Terminal 
                    new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997)), //Todos os terminais
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            this._terminalFilterType.SelectionChanged += this.terminalFilterTypeSelectionChanged;

            // Value 1 preselects the entry whose terminal id is 1.
            this._terminal = new ReportParameterList<int>
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate(32998), // Terminal
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = 1,
                Dynamic = false,                
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = this.populateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            this._viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };

            this._viewBy.Parameters.Add(this._terminalFilterType);
            this._viewBy.Parameters.Add(this._terminal);

            this.ParameterGroups.Add(_viewBy);

            #endregion

            // Syncs the date range to the default year, the current year, so the query dates match
            // the year selection before any user change.
            this.anualTotalsTypeSelectionChanged(null, null);
            // Without this call terminalFilterSelected would stay 0, which matches no mode:
            // GetQuery would then select DocBodys.Terminal with no terminal filter and no terminal
            // grouping.
            this.terminalFilterTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// Keeps terminalFilterSelected in step with the list for GetQuery. SetupParams calls it
        /// once so the default mode applies before any user change.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            // A value other than the three constants matches no case and leaves visibility and
            // terminalFilterSelected as they were.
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
            }
        }

        #region


        /// <summary>
        /// Starts false, matching the default tax choice of 0 (without tax); it changes only
        /// through taxesTypeSelectionChanged.
        /// </summary>
        private bool _withTaxes;

        /// <summary>
        /// Any value other than 1 counts as without tax.
        /// </summary>
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            this._withTaxes = this._taxes.Value == 1;
        }

        /// <summary>
        /// Shows one set of range controls and hides the other, then resets the range; any value
        /// other than 2 is treated as the between-dates mode, so a range typed there is replaced by
        /// the current year on every switch back.
        /// </summary>
        private void totalsTypeSelectionChanged(object sender, EventArgs e)
        {
            if (this._totals.Value == 2)
            {
                this._anualTotals.IsVisible = true;
                this._initialDate.IsVisible = false;
                this._finalDate.IsVisible = false;
                // Annual mode fixes the range to the whole chosen year, Jan 1 to Dec 31.
                this._initialDate.Value = (Date)new DateTime(_anualTotals.Value, 1, 1);
                this._finalDate.Value = (Date)new DateTime(_anualTotals.Value, 12, 31);
            }
            else
            {
                this._anualTotals.IsVisible = false;
                this._initialDate.IsVisible = true;
                this._finalDate.IsVisible = true;
                // Switching to the between-dates mode resets the range to the current calendar
                // year.
                this._initialDate.Value = (Date)new DateTime(DateTime.Now.Year, 1, 1);
                this._finalDate.Value = (Date)new DateTime(DateTime.Now.Year, 12, 31);
            }
        }

        /// <summary>
        /// Sets the range to the whole selected year, so choosing Y gives Jan 1 of Y to Dec 31 of
        /// Y. SetupParams calls it with null sender and args, which it does not use.
        /// </summary>
        private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            this._initialDate.Value = (Date)new DateTime(_anualTotals.Value, 1, 1);
            this._finalDate.Value = (Date)new DateTime(_anualTotals.Value, 12, 31);
        }

        #endregion

        #region Report Inherit Params and Methods

        /// <summary>
        /// Name, Description, DisplayName and ChartName all resolve to the same translated text.
        /// </summary>
        public override string Name => Language.Translate(40524);

        /// <summary>
        /// Returns the list itself, so callers see whichever list Refresh or SetValues last
        /// assigned.
        /// </summary>
        public override System.Collections.IList Values => this._values;

        /// <summary>
        /// ReportRefreshed is raised even when no table came back, so listeners then redraw with
        /// the previous rows.
        /// </summary>
        public override void Refresh()
        {
            // Dates are passed to the query as yyyy-MM-dd text and must be set before ExecuteQuery
            // reads the parameter groups.
            this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");

            // GetQuery reads _withTaxes and terminalFilterSelected at this moment, so the SQL
            // reflects the selections as of this call.
            var dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
            // On a null result, the previous _values are kept.
            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable always builds a
                // List<TotalPurchasesPerMonthData>. That call also rebuilds _series.
                this._values = (List<TotalPurchasesPerMonthData>)GetValuesFromDataTable(dataTable);
            }

            // Raises the event only when something has subscribed.
            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override System.Type ValuesType => typeof(TotalPurchasesPerMonthData);

        public override ReportQuery GetQuery()
        {
            // Decimal places of the global currency, used by every ROUND in the query.
            var gcOps = GlobalVars.GlobalCurrency.DecimalPlaces;
            // With taxes, the line total is scaled by rate and the payment-division percentage.
            // Without taxes it is further divided by (1 + TaxValue/100), so a 123 total at 23% tax
            // gives 100.
            string taxesClause = this._withTaxes ? "DocBodys.Total * DocBodys.CurrencyRate * DocBodys.PaymentDivisionDiscount / 100"
                                                 : "DocBodys.Total * DocBodys.CurrencyRate * DocBodys.PaymentDivisionDiscount / 100 / (1+ (DocBodys.TaxValue/100))";

            // Source of the Total column: TotalAmount with tax, TotalNetAmount without, both
            // converted by CurrencyRate.
            string retailTypeClause = this._withTaxes ? " CurrencyRate * TotalAmount " : " CurrencyRate * TotalNetAmount ";

            // The {0} placeholder takes the global currency's decimal places; with 2 places the
            // non-tax branch becomes "Round((CurrencyRate * NetPrice * quantity) - (CurrencyRate *
            // TotalNetAmount), 2)".
            string discountCaculation = this._withTaxes ? "Round((CurrencyRate * RetailPrice * quantity) - (CurrencyRate * TotalAmount), {0})" : "Round((CurrencyRate * NetPrice * quantity) - (CurrencyRate * TotalNetAmount), {0})";
            discountCaculation = string.Format(discountCaculation, gcOps);


            // Only the single-terminal mode filters by terminal; the other two modes read every
            // terminal.
            var terminalWhere = terminalFilterSelected == terminalFilterType_ByTerminal ? (" AND DocBodys.Terminal = " + _terminal.ParamHolder) : "";
            // Only the per-terminal mode groups by terminal, giving one row per month and
            // terminal; the other modes give one row per month.
            var groupbyTerminal = terminalFilterSelected == terminalFilterType_AllTerminals ? " , DocBodys.Terminal " : " ";
            // General mode selects a constant 0, so the Terminal column stays present at index 6
            // but names no terminal.
            var selectTerminal = terminalFilterSelected == terminalFilterType_General ? " 0 AS Terminal " : " DocBodys.Terminal ";
            // The inner string.Format fills {0} to {9} of the discount CASE with the discount
            // expression, tax expression and decimal places in the order listed; the remaining
            // text is appended, then the outer Format runs over all of it with gcOps, so any
            // literal brace added to the SQL must be escaped for those calls. Within the discount
            // CASE, a line whose DiscountValue is positive and equal to PaymentDivisionDiscount
            // adds nothing. ReportQuery.WHERE_CLAUSE sits between the joins and GROUP BY, and
            // WhereClause below holds the filter text.
            ReportQuery retValue = new ReportQuery
            {
                Sql = string.Format(
                    string.Format(@"Select 
                                        YEAR(DocBodys.CloseDate) as CloseYear,
                                        MONTH(DocBodys.CloseDate) as CloseMonth,
                                        sum(case
                                                when DocType.CashierFlow = 2 and (DocBodys.ItemType = 15 || ParentGuid = '00000000-0000-0000-0000-000000000000') then DocBodys.Quantity
                                                when DocType.CashierFlow = 1 and (DocBodys.ItemType = 15 || ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * DocBodys.Quantity
                                                else 0.000
                                        end) as Qnt,
                                        sum(case
                                                when DocBodys.DiscountValue = PaymentDivisionDiscount and DocBodys.DiscountValue > 0 then 0
                                                when DocType.CashierFlow = 2 and DocBodys.PaymentDivisionDiscount > 0 then round({0} - round({1}, {2}), {3})
                                                when DocType.CashierFlow = 2 and DocBodys.PaymentDivisionDiscount <= 0 then {4}
                                                when DocType.CashierFlow = 1 and DocBodys.PaymentDivisionDiscount > 0 then -round({5} - round({6}, {7}), {8})
                                                when DocType.CashierFlow = 1 and DocBodys.PaymentDivisionDiscount <= 0 then -{9}
                                                else 0.000
                                            end) AS TotalDiscounts,
                                        sum(case
                                                when DocType.CashierFlow = 2 then ", discountCaculation, taxesClause, gcOps, gcOps, discountCaculation, discountCaculation, taxesClause, gcOps, gcOps, discountCaculation) + retailTypeClause + @"
                                                when DocType.CashierFlow = 1 then -1 * " + retailTypeClause + @"
                                                else 0.000
                                            end) AS Total,
                                        DocBodys.CurrencyId,
                                        " + selectTerminal + @"
                    	FROM documentsbodys DocBodys
                    	inner JOIN items It on DocBodys.ItemKeyId = It.KeyId
                    	left join xconfigdocumentstypes DocType
                    		ON DocType.Id = DocBodys.DocumentTypeId " + ReportQuery.WHERE_CLAUSE + @"
                        GROUP BY YEAR(CloseDate), MONTH(CloseDate)" + groupbyTerminal +  "ORDER BY YEAR(CloseDate), MONTH(CloseDate)", gcOps),
                WhereClause = "WHERE DocType.DocumentType = 1" +
                              " AND DocType.CashierFlow <> 0 AND (DATE(DocBodys.CloseDate) >= DATE(" + this._initialDate.ParamHolder + ")" +
                              " AND  DATE(DocBodys.CloseDate ) <= DATE(" + this._finalDate.ParamHolder + ")" + terminalWhere +
                              ")",
                DataTableName = "TotalPerMonthReport"
            };

            return retValue;
        }

        /// <summary>
        /// Built once in the constructor from the data class attributes.
        /// </summary>
        public override ObservableCollection<Column> Columns => this._columns;

        /// <summary>
        /// Reads columns by position, so the SELECT order must stay Year, Month, Qnt,
        /// TotalDiscounts, Total, CurrencyId, Terminal. A NULL cell leaves the property at its
        /// default.
        /// </summary>
        public override IList GetValuesFromDataTable(System.Data.DataTable dataTable)
        {
            // An empty table yields an empty list and one series with no points, not a null
            // series.
            var values = new List<TotalPurchasesPerMonthData>(dataTable.Rows.Count);

            // A new single series replaces the old one on each load, and it holds the same row
            // objects as the returned list.
            this._series = new List<ChartSeries>();
            var serieValues = new ChartSeries(this);
            for (var i = 0; i < dataTable.Rows.Count; i++)
            {
                var row = dataTable.Rows[i];

                var item = new TotalPurchasesPerMonthData();
                if (!row.IsNull(0))
                    item.Year = System.Convert.ToInt32(row[0]);
                if (!row.IsNull(1))
                    item.Month = System.Convert.ToInt32(row[1]);
                if (!row.IsNull(2))
                    item.Qnt = System.Convert.ToDecimal(row[2]);
                if (!row.IsNull(3))
                    item.TotalDiscounts = System.Convert.ToDecimal(row[3]);
                if (!row.IsNull(4))
                    item.Total = System.Convert.ToDecimal(row[4]);
                if (!row.IsNull(5))
                    item.CurrencyId = System.Convert.ToInt32(row[5]);
                if (!row.IsNull(6))
                    item.Terminal = System.Convert.ToInt32(row[6]);

                serieValues.Values.Add(item);
                values.Add(item);
            }
            this._series.Add(serieValues);

            return values;
        }

        /// <summary>
        /// The caller's list must be a List&lt;TotalPurchasesPerMonthData&gt; or the cast throws.
        /// The first series is refilled only when one already exists.
        /// </summary>
        public override void SetValues(IList values)
        {
            // The list is kept by reference, so later changes made by the caller show in Values.
            this._values = (List<TotalPurchasesPerMonthData>)values;

            // With no series yet, only the grid rows change; the chart stays empty until
            // GetValuesFromDataTable builds a series.
            if (this._series != null && this._series.Count > 0)
            {
                var serie = this._series[0];
                serie.Values.Clear();
                foreach (TotalPurchasesPerMonthData item in this._values)
                {
                    serie.Values.Add(item);
                }
            }
        }

        #endregion

        #region ChartReport Inherit Params and Methods

        /// <summary>
        /// A fixed identity for this report; changing it breaks anything that looks the report up
        /// by this value.
        /// </summary>
        public override string ReportGuid => "FB82F94D-A400-4EC9-B51E-CDC25AD396F0";

        public override string ChartName => this.Name;

        public override string Description => Language.Translate(40524);

        /// <summary>
        /// An XY diagram drawn as bars, one per row, with DateHolder on the argument axis.
        /// </summary>
        public override DiagramType DiagramType => DiagramType.XYSeries;

        public override SeriesType SeriesType => SeriesType.Bar;

        /// <summary>
        /// These member names are plain strings that must match TotalPurchasesPerMonthData
        /// properties, so renaming DateHolder or Total requires updating them here.
        /// </summary>
        public override string ArgumentDataMember => "DateHolder";

        public override string ValueDataMember => "Total";

        public override string DisplayName => Language.Translate(40524);

        public override List<ChartSeries> Series => this._series;

        /// <summary>
        /// Values on the chart are formatted as currency, in line with Total being a money amount.
        /// </summary>
        public override MyNumericFormat MyNumericFormat => MyNumericFormat.Currency;

        public override Boolean ShowSeriesLabel => true;

        public override MyPointView MyPointView => MyPointView.Argument;
        #endregion


    }
}
