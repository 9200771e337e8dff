/*
 * Builds a report of document amounts summed per calendar month and per year for one document
 * type, sales orders or purchase orders, fixed by the concrete subclass. The constructor calls
 * SetupParams to create the period, tax and terminal parameters and attach their selection-changed
 * handlers. Those handlers keep _withTaxes and terminalFilterSelected up to date, and GetQuery
 * reads them when composing the SQL. Refresh sends the query with ParameterGroups to
 * ReportDataProvider, turns the returned table into TotalPerYearMonthData rows and signals
 * ReportRefreshed. TotalItemsPerMonthData describes the same fourteen-value row layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.Collections.Generic;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// Abstract base for both year/month reports. The document type supplied by the subclass
    /// decides the title, the amount sign, the DocumentType filter and Id.
    /// </summary>
    [ClassTranslation(46311)]
    [ReportDataType(typeof(TotalPerYearMonthData))]
    public abstract class TotalPerYearMonthReport : ReportBase
    {
        #region Properties
        /// <summary>
        /// Returns a fixed key naming the column generator the report framework applies to this
        /// report's grid.
        /// </summary>
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }
        #endregion

        #region Variables and Consts
        #region Parameter screen display
 
        /// <summary>
        /// Terminal mode codes. They serve as list keys, as switch cases in the mode handler and in
        /// GetQuery's test for adding a terminal condition.
        /// </summary>
        const int terminalFilterType_General = 1;
        const int terminalFilterType_ByTerminal = 2;
        const int terminalFilterType_AllTerminals = 3;

        private ReportParameterList<int> _taxes;
        private ReportParameterList<int> _initialYear;
        private ReportParameterList<int> _finalYear;
        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Copy of the terminal mode taken by TerminalFilterTypeSelectionChanged, holding 0 until
        /// that handler first runs. GetQuery adds a terminal condition only when this equals
        /// terminalFilterType_ByTerminal.
        /// </summary>
        private int terminalFilterSelected;
        private ReportParameterList<int> _terminal;

        #endregion

        #region Variables

        /// <summary>
        /// Current report rows, swapped wholesale by Refresh or SetValues. Because it starts as an
        /// empty list, Values returns an empty list before the first refresh.
        /// </summary>
        private List<TotalPerYearMonthData> _values = new List<TotalPerYearMonthData>();
        /// <summary>
        /// Assigned only in the constructor, and stays empty for document types other than
        /// SalesOrder and PurchaseOrder.
        /// </summary>
        private readonly string _name = string.Empty;
        #region Data columns of the report
        private readonly ObservableCollection<Column> _columns;
        #endregion
        /// <summary>
        /// True only after the tax list has been set to 1 and its handler has run. GetQuery then
        /// sums TotalAmount instead of TotalNetAmount.
        /// </summary>
        private bool _withTaxes;
        private readonly EDocumentType _docType;
        #endregion

        #region Values
        public override IList Values
        {
            get { return _values; }
        }

        #endregion
        #endregion

        /// <summary>
        /// Runs the freshly built query with ParameterGroups and maps the result into _values. A
        /// null table leaves the earlier rows unchanged. Subscribers to ReportRefreshed are
        /// notified whether or not new rows arrived.
        /// </summary>
        public override void Refresh()
        {
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(
                GetQuery(),
                ParameterGroups);
            if (dataTable != null)
            {
                _values = (List<TotalPerYearMonthData>) GetValuesFromDataTable(dataTable);
            }
            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the report name
        /// </summary>
        public override string Name
        {
            get { return _name; }
        }

        //###section UIParams
        protected TotalPerYearMonthReport(EDocumentType docType)
        {
            _docType = docType;

            // Parameter setup comes first, so ParameterGroups are ready when construction ends.
            SetupParams();
            // The GetColumns extension derives the column list from the TotalPerYearMonthData type
            // once, and Columns returns that stored list.
            _columns = typeof(TotalPerYearMonthData).GetColumns();
            // Each of the two supported document types gets its own translated title. The return
            // stops the sales case before the purchase test.
            if (_docType == EDocumentType.SalesOrder)
            {
                _name = Language.Translate(46312);
                return;
            }

            if (_docType == EDocumentType.PurchaseOrder)
            {
                _name = Language.Translate(46313);
            }
        }

        /// <summary>
        /// Turns each terminal in GlobalVars.GlobalListTerminals into a picker entry keyed by Id,
        /// with text such as "7 [Kitchen]" for Id 7 and description Kitchen. It returns an empty
        /// list when there are no terminals.
        /// </summary>
        public List<KeyValuePair<int, string>> PopulateTerminal()
        {
            List<KeyValuePair<int, string>> lstTerminals = new List<KeyValuePair<int, string>>();

            foreach (TerminalIdentification t in GlobalVars.GlobalListTerminals)
            {
                lstTerminals.Add(new KeyValuePair<int, string>(t.Id, t.Id + " [" + t.Description + "]"));
            }
            return lstTerminals;
        }

        //###section UIParamsEnd


        /// <summary>
        /// Dados a serem apresentados no relatorio
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof(TotalPerYearMonthData); }
        }

        /// <summary>
        /// Creates all parameters and registers the period, tax and terminal groups in that order.
        /// It attaches the handlers that are the only place this class updates _withTaxes and
        /// terminalFilterSelected.
        /// </summary>
        void SetupParams()
        {
            // For current year Y, the start year defaults to Y-5 and can be chosen from Y down to
            // Y-10.
            _initialYear = new ReportParameterList<int>
            {
                Name = "InitialDate",
                Caption = Language.Translate(43328),  //"Start date",
                ParamHolder = "@initialDate",
                Value = DateTime.Now.Year - 5,
                ValueList = PopulateXYears(10),
                ValueWidth = 100,
                Dynamic = false
            };
            
            // The end year defaults to Y and is chosen from Y down to Y-8. Since the WHERE keeps
            // years between start and end inclusive, choosing a start year after the end year
            // returns no rows.
            _finalYear = new ReportParameterList<int>
            {
                Name = "EndDate",
                Caption = Language.Translate(43331),  //"End date",
                ParamHolder = "@finalDate",
                Value = DateTime.Now.Year,
                ValueList = PopulateXYears(8),
                ValueWidth = 100,
                Dynamic = false
            };
            
            // Basic Period parameters
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))  //"Period"
            {
                Parameters = new List<ReportParameter>
                {
                    _initialYear,
                    _finalYear                 
                }
            });
            ReportParameterGroup grpOptions;

            #region Taxes filter
            // Tax list keyed 1 for with taxes and 0 for without. Its default 0 matches the initial
            // false _withTaxes, so net amounts are used until the selection changes.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978),  //"Taxes:",
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1,Language.Translate(32986)),  //"With taxes"
                    new KeyValuePair<int, string>(0,Language.Translate(32987)),  //"Without taxes"
                }
            };

            _taxes.SelectionChanged += TaxesTypeSelectionChanged;
            #endregion filter

            #region Terminal Filter

            // Terminal mode list starting on the general code. GetQuery relies on
            // terminalFilterSelected, which only the SelectionChanged handler attached below
            // updates.
            _terminalFilterType = new ReportParameterList<int>
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(32994),  //"Terminals",
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(terminalFilterType_General,Language.Translate(32995)),  //"Fiscal"
                    new KeyValuePair<int, string>(terminalFilterType_ByTerminal,Language.Translate(32996)),  //"By Terminal"
                    new KeyValuePair<int, string>(terminalFilterType_AllTerminals,Language.Translate(32997)), // "All"
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            _terminalFilterType.SelectionChanged += TerminalFilterTypeSelectionChanged;

            // Single-terminal picker. Its ParamHolder name becomes the value side of GetQuery's
            // terminal condition, and the mode handler shows or hides it.
            _terminal = new ReportParameterList<int>
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate(32998),  //"Terminal:",
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = 1,
                Dynamic = false,
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = PopulateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            // Basic filters parameters
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))  //"Period"
            {
                Parameters = new List<ReportParameter>
                {
                    _taxes
                }
            });
            // The terminal mode list and the terminal picker sit side by side in the last group.
            grpOptions = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };

            grpOptions.Parameters.Add(_terminalFilterType);
            grpOptions.Parameters.Add(_terminal);
            ParameterGroups.Add(grpOptions);
            #endregion
        }

        /// <summary>
        /// Returns the current year followed by the given number of earlier years, newest first,
        /// with the year as both key and text. For example, years = 10 yields 11 entries from Y
        /// down to Y-10, and years = 0 yields only Y.
        /// </summary>
        public List<KeyValuePair<int, string>> PopulateXYears(int years)
        {
            List<KeyValuePair<int, string>> lstYears = new List<KeyValuePair<int, string>>();            

            for (var i = 0; i <= years; i++)
            {
                lstYears.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));                
            }

            return lstYears;
        }
        
        #region Filtering Events

        /// <summary>
        /// Makes the terminal picker visible only for by-terminal mode and records the chosen mode.
        /// An unknown code matches no case, so visibility and terminalFilterSelected keep their
        /// earlier values.
        /// </summary>
        void TerminalFilterTypeSelectionChanged(object sender, EventArgs e)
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

        void TaxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Only the value 1 switches taxes on. Every other value turns them off.
            _withTaxes = _taxes.Value == 1;
        }
        #endregion

        /// <summary>
        /// Query of the data
        ///  Parameters Numeration: #0: Start Year, #1: End Year #2:... 
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Purchases get a leading minus sign. With CurrencyRate 2 and TotalNetAmount 50, a
            // purchase contributes -100 when CashierFlow is 1 and +100 when CashierFlow is 2,
            // while a sale contributes +100 and -100.
            string negativeSign = string.Empty;
            if (_docType == EDocumentType.PurchaseOrder)
            {
                negativeSign = "-";
            }
            // The amount expression is scaled by CurrencyRate and padded with spaces so it joins
            // the SQL text cleanly.
            string totalValue = _withTaxes
                ? " " + negativeSign + "db.CurrencyRate * db.TotalAmount "
                : " " + negativeSign + "db.CurrencyRate * db.TotalNetAmount ";
            // In by-terminal mode this adds a comparison of db.TERMINAL with the placeholder
            // @terminals. In every other mode it adds nothing, so all terminals are included.
            string strTerminalFilter = terminalFilterSelected == terminalFilterType_ByTerminal
                ? " AND db.TERMINAL = " + _terminal.ParamHolder + " "
                : string.Empty;
            // The query returns the year, twelve month sums and Total, fourteen columns in the
            // same order GetValuesFromDataTable expects. A month with no matching rows sums to 0
            // through if(...,0), and a year with no matching rows yields no row. WhereClause,
            // filling the WHERE_CLAUSE marker before GROUP BY, keeps the chosen document type,
            // non-zero CashierFlow, items.InformativeTax = 0, the inclusive year range and any
            // terminal condition.
            ReportQuery reportQuery = new ReportQuery
            {
                Sql = @"Select 
                                year(db.CloseDate),
                                sum(if(month(db.CloseDate) = 1,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 2,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then - 1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 3,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 4,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 5,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 6,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 7,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 8,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 9,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 10,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 11,
                                case
                                when DocType.Cashierflow = 1 then " + totalValue + @"
                                when DocType.Cashierflow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 12,
                                case
                                when DocType.CashierFlow = 1 then " + totalValue + @"
                                when DocType.CashierFlow = 2 then -1 * " + totalValue + @"
                                else 0
                            end, 0)),
                    sum(case
                            when DocType.CashierFlow = 1 then " + totalValue + @"
                            when DocType.CashierFlow = 2 then -1 * " + totalValue + @"
                            else 0.000
                        end) AS Total
            	FROM documentsbodys as db
                        inner join
                     documentsheaders as dh ON dh.Guid = db.DocumentGuid
                        inner join 
                     items on db.ItemKeyId = items.KeyId
                        left join 
                     xconfigdocumentstypes DocType ON DocType.Id = db.DocumentTypeId " + ReportQuery.WHERE_CLAUSE + @"
                        GROUP BY year(db.CloseDate)",
                WhereClause = string.Format(@"WHERE DocType.DocumentType = {0} 
                                AND DocType.CashierFlow <> 0 AND items.InformativeTax = 0 
                                AND YEAR(db.CloseDate) >= {1}
                                AND  YEAR(db.CloseDate) <= {2}{3}",
                                (int)_docType,
                                _initialYear.Value,
                                _finalYear.Value,
                                strTerminalFilter),
                DataTableName = "TotalPerYearMonthData"
            };

            // A new query is built on every call, so the current parameter state is always read.
            return reportQuery;
        }

        /// <summary>
        /// List of columns in the report's results
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Creates the fields from the data returned 
        /// from the query
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Maps each row by column index: 0 is the year, 1 to 12 are January to December and 13
            // is Total. NULL cells are skipped, leaving 0.
            var result = new List<TotalPerYearMonthData>(dataTable.Rows.Count);

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow row = dataTable.Rows[i];
                TotalPerYearMonthData data = new TotalPerYearMonthData();

                // Convert handles whatever numeric type the provider uses for the year and the
                // decimal sums.
                if (!row.IsNull(0)) data.Year = Convert.ToInt32(row[0]);
                if (!row.IsNull(1)) data.Total_Jan = Convert.ToDecimal(row[1]);
                if (!row.IsNull(2)) data.Total_Feb = Convert.ToDecimal(row[2]);
                if (!row.IsNull(3)) data.Total_Mar = Convert.ToDecimal(row[3]);
                if (!row.IsNull(4)) data.Total_Apr = Convert.ToDecimal(row[4]);
                if (!row.IsNull(5)) data.Total_May = Convert.ToDecimal(row[5]);
                if (!row.IsNull(6)) data.Total_Jun = Convert.ToDecimal(row[6]);
                if (!row.IsNull(7)) data.Total_Jul = Convert.ToDecimal(row[7]);
                if (!row.IsNull(8)) data.Total_Aug = Convert.ToDecimal(row[8]);
                if (!row.IsNull(9)) data.Total_Set = Convert.ToDecimal(row[9]);
                if (!row.IsNull(10)) data.Total_Oct = Convert.ToDecimal(row[10]);
                if (!row.IsNull(11)) data.Total_Nov = Convert.ToDecimal(row[11]);
                if (!row.IsNull(12)) data.Total_Dec = Convert.ToDecimal(row[12]);
                if (!row.IsNull(13)) data.Total = Convert.ToDecimal(row[13]);

                result.Add(data);
            }

            return result;
        }

        /// <summary>
        /// Sets the rows directly without a query. The cast throws InvalidCastException for a
        /// non-null list of any other type.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalPerYearMonthData>)values;
        }

        /// <summary>
        /// Returns the document type's enum name, e.g. "PurchaseOrder", so each concrete report has
        /// a different Id.
        /// </summary>
        public override string Id
        {
            get { return _docType.ToString(); }
        }

        /// <summary>
        /// Both subclasses replace this with their own identifier.
        /// </summary>
        public override string ReportGuid
        {
            get { return "4641648C-23CF-4957-BFD4-E2BCABAC8B2B"; }
        }
    }

    /// <summary>
    /// Sales variant: SalesOrder keeps the natural sign and selects the sales title.
    /// </summary>
    [ClassTranslation(46312)]
    [ReportDataType(typeof(TotalPerYearMonthData))]
    public class TotalSalesPerYearMonthReport : TotalPerYearMonthReport
    {
        public TotalSalesPerYearMonthReport()
            : base(EDocumentType.SalesOrder)
        {
        }

        public override string ReportGuid
        {
            //Automatic generated by tool_GenerateGuidsForNewReports
            get { return "27A1333D-AB34-4F94-8E59-C1D490D53176"; }
        }
    }

    /// <summary>
    /// Purchase variant: PurchaseOrder makes GetQuery negate amounts and selects the purchase
    /// title.
    /// </summary>
    [ClassTranslation(46313)]
    [ReportDataType(typeof(TotalPerYearMonthData))]
    public class TotalPurchasesPerYearMonthReport : TotalPerYearMonthReport
    {
        public TotalPurchasesPerYearMonthReport()
            : base(EDocumentType.PurchaseOrder)
        {
        }
        public override string ReportGuid
        {
            //Automatic generated by tool_GenerateGuidsForNewReports
            get { return "31D03F0E-0B7F-41B4-BF9A-E1ECD54E355E"; }
        }
    }

    /// <summary>
    /// Holds one row of a year, twelve monthly amounts and a total. Each member carries a localized
    /// display-name key, and the amounts use the amount cell template, in the same order as the
    /// report query's columns.
    /// </summary>
    public class TotalItemsPerMonthData
    {

        [DisplayNameLocalized(10346)]
        public int Year { get; set; }

        [DisplayNameLocalized(10356)]
        [AmountCellTemplate]
        public decimal Total_Jan { get; set; }

        [DisplayNameLocalized(10357)]
        [AmountCellTemplate]
        public decimal Total_Feb { get; set; }

        [DisplayNameLocalized(10358)]
        [AmountCellTemplate]
        public decimal Total_Mar { get; set; }

        [DisplayNameLocalized(10359)]
        [AmountCellTemplate]
        public decimal Total_Apr { get; set; }

        [DisplayNameLocalized(10360)]
        [AmountCellTemplate]
        public decimal Total_May { get; set; }

        [DisplayNameLocalized(10361)]
        [AmountCellTemplate]
        public decimal Total_Jun { get; set; }

        [DisplayNameLocalized(10362)]
        [AmountCellTemplate]
        public decimal Total_Jul { get; set; }

        [DisplayNameLocalized(10363)]
        [AmountCellTemplate]
        public decimal Total_Aug { get; set; }

        [DisplayNameLocalized(10364)]
        [AmountCellTemplate]
        public decimal Total_Set { get; set; }

        [DisplayNameLocalized(10365)]
        [AmountCellTemplate]
        public decimal Total_Oct { get; set; }

        [DisplayNameLocalized(10366)]
        [AmountCellTemplate]
        public decimal Total_Nov { get; set; }

        [DisplayNameLocalized(10367)]
        [AmountCellTemplate]
        public decimal Total_Dec { get; set; }

        [DisplayNameLocalized(35132)]
        [AmountCellTemplate]
        public decimal Total { get; set; }
    }
}
