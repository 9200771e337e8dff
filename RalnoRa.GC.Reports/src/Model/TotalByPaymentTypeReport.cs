/*
 * Builds a report that totals payment amounts by payment type over a chosen period, optionally
 * split or filtered by terminal. The constructor creates the parameter controls, and their
 * SelectionChanged handlers keep the hidden initial and final date parameters in step with the
 * period mode, year and month the user picks. The terminal handler also records the chosen filter
 * mode in a field that GetQuery reads when it fills the SQL template. Refresh formats the two
 * dates, runs the generated query through the report data provider, and turns the returned rows
 * into TotalByPaymentTypeData items exposed through Values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections.ObjectModel;
using System.Globalization;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Entities;
using System.Data.Common;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The period controls are split across two parameter groups: the mode selector sits alone in
    /// the first group, while the dates, year and month share the second, and the handlers switch
    /// their visibility.
    /// </summary>
    [ClassTranslation(31221)]
    [ReportDataType(typeof(TotalByPaymentTypeData))]
    public class TotalByPaymentTypeReport : ReportBase
    {

        /// <summary>
        /// Construtor da classe default
        /// </summary>
        public TotalByPaymentTypeReport()
        {
            // All parameter fields must exist before SetupParams runs its closing handler calls,
            // because those calls read _totals, _anualTotals, _monthlyTotals and
            // _terminalFilterType.
            SetupParams();

            // The column set is computed once here and then returned unchanged by the Columns
            // property.
            _columns = typeof(TotalByPaymentTypeData).GetColumns();
        }


        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }

        }

        /// <summary>
        /// Popula o Terminal.
        /// </summary>
        /// <returns>Retorna a lista de Terminais.</returns>
        public List<KeyValuePair<int, string>> populateTerminal()
        {

            // The list is built from GlobalVars.GlobalListTerminals at call time, so it only
            // reflects the terminals present when this report was constructed.
            var listTerminal = new List<KeyValuePair<int, string>>();

            foreach (var item in GlobalVars.GlobalListTerminals)
            {
                // Each key is the terminal id, which becomes the value bound to @terminals, and
                // the label shows the id with the description in brackets, for example id 3 with
                // description "Bar" gives "3 [Bar]".
                listTerminal.Add(new KeyValuePair<int, string>(item.Id, item.Id.ToString() + " [" + item.Description + "]"));
            }

            return listTerminal;
        }

        /// <summary>
        /// Popula os Nomes dos Meses.
        /// </summary>
        /// <returns>Retorna os Nomes dos Meses.</returns>
        public List<KeyValuePair<int, string>> populateMonthNames()
        {
            var months = new List<KeyValuePair<int, string>>();

            // In .NET, DateTimeFormat.MonthNames has 13 entries, the last empty for 12-month
            // calendars, so only indexes 0 to 11 are read.
            for (var i = 0; i <= 11; i++)
            {
                // Keys are 1-based so they line up with DateTime.Month: key 1 takes MonthNames[0]
                // and key 12 takes MonthNames[11].
                months.Add(new KeyValuePair<int, string>(i + 1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i]));
            }

            return months;
        }

        /// <summary>
        /// Popula os ultimos X Anos.
        /// </summary>
        /// <returns>Retorna os ultimos X Anos, onde X entra como parametro de entrada.</returns>
        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            var listLastYears = new List<KeyValuePair<int, string>>();

            // The bound is inclusive, so years + 1 entries are produced, newest first; with 10 and
            // current year Y the list runs from Y down to Y-10, eleven items.
            for (var i = 0; i <= years; i++)
            {
                listLastYears.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }

            return listLastYears;
        }

        /// <summary>
        /// Configuração dos parâmetros do relatório.
        /// </summary>
        private void SetupParams()
        {
            /* Definicoes da parte de "Período" */

            _totals = new ReportParameterList<int>()
            {
                Name = "Totais",
                Description = "",
                Caption = Language.Translate(32979), // Totais
                ParamHolder = "@totals",
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                      new KeyValuePair<int,string>(1, Language.Translate(32980)), // Mensais
                      new KeyValuePair<int,string>(2, Language.Translate(32981)), // Anuais
                      new KeyValuePair<int,string>(3, Language.Translate(32982)), // Intervalo 
                }
            };

            // Setup never calls this handler; the defaults already match its monthly branch, with
            // mode 1, dates created hidden, and the year handler at the end of setup filling in
            // the dates.
            _totals.SelectionChanged += totalsTypeSelectionChanged;

            // Mes
            _monthlyTotals = new ReportParameterList<int>()
            {
                Name = "Month",
                Description = Language.Translate(32983), // Mês
                Caption = Language.Translate(32984), // Mês
                ParamHolder = "@month",
                ValueList = populateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false
            };

            // This handler always rebuilds the range as a whole month, whatever the mode; the
            // month list is only made visible in mode 1.
            _monthlyTotals.SelectionChanged += monthlyTotalsTypeSelectionChanged;

            // Ano
            _anualTotals = new ReportParameterList<int>()
            {
                Name = "AnualTotals",
                Description = "",
                Caption = Language.Translate(32985), // Ano
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = populateLastXYears(10)
            };

            // Changing the year recomputes the range as a month or a whole year depending on the
            // current mode.
            _anualTotals.SelectionChanged += anualTotalsTypeSelectionChanged;

            // This first group holds only the mode selector; the list capacity of 2 is just an
            // initial size and doesn't limit the number of parameters.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>(2) { _totals }
            });

            /* Fim das definicoes do periodo */

            _initialDate = new ReportParameter<RalnoRa.Framework.Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989), // Data Inicial
                Caption = Language.Translate(32970), // Data Inicial
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@p_initialDate",
                IsVisible = false,
                Dynamic = false
            };


            // These start-of-year and end-of-year defaults are overwritten by the year handler
            // call at the end of setup.
            _finalDate = new ReportParameter<RalnoRa.Framework.Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990), // Data Final
                Caption = Language.Translate(32971), // Data Final
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@p_finalDate",
                IsVisible = false,
                Dynamic = false
            };

            /* Periodo */
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { (ReportParameter)_initialDate, (ReportParameter)_finalDate, (ReportParameter)_anualTotals, (ReportParameter)_monthlyTotals }
            });

            /* Fim parte do periodo */

            /* Definicoes da parte de "Ponto de Venda" */

            _terminalFilterType = new ReportParameterList<int>()
            {
                Name = "TerminalFilterType",
                Description = "",
                Caption = Language.Translate(32994), // Terminal a Filtrar
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                      new KeyValuePair<int,string>(terminalFilterType_General, Language.Translate(32995)), // Geral
                      new KeyValuePair<int,string>(terminalFilterType_ByTerminal, Language.Translate(32996)), // Por terminal
                      new KeyValuePair<int,string>(terminalFilterType_AllTerminals, Language.Translate(32997)), // Todos os terminais
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            // Registered before _terminal is created, but the handler is only invoked explicitly
            // after _terminal exists, since it dereferences _terminal.
            _terminalFilterType.SelectionChanged += terminalFilterTypeSelectionChanged;

            // Value 1 is only the preselected terminal id; the list stays hidden unless the filter
            // mode is "by terminal".
            _terminal = new ReportParameterList<int>()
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
                ValueList = populateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            // A horizontal group places the filter-type list box and the terminal list box side by
            // side.
            _viewBy = new ReportParameterGroup(Language.Translate(33013)) // Filtrar por
            {
                Parameters = new List<ReportParameter>(2),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };

            // The filter type is added first so it appears before the terminal list it controls.
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);

            /* Ponto de Venda */
            ParameterGroups.Add(_viewBy);
            /* Fim parte do ponto de venda */

            anualTotalsTypeSelectionChanged(null, null);
            // The preceding year-handler call fills the dates for the default monthly mode,
            // current year and month; this call hides _terminal and sets terminalFilterSelected to
            // General. Null sender and args are fine because neither handler reads them.
            terminalFilterTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// Maps the selected filter type to the visibility of the terminal list and to
        /// terminalFilterSelected; a value outside 1 to 3 matches no case and leaves both
        /// unchanged.
        /// </summary>
        void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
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

        void totalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Mode 1 shows the year and month selectors and sets the range from the first day of
            // the chosen month to the day returned by Date.DaysInMonth for that year and month.
            if (_totals.Value == 1) //monthly totals
            {
                _monthlyTotals.IsVisible = true;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, RalnoRa.Framework.Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else if (_totals.Value == 2) //anual totals
            {
                // Mode 2 hides the month but keeps the year, so for year Y the range becomes 1
                // January Y to 31 December Y.
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
            else //between dates
            {
                // Any other mode shows the free date pickers and resets them to the current
                // calendar year, discarding the range from the previous mode.
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;
                _initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1);
                _finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
            }
        }

        void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Both dates are rebuilt from the current year and month selections, so the year must
            // already be set before the month can produce a valid range.
            _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
            _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, RalnoRa.Framework.Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
        }

        void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // The else branch also covers mode 3, but in that mode the year list is hidden. The
            // call made during setup relies on _totals defaulting to 1.
            if (_totals.Value == 1)
            {
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, RalnoRa.Framework.Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else
            {
                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
        }

        #region Attributes
        /// <summary>
        /// These three constants are the keys used in _terminalFilterType's ValueList and are
        /// compared in both the handler and GetQuery.
        /// </summary>
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;
        private ReportParameterList<int> _totals;
        private ReportParameterList<int> _anualTotals;
        private ReportParameterList<int> _monthlyTotals;
        private ReportParameter<RalnoRa.Framework.Date> _initialDate;
        private ReportParameter<RalnoRa.Framework.Date> _finalDate;
        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Set by terminalFilterTypeSelectionChanged, which the setup calls once so the default
        /// mode applies before any user change.
        /// </summary>
        private int terminalFilterSelected;
        private ReportParameterList<int> _terminal;
        private ReportParameterGroup _viewBy;
        /// <summary>
        /// Starts as an empty list so Values is never null before the first Refresh; it is later
        /// replaced by Refresh or SetValues.
        /// </summary>
        private List<TotalByPaymentTypeData> _values = new List<TotalByPaymentTypeData>();
        private ObservableCollection<Column> _columns;

        #endregion

        /// <summary>
        /// Uses the same translation id as the class's ClassTranslation attribute.
        /// </summary>
        public override string Name
        {
            get { return Language.Translate(31221); }
        }

        public override IList Values { get { return _values; } }

        /// <summary>
        /// Runs the query for the current parameters, replaces _values when data comes back, and
        /// then raises ReportRefreshed.
        /// </summary>
        public override void Refresh()
        {
            // The dates are passed as yyyy-MM-dd strings because the SQL compares
            // DATE(...CreationDate) against @p_initialDate and @p_finalDate.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            // The parameter groups go along with the query; the placeholders in the SQL match the
            // ParamHolder names of these parameters.
            var dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // If no table comes back, the previous _values are kept and ReportRefreshed is still
            // raised.
            if (dataTable != null)
                _values = (List<TotalByPaymentTypeData>)GetValuesFromDataTable(dataTable);

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Matches the type named in the ReportDataType attribute and the item type that
        /// GetValuesFromDataTable produces.
        /// </summary>
        public override Type ValuesType
        {
            get
            {
                return typeof(TotalByPaymentTypeData);
            }
        }

        /// <summary>
        /// The inner query unions three sources into tabx. The first is invoice payment lines whose
        /// amount is Total × CurrencyRate, positive when CashierFlow is 1 and negative when it is
        /// 2. The second is tips, typed 0 for mechanism 'NU' and -1 otherwise, with terminal 0. The
        /// third is non-deleted 'RE' receipt payment lines, signed the same way. For example, 10 at
        /// rate 1.5 on a CashierFlow 2 document adds -15. The outer query sums by payment type,
        /// falls back to the tip descriptions {3} or {4} when no payment type row matches, and
        /// takes its terminal column and grouping from {0} and {2}.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            const string sqlTemplate = @"SELECT 
                                    tabx.PaymentTypeId,
                                    IFNULL(xconfigpaymenttypes.Description, 
                                        CASE 
                                            WHEN tabx.PaymentMechanism = 'NU' THEN '{3}'
                                            ELSE '{4}'
                                        END) AS Description,
                                    IFNULL(xconfigpaymenttypes.SendToCheckingAccount, '0') AS SendToCheckingAccount,
                                    SUM(tabx.Amount) AS Total,
                                    {0}
                                FROM
                                    (SELECT 
                                           invoicepaymentdetails.PaymentTypeId,
                                           '' AS PaymentMechanism,
                                            xconfigdocumentstypes.KeyId,
                                            invoicepaymentdetails.SerieId,
                                            invoicepaymentdetails.InvoiceNumber AS Number,
                                            CASE
                                                WHEN xconfigdocumentstypes.CashierFlow = 1 THEN (invoicepaymentdetails.Total * invoicepaymentdetails.CurrencyRate)
                                                WHEN xconfigdocumentstypes.CashierFlow = 2 THEN -(invoicepaymentdetails.Total * invoicepaymentdetails.CurrencyRate)
                                                ELSE 0
                                            END AS Amount,
                                            documentsHeaders.terminal
                                    FROM
                                        invoicepaymentdetails
                                    INNER JOIN documentsHeaders ON invoicepaymentdetails.InvoiceNumber = documentsheaders.number
                                        AND invoicepaymentdetails.SerieId = documentsheaders.serieid
                                        AND invoicepaymentdetails.DocumentTypeId = documentsheaders.Documenttypeid
                                    INNER JOIN xconfigdocumentstypes ON documentsheaders.documenttypeid = xconfigdocumentstypes.id
                                    WHERE
                                        DATE(documentsheaders.CreationDate) BETWEEN @p_initialDate AND @p_finalDate
                                            AND xconfigdocumentstypes.CashierFlow <> 0
                                            AND (xconfigdocumentstypes.DocumentType = 0 
                                            OR (xconfigdocumentstypes.DocumentType=2 
                                            AND xconfigdocumentstypes.InvoiceType='CC' 
                                            AND xconfigdocumentstypes.EntityType=0))
                                            {1}

                                        UNION ALL
                                            SELECT 
                                                CASE 
                                                    WHEN IPD.PaymentMechanism = 'NU' THEN 0 ELSE -1 
                                                END AS PaymentTypeId,
                                                IPD.PaymentMechanism,
                                                xconfigdocumentstypes.KeyId,
                                                IPD.SerieId,
                                                IPD.InvoiceNumber AS Number,
                                                IPD.TipValue AS Amount,
                                                0 as Terminal 
                                            FROM DocumentsHeaders AS DH
                                            INNER JOIN xconfigdocumentstypes ON DH.documenttypeid = xconfigdocumentstypes.id
                                            LEFT JOIN InvoicePaymentDetails AS IPD 
                                                ON DH.Number = IPD.InvoiceNumber 
                                                AND DH.SerieId = IPD.SerieId 
                                                AND DH.DocumentTypeId = IPD.DocumentTypeId  
                                            WHERE DATE(DH.CreationDate) BETWEEN @p_initialDate AND @p_finalDate
                                            AND IPD.TipValue > 0
    
                                    UNION ALL 
                                        SELECT 
                                            receiptsPaymentDetails.PaymentTypeId,
                                            receiptspaymentdetails.PaymentMechanism,
                                            xconfigdocumentstypes.KeyId,
                                            receiptsHeaders.Serieid,
                                            receiptsHeaders.Number,
                                            CASE
                                                WHEN xconfigdocumentstypes.CashierFlow = 1 THEN (receiptsPaymentDetails.NetAmount * receiptsPaymentDetails.CurrencyRate)
                                                WHEN xconfigdocumentstypes.CashierFlow = 2 THEN -(receiptsPaymentDetails.NetAmount * receiptsPaymentDetails.CurrencyRate)
                                                ELSE 0
                                            END AS Amount,
                                            receiptsHeaders.terminal
                                    FROM
                                        receiptsPaymentDetails                                    
                                    INNER JOIN receiptsHeaders ON receiptsPaymentDetails.DocumentGuid = receiptsHeaders.Guid
                                    INNER JOIN xconfigdocumentstypes ON receiptsHeaders.documenttypeid = xconfigdocumentstypes.id
                                    WHERE
                                        DATE(receiptsHeaders.CreationDate) BETWEEN @p_initialDate AND @p_finalDate
                                            AND xconfigdocumentstypes.CashierFlow <> 0
                                            AND xconfigdocumentstypes.DocumentType = 2
                                            AND xconfigdocumentstypes.InvoiceType = 'RE'
                                            AND receiptsHeaders.Deleted = 0
                                            {1}) AS tabx
                                        LEFT JOIN
                                    xconfigpaymenttypes ON tabx.PaymentTypeId = xconfigpaymenttypes.id
                                GROUP BY tabx.PaymentTypeId , xconfigpaymenttypes.Description , xconfigpaymenttypes.SendToCheckingAccount{2}";

            // Only "by terminal" mode adds " AND TERMINAL = @terminals", and placeholder {1}
            // appears only in the invoice and receipt branches, not in the tips branch.
            string terminalTable = (terminalFilterSelected == terminalFilterType_ByTerminal) ? " AND TERMINAL = " + _terminal.ParamHolder : "";
            // "All terminals" adds terminal to GROUP BY, giving one row per payment type per
            // terminal instead of one per payment type.
            string terminalGroup = (terminalFilterSelected == terminalFilterType_AllTerminals) ? " , terminal " : " ";
            // General mode outputs a constant 0 terminal, so the terminal column of every row is
            // 0; the other modes select tabx.Terminal.
            string terminalColumn = (terminalFilterSelected == terminalFilterType_General) ? "0 AS Terminal " : "tabx.Terminal ";
            // Single quotes are doubled because these translations are placed inside quoted SQL
            // string literals, and a null translation becomes an empty literal.
            string cashTipDescription = (Language.Translate(45770) ?? "").Replace("'", "''");
            string otherTipDescription = (Language.Translate(45771) ?? "").Replace("'", "''");

            // WhereClause is empty because all filtering is already written into the generated
            // Sql.
            return new ReportQuery
            {
                Sql = string.Format(sqlTemplate, terminalColumn, terminalTable, terminalGroup, cashTipDescription, otherTipDescription),
                WhereClause = string.Empty,
                DataTableName = "TotalByPaymentTypeReport"
            };
        }



        public override ObservableCollection<RalnoRa.Framework.Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Columns are read by position, matching the SELECT order: payment type id, description,
        /// SendToCheckingAccount, total, terminal. A null cell leaves that property at its default.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var dataSet = new List<TotalByPaymentTypeData>(dataTable.Rows.Count);
            // Any exception stops the conversion, and the rows converted before it are still
            // returned.
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];

                    var data = new TotalByPaymentTypeData();

                    if (!row.IsNull(0))
                        data.Id = Convert.ToInt32(row[0]);
                    if (!row.IsNull(1))
                        data.Description = (string)row[1];
                    if (!row.IsNull(2))
                        data.SendToCheckingAccount = row[2].GetBoolean();
                    // Convert.ToDecimal accepts whatever numeric type the provider returns for the
                    // SUM.
                    if (!row.IsNull(3))
                        data.Total = Convert.ToDecimal(row[3]);
                    if (!row.IsNull(4))
                        data.Terminal = Convert.ToInt32(row[4]);

                    dataSet.Add(data);
                }
            }
            catch (Exception) { }
            return dataSet;
        }

        /// <summary>
        /// The cast requires an actual List&lt;TotalByPaymentTypeData&gt;; any other IList
        /// implementation throws InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalByPaymentTypeData>)values;
        }


        /// <summary>
        /// Returns a fixed identifier string for this report type.
        /// </summary>
        public override string ReportGuid
        {
            get { return "19A0FB46-FD99-40A8-92AD-2C5DA4278C9E"; }
        }
    }
}
