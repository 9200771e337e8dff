/*
 * Builds a yearly report of one item's monthly totals for either sales (ECF) or purchase (COD)
 * documents, chosen by the concrete subclass. The constructor registers the parameter groups, and
 * two selection handlers copy the taxes and terminal-filter choices into fields. GetQuery reads
 * those fields, so they must be set before the query is built. Refresh runs that query through
 * ReportDataProvider and maps each row, one per year, into TotalItemsPerMonthData by column
 * position. Two further data classes describe per-document item rows with a computed total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Framework;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// Shared base for the sales and purchase variants; the document type passed by the subclass
    /// picks the name, the SQL sign and the document-type filter.
    /// </summary>
    [ClassTranslation(46269)]
    [ReportDataType(typeof(TotalItemsPerMonthData))]
    public abstract class TotalItemsPerMonthReport : ReportBase
    {
        /// <summary>
        /// Terminal filter modes used both as list values and in comparisons; only ByTerminal adds
        /// a SQL condition.
        /// </summary>
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

        private ReportParameterLookup<string, ItemBE> _item;
        private ReportParameterList<int> _taxes;
        private ReportParameterList<int> _initialYear;
        private ReportParameterList<int> _finalYear;
        private ReportParameterList<int> _terminalFilterType;

        /// <summary>
        /// Copy of the last selected filter mode, read by GetQuery. It holds 0 until the first
        /// selection event, and 0 matches no mode, so no terminal condition is added.
        /// </summary>
        private int terminalFilterSelected;
        private ReportParameterList<int> _terminal;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// Replaced on each Refresh that returns data; otherwise it keeps the previous rows.
        /// </summary>
        List<TotalItemsPerMonthData> _values = new List<TotalItemsPerMonthData>();

        /// <summary>
        /// Stays empty for any document type other than ECF or COD.
        /// </summary>
        private readonly string _name = string.Empty;
        private readonly ObservableCollection<Column> _columns;
        /// <summary>
        /// True only when the taxes parameter is 1; it is false by default, which matches the
        /// parameter's default of 0.
        /// </summary>
        private bool _withTaxes;

        readonly EDocumentType _docType;
        /// <summary>
        /// SetupParams runs first so ParameterGroups is filled before anything reads it; the
        /// columns come from the data type's attributes.
        /// </summary>
        protected TotalItemsPerMonthReport(EDocumentType docType)
        {
            _docType = docType;
            SetupParams();
            _columns = typeof(TotalItemsPerMonthData).GetColumns();

            switch (_docType)
            {
                case EDocumentType.ECF:
                    _name = Language.Translate(46270);
                    break;
                case EDocumentType.COD:
                    _name = Language.Translate(46271);
                    break;
            }
        }

        /// <summary>
        /// Builds one entry per known terminal, labelled "Id [Description]"; for example, id 3 with
        /// description Bar gives "3 [Bar]". An empty terminal list gives an empty list.
        /// </summary>
        public List<KeyValuePair<int, string>> PopulateTerminal()
        {
            List<KeyValuePair<int, string>> listofPairs = new List<KeyValuePair<int, string>>();

            foreach (TerminalIdentification terminal in GlobalVars.GlobalListTerminals)
            {
                listofPairs.Add(new KeyValuePair<int, string>(terminal.Id, terminal.Id.ToString() + " [" + terminal.Description + "]"));
            }

            return listofPairs;
        }

        /// <summary>
        /// Adds four groups in display order: item, year range, taxes, and a horizontal row with
        /// the terminal filter mode and terminal list. The terminal list is filled once here, so
        /// terminals added later do not appear.
        /// </summary>
        void SetupParams()
        {
            _item = new ReportParameterLookup<string, ItemBE>
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = string.Empty,
                ParamHolder = "@p_item",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090)) { Parameters = new List<ReportParameter> { _item } });

            // Defaults to five years before the current one, picked from the same eleven-year list
            // as the final year.
            _initialYear = new ReportParameterList<int>()
            {
                Name = "InitialDate",
                Caption = Language.Translate(43328),
                ParamHolder = "@initialDate",
                Value = DateTime.Now.Year - 5,
                ValueList = PopulateYears(10),
                ValueWidth = 100,
                Dynamic = false
            };

            _finalYear = new ReportParameterList<int>()
            {
                Name = "EndDate",
                Caption = Language.Translate(43331),
                ParamHolder = "@finalDate",
                Value = DateTime.Now.Year,
                ValueList = PopulateYears(10),
                ValueWidth = 100,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _initialYear, _finalYear } });

            // Value 1 means amounts with taxes and 0 means net amounts; the handler below maps
            // this to _withTaxes.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Caption = Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int,string>(1,Language.Translate(32986)),
                    new KeyValuePair<int,string>(0,Language.Translate(32987))
                }
            };

            // Without this subscription _withTaxes would never change and the query would always
            // use net amounts.
            _taxes.SelectionChanged += TaxesTypeSelectionChanged;

            _terminalFilterType = new ReportParameterList<int>()
            {
                Name = "Terminals",
                Caption = Language.Translate(32994),
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int,string>(terminalFilterType_General,Language.Translate(32995)),
                    new KeyValuePair<int,string>(terminalFilterType_ByTerminal,Language.Translate(32996)),
                    new KeyValuePair<int,string>(terminalFilterType_AllTerminals,Language.Translate(32997))
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            // Keeps terminalFilterSelected and the terminal list's visibility in step with the
            // chosen mode.
            _terminalFilterType.SelectionChanged += TerminalFilterTypeSelectionChanged;


            // Its ParamHolder is placed in the WHERE clause only in ByTerminal mode; the handler
            // shows the list only in that mode.
            _terminal = new ReportParameterList<int>()
            {
                Name = "terminals",
                Caption = Language.Translate(32998),
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = 1,
                Dynamic = false,
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = this.PopulateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _taxes } });
            // Horizontal row holding the mode list and the terminal list side by side.
            var filtersRow = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(2),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            filtersRow.Parameters.Add(_terminalFilterType);
            filtersRow.Parameters.Add(_terminal);
            ParameterGroups.Add(filtersRow);
        }

        /// <summary>
        /// Returns years + 1 entries counting down from the current year; if the current year is Y,
        /// 10 gives Y, Y-1 … Y-10. A negative count gives an empty list.
        /// </summary>
        public List<KeyValuePair<int, string>> PopulateYears(int years)
        {
            List<KeyValuePair<int, string>> listOf = new List<KeyValuePair<int, string>>();

            for (int i = 0; i <= years; i++)
            {
                listOf.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }

            return listOf;
        }

        /// <summary>
        /// Each known mode sets visibility and the stored mode and then returns; an unknown value
        /// leaves both unchanged.
        /// </summary>
        private void TerminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            if (_terminalFilterType.Value == terminalFilterType_General)
            {
                _terminal.IsVisible = false;
                terminalFilterSelected = terminalFilterType_General;
                return;
            }

            if (_terminalFilterType.Value == terminalFilterType_ByTerminal)
            {
                _terminal.IsVisible = true;
                terminalFilterSelected = terminalFilterType_ByTerminal;
                return;
            }

            if (_terminalFilterType.Value == terminalFilterType_AllTerminals)
            {
                _terminal.IsVisible = false;
                terminalFilterSelected = terminalFilterType_AllTerminals;
                return;
            }
        }

        /// <summary>
        /// Recomputes the flag on every change, so GetQuery always sees the latest choice.
        /// </summary>
        private void TaxesTypeSelectionChanged(object sender, EventArgs e)
        {
            _withTaxes = _taxes.Value == 1;
        }

        /// <summary>
        /// Passes ParameterGroups along with the query so the provider can resolve the ParamHolder
        /// names. A null result keeps the old values, and ReportRefreshed is raised in both cases.
        /// </summary>
        public override void Refresh()
        {
            var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            if (data != null)
            {
                // The cast holds because GetValuesFromDataTable always returns a
                // List<TotalItemsPerMonthData>.
                _values = (List<TotalItemsPerMonthData>)GetValuesFromDataTable(data);
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override string Name => _name;

        public override IList Values => _values;

        public override Type ValuesType => typeof(TotalItemsPerMonthData);

        /// <summary>
        /// Builds the SQL from the current field values, so it has to be called again after
        /// parameters change.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // For COD a leading minus is put on the amount expression, which flips the sign of
            // every purchase amount relative to sales.
            var symbol = string.Empty;
            if (_docType == EDocumentType.COD)
            {
                symbol = "-";
            }

            // Amount per line is the currency rate times the gross or net total; for COD with
            // taxes this gives " -db.CurrencyRate * db.TotalAmount ".
            var totalType = _withTaxes
                                ? $" {symbol}db.CurrencyRate * db.TotalAmount "
                                : $" {symbol}db.CurrencyRate * db.TotalNetAmount ";

            string terminals = string.Empty;

            // General and AllTerminals both leave the terminal condition out; only ByTerminal
            // narrows to the selected terminal.
            if (terminalFilterSelected == terminalFilterType_ByTerminal)
            {
                terminals = " AND db.TERMINAL = " + _terminal.ParamHolder;
            }

            // Column 0 is the year, columns 1–12 are month sums, and column 13 is the yearly
            // Total. Each month column adds a line's amount when the month matches and the line's
            // CashierFlow is 1, subtracts it when CashierFlow is 2, and otherwise adds 0. For
            // example, an ECF line of 100 and a CashierFlow 2 line of 30, both in March, give 70
            // in column 3 and 70 in Total. The WHERE clause keeps the chosen item and document
            // type, nonzero CashierFlow, items with InformativeTax 0 and the inclusive year range.
            // Rows are grouped per year.
            var query = new ReportQuery
            {
                Sql =
            $@"Select 
                                year(db.CloseDate),
                                sum(if(month(db.CloseDate) = 1,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 2,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then - 1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 3,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 4,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 5,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 6,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 7,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 8,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 9,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 10,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 11,
                                case
                                when DocType.Cashierflow = 1 then {totalType}
                                when DocType.Cashierflow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 12,
                                case
                                when DocType.CashierFlow = 1 then {totalType}
                                when DocType.CashierFlow = 2 then -1 * {totalType}
                                else 0
                            end, 0)),
                    sum(case
                            when DocType.CashierFlow = 1 then {totalType}
                            when DocType.CashierFlow = 2 then -1 * {totalType}
                            else 0.000
                        end) AS Total
            	FROM documentsbodys as db
                        inner join
                     documentsheaders as dh ON dh.Guid = db.DocumentGuid
                        inner join 
                     items on db.ItemKeyId = items.KeyId
                        left join 
                     xconfigdocumentstypes DocType ON DocType.Id = db.DocumentTypeId
                {ReportQuery.WHERE_CLAUSE}
                {ReportQuery.OTHER_CLAUSES};",
                WhereClause =
                $@"WHERE 
                                    db.ItemKeyId = {_item.ParamHolder}
                                    AND DocType.DocumentType = {(int)_docType}
                                    AND DocType.CashierFlow <> 0
                                    AND items.InformativeTax = 0
                                    AND YEAR(db.CloseDate) >= {_initialYear.Value}
                                    AND YEAR(db.CloseDate) <= {_finalYear.Value}{terminals}",

                OtherClauses = "GROUP BY year(db.CloseDate)",
                DataTableName = "TotalItemsPerMonthDataReport"
            };

            return query;
        }

        public override ObservableCollection<Column> Columns => _columns;

        /// <summary>
        /// Maps columns by position, so this order must match the SELECT list in GetQuery. An empty
        /// table gives an empty list.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var result = new List<TotalItemsPerMonthData>();
            for (int i = 0; i < data.Rows.Count; i++)
            {
                DataRow row = data.Rows[i];
                var value = new TotalItemsPerMonthData
                {
                    Year = row.GetValueOrFallback<int>(0),
                    Total_Jan = row.GetValueOrFallback<decimal>(1),
                    Total_Feb = row.GetValueOrFallback<decimal>(2),
                    Total_Mar = row.GetValueOrFallback<decimal>(3),
                    Total_Apr = row.GetValueOrFallback<decimal>(4),
                    Total_May = row.GetValueOrFallback<decimal>(5),
                    Total_Jun = row.GetValueOrFallback<decimal>(6),
                    Total_Jul = row.GetValueOrFallback<decimal>(7),
                    Total_Aug = row.GetValueOrFallback<decimal>(8),
                    Total_Set = row.GetValueOrFallback<decimal>(9),
                    Total_Oct = row.GetValueOrFallback<decimal>(10),
                    Total_Nov = row.GetValueOrFallback<decimal>(11),
                    Total_Dec = row.GetValueOrFallback<decimal>(12),
                    Total = row.GetValueOrFallback<decimal>(13)
                };

                result.Add(value);
            }
            return result;
        }

        /// <summary>
        /// The argument must be a List&lt;TotalItemsPerMonthData&gt;; any other IList type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalItemsPerMonthData>)values;
        }

        /// <summary>
        /// The document type's name, so the sales and purchase variants get different Ids.
        /// </summary>
        public override string Id => _docType.ToString();
        public override string ReportGuid => "0EF0AFE4-B3C6-4E2E-8939-ABE0F99A809F";
    }

    /// <summary>
    /// Sales variant: ECF documents with amounts taken as they are.
    /// </summary>
    [ClassTranslation(46270)]
    [ReportDataType(typeof(TotalItemsPerMonthData))]
    public class TotalSalesItemsPerMonthReport : TotalItemsPerMonthReport
    {
        public TotalSalesItemsPerMonthReport() : base(EDocumentType.ECF) { }
         
        public override string ReportGuid => "7480FE82-6E33-466A-A544-6C6B21C641E1";
    }

    /// <summary>
    /// Purchase variant: COD documents, whose amounts are negated in the SQL.
    /// </summary>
    [ClassTranslation(46271)]
    [ReportDataType(typeof(TotalItemsPerMonthData))]
    public class TotalPurchasesItemsPerMonthReport : TotalItemsPerMonthReport
    {
        public TotalPurchasesItemsPerMonthReport() : base(EDocumentType.COD) { }
         
        public override string ReportGuid => "E2237800-CFE4-4348-A933-D815C3150254";
    }

    /// <summary>
    /// One document and its item rows; Total is computed from the rows rather than stored.
    /// </summary>
    public class TotalItemsPerTableData
    {
        [BrowsableFlags(BrowsableFlagTypes.Remote)]
        [EntityLinkCellTemplate(typeof(DocumentBodyBE))]
        [DisplayNameLocalized(4124)]
        public int Id { get; set; }

        /// <summary>
        /// Sums TotalAmount over Document; an empty list gives 0, and a null list makes Sum throw
        /// ArgumentNullException.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Remote)]
        [DisplayNameLocalized(10202)]
        [ColumnWidth(250)]
        public decimal Total => Document.Sum(x => x.TotalAmount);

        [DisplayNameLocalized(30090)]
        public List<ItemsData> Document { get; set; }
    }

    /// <summary>
    /// One item line with amount, cost, profit and margin figures for display; CurrencyRate is held
    /// as a string and hidden from the grid.
    /// </summary>
    public class ItemsData
    {
        [DisplayNameLocalized(20182)]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(30129)]
        [ColumnWidth(250)]
        public string Description { get; set; }

        [DisplayNameLocalized(31595)]
        [ColumnWidth(250)]
        public decimal Quantity { get; set; }

        [DisplayNameLocalized(40074)]
        [AmountCellTemplate]
        public decimal TotalAmount { get; set; }

        [DisplayNameLocalized(35255)]
        [AmountCellTemplate]
        public decimal Cost { get; set; }

        [DisplayNameLocalized(35256)]
        [AmountCellTemplate]
        public decimal Profit { get; set; }

        [DisplayNameLocalized(35257)]
        [PercentageCellTemplate]
        public decimal CostMargin { get; set; }

        [DisplayNameLocalized(35258)]
        [PercentageCellTemplate]
        public decimal SalesMargin { get; set; }

        [Browsable(false)]
        public string CurrencyRate { get; set; }
    }
}
