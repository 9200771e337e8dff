/*
 * Builds a report of document amounts totalled per calendar month and per year, for sales orders
 * or purchase orders as chosen by the concrete subclass. The constructor builds the parameter
 * screen through SetupParams, whose selection-changed handlers copy the tax choice into _withTaxes
 * and the terminal mode into terminalFilterSelected. GetQuery combines that state with the two
 * selected years into one grouped SQL statement. Refresh runs the statement through
 * ReportDataProvider, maps each row with GetValuesFromDataTable into _values and then raises
 * ReportRefreshed. A changed tax or terminal choice reaches the SQL only after its handler has
 * run. TotalItemsPerMonthData has the same year, twelve-month and total layout as the query's
 * columns.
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
using EntityComponent = RalnoRa.DAL.EntityComponent;

namespace RalnoRa.GC.Reports.Reports
{
    #region Reports
    /// <summary>
    /// Shared base for both year/month reports. The document type passed up by the subclass
    /// constructor fixes the report name, the sign of amounts, the DocumentType filter and Id.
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
        /// Codes for the terminal mode list box. TerminalFilterTypeSelectionChanged switches on
        /// them, and GetQuery adds a terminal condition only for terminalFilterType_ByTerminal.
        /// </summary>
        const int terminalFilterType_General = 1;
        const int terminalFilterType_ByTerminal = 2;
        const int terminalFilterType_AllTerminals = 3;

        private ReportParameterList<int> _taxes;
        private ReportParameterList<int> _initialYear;
        private ReportParameterList<int> _finalYear;
        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Holds the last mode recorded by TerminalFilterTypeSelectionChanged and starts at the
        /// field default 0 until that handler runs. GetQuery treats every value other than
        /// terminalFilterType_ByTerminal alike and adds no terminal condition for them.
        /// </summary>
        private int terminalFilterSelected;
        private ReportParameterList<int> _terminal;

        #endregion

        #region Variables

        /// <summary>
        /// Rows shown by the report. Refresh or SetValues replace the whole list. It starts as an
        /// empty list, so Values returns an empty list before the first refresh.
        /// </summary>
        private List<TotalPerYearMonthData> _values = new List<TotalPerYearMonthData>();
        /// <summary>
        /// Set once in the constructor and left empty when the document type is neither SalesOrder
        /// nor PurchaseOrder.
        /// </summary>
        private readonly string _name = string.Empty;
        #region Data columns of the report
        private readonly ObservableCollection<Column> _columns;
        #endregion
        /// <summary>
        /// Mirrors the tax list, where 1 means with taxes. Only TaxesTypeSelectionChanged sets it,
        /// and GetQuery reads it to pick TotalAmount instead of TotalNetAmount.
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
        /// Builds the query from the current parameter state and runs it together with
        /// ParameterGroups, then replaces _values with the mapped rows. When the provider returns
        /// null, the previous rows stay in place. ReportRefreshed is raised in both cases if anyone
        /// is subscribed.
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

            // Parameters are created before the columns and the name, so the groups exist as soon
            // as the constructor finishes.
            SetupParams();
            // Column definitions come from the TotalPerYearMonthData type through the GetColumns
            // extension and are stored once for the Columns property.
            _columns = typeof(TotalPerYearMonthData).GetColumns();
            // Sales and purchase orders each get their own translated title. The early return
            // keeps the purchase check from running for sales.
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
        /// Builds the terminal picker entries from GlobalVars.GlobalListTerminals. Each key is the
        /// terminal Id and its text is the Id plus the description in brackets, e.g. Id 3 with
        /// description Bar gives "3 [Bar]". An empty global list gives an empty picker.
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
        /// Creates every parameter and adds three groups to ParameterGroups in display order: the
        /// period years, the tax choice, then the horizontal terminal options. The handlers
        /// attached here are the only code in this class that changes _withTaxes and
        /// terminalFilterSelected.
        /// </summary>
        void SetupParams()
        {
            // With current year Y, the start year defaults to Y-5 and the list offers Y down to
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
            
            // The end year defaults to Y and lists Y down to Y-8. The WHERE keeps YEAR(CloseDate)
            // between the two values inclusive, so a start year later than the end year yields no
            // rows.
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
            // Tax choice: 1 means amounts with taxes, 0 without. The default 0 agrees with
            // _withTaxes starting false, so amounts without taxes apply until the selection
            // changes.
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

            // Terminal mode list, defaulting to the general code 1. GetQuery never reads this
            // Value directly, only the terminalFilterSelected copy set by the handler.
            _terminalFilterType = new ReportParameterList<int>
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(32994),  //"Terminals",
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = 1,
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

            // Picks one terminal. The SQL terminal condition uses its ParamHolder name, and the
            // mode handler toggles whether it is visible.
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
            // The terminal mode list and the terminal picker share one horizontally laid out
            // group, added last.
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
        /// Lists the current year and then the given number of earlier years, newest first, with
        /// the year as both key and text. For example, years = 8 gives 9 entries from Y down to
        /// Y-8, and years = 0 gives only Y.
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
        /// Shows the terminal picker only in by-terminal mode and records the mode for GetQuery. A
        /// value outside the three codes matches no case and leaves both the visibility and
        /// terminalFilterSelected as they were.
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
            // Any tax value other than 1 counts as without taxes.
            _withTaxes = _taxes.Value == 1;
        }
        #endregion

        /// <summary>
        /// Query of the data
        ///  Parameters Numeration: #0: Start Year, #1: End Year #2:... 
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Purchases get a leading minus sign. For a purchase with CurrencyRate 1 and
            // TotalNetAmount 100, totalValue is -db.CurrencyRate * db.TotalNetAmount, which yields
            // -100 when CashierFlow is 1 and +100 when CashierFlow is 2. A sale yields +100 and
            // -100 in those cases.
            string negativeSign = string.Empty;
            if (_docType == EDocumentType.PurchaseOrder)
            {
                negativeSign = "-";
            }
            // Amounts are scaled by CurrencyRate. The spaces on both sides keep the fragment apart
            // from the surrounding SQL keywords.
            string totalValue = _withTaxes
                ? " " + negativeSign + "db.CurrencyRate * db.TotalAmount "
                : " " + negativeSign + "db.CurrencyRate * db.TotalNetAmount ";
            // Only by-terminal mode adds a condition, which compares db.TERMINAL with the picker's
            // placeholder name. The placeholder text goes into the SQL, and ParameterGroups go
            // along with the query to ExecuteQuery.
            string strTerminalFilter = terminalFilterSelected == terminalFilterType_ByTerminal
                ? " AND db.TERMINAL = " + _terminal.ParamHolder + " "
                : string.Empty;
            // The select returns fourteen columns in the order GetValuesFromDataTable reads them:
            // the year, one sum per month 1 to 12, then Total over all months. Each month sum adds
            // the signed amount only for rows closed in that month and 0 for other rows, so an
            // empty month reads 0. A year with no matching rows produces no output row.
            // WhereClause fills the ReportQuery.WHERE_CLAUSE marker placed before GROUP BY.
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

            // The caller owns the returned query, and a new one is built on every call, so it
            // always reflects the current parameter state.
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
            // Reads by position: column 0 is the year, 1 to 12 are January to December and 13 is
            // Total. A NULL cell leaves that property at its default 0.
            var result = new List<TotalPerYearMonthData>(dataTable.Rows.Count);

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow row = dataTable.Rows[i];
                TotalPerYearMonthData data = new TotalPerYearMonthData();

                // Convert.ToInt32 and Convert.ToDecimal accept whichever numeric type the provider
                // returns for the year and the sums.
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
        /// Replaces the rows without running a query. A non-null argument that is not a
        /// List&lt;TotalPerYearMonthData&gt; makes the cast throw InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalPerYearMonthData>)values;
        }

        /// <summary>
        /// Returns the enum name, e.g. "SalesOrder" for the sales report, so the two concrete
        /// reports get distinct Ids.
        /// </summary>
        public override string Id
        {
            get { return _docType.ToString(); }
        }

        /// <summary>
        /// Both concrete reports below override this with their own identifier.
        /// </summary>
        public override string ReportGuid
        {
            get { return "4641648C-23CF-4957-BFD4-E2BCABAC8B2B"; }
        }
    }

    /// <summary>
    /// Sales variant: passing SalesOrder keeps amounts positive for CashierFlow 1 and selects the
    /// translated sales title.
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
    /// Purchase variant: passing PurchaseOrder adds the minus sign in GetQuery and selects the
    /// purchase title.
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
    #endregion

    /// <summary>
    /// Row shape for a year, twelve monthly amounts and a total. Each member carries a localized
    /// display-name key, and the amounts use the amount cell template. The member order follows the
    /// report query's column order.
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
