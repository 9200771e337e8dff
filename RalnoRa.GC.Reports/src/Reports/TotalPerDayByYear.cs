/*
 * Builds a report of cash-flow totals per day of one chosen month, with one column for each of the
 * current year and the four before it. The constructor creates the parameters: tax inclusion,
 * month, hidden date bounds, and terminal filter. It also captions the year and variation columns
 * with real years. Selection-changed handlers copy the tax and terminal choices into fields that
 * GetQuery reads to build the SQL. Refresh runs that query and turns the rows into
 * TotalPerDayByYearData items, each with percentage changes between consecutive years. Setting
 * SelectedItem rebuilds the five-year summary for the chosen day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    [ReportDataType(typeof (TotalPerDayByYearData))]
    [ClassTranslation(39388)]
    public class TotalPerDayByYear : ReportBase
    {
        #region Variables

        /// <summary>
        /// Column definitions built once in the constructor from TotalPerDayByYearData; their
        /// captions are overwritten there with actual years.
        /// </summary>
        private ObservableCollection<Framework.Column> _columns;

        /// <summary>
        /// Keys of the terminal filter list. GetQuery compares terminalFilterSelected against them
        /// to pick the terminal column, filter and grouping.
        /// </summary>
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

        #endregion

        #region Constructors

        public TotalPerDayByYear()
        {
            // Both are created before anything else so Values and ReportSummaryData never return
            // null before the first Refresh.
            _values = new List<TotalPerDayByYearData>();
            _summary = new ComparisonLast5YearsSummary();

            //Parameters
            SetupParams();

            //Headers
            _columns = Extensions.GetColumns(typeof (TotalPerDayByYearData));
            //set column names (change year_n1 to current year - 1)
            foreach (var c in _columns)
            {
                // The year captions are also stored in the _year_n* fields, because the
                // SelectedItem setter uses them as the summary keys. If the column is missing, its
                // field stays null.
                switch (c.FieldName)
                {
                    case "Year_n1":
                        _year_n1 = (DateTime.Now.AddYears(-1).Year).ToString();
                        c.FieldCaption = _year_n1;
                        break;
                    case "Year_n2":
                        _year_n2 = (DateTime.Now.AddYears(-2).Year).ToString();
                        c.FieldCaption = _year_n2;
                        break;
                    case "Year_n3":
                        _year_n3 = (DateTime.Now.AddYears(-3).Year).ToString();
                        c.FieldCaption = _year_n3;
                        break;
                    case "Year_n4":
                        _year_n4 = (DateTime.Now.AddYears(-4).Year).ToString();
                        c.FieldCaption = _year_n4;
                        break;
                    case "Variation_n4_n3":
                        // Example: when the clock reads year Y, this caption is "Δ " followed by
                        // Y-4, a dash and Y-3.
                        c.FieldCaption = string.Format("Δ {0}-{1}",
                            (DateTime.Now.AddYears(-4).Year).ToString(),
                            (DateTime.Now.AddYears(-3).Year).ToString());
                        break;
                    case "Variation_n3_n2":
                        c.FieldCaption = string.Format("Δ {0}-{1}",
                            (DateTime.Now.AddYears(-3).Year).ToString(),
                            (DateTime.Now.AddYears(-2).Year).ToString());
                        break;
                    case "Variation_n2_n1":
                        c.FieldCaption = string.Format("Δ {0}-{1}",
                            (DateTime.Now.AddYears(-2).Year).ToString(),
                            (DateTime.Now.AddYears(-1).Year).ToString());
                        break;
                    case "Year_n":
                        _year_n = (DateTime.Now.Year).ToString();
                        c.FieldCaption = _year_n;
                        break;
                    case "Variation_n1_n":
                        c.FieldCaption = string.Format("Δ {0}-{1}",
                            (DateTime.Now.AddYears(-1).Year).ToString(),
                            (DateTime.Now.Year).ToString());
                        break;
                }
            }
        }

        #endregion

        #region Private Methods

        private void SetupParams()
        {
            // Value 0 matches the _withTaxes default of false, so the query starts with net
            // amounts until the selection changes.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978), //"TaxIncluded",
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32986)), //"ImportsWithVAT"
                    new KeyValuePair<int, string>(0, Language.Translate(32987)) //"ImportsWithoutVAT"
                }
            };
            // taxesTypeSelectionChanged turns the selected key into the _withTaxes flag that
            // GetQuery reads.
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // Keys 1 to 12 come from populateMonthNames. The key is bound to @month and compared
            // with MONTH(CloseDate), so every year column covers the same calendar month.
            _monthlyTotals = new ReportParameterList<int>
            {
                Name = "Month",
                Description = Language.Translate(32983), //"MonthlyTotals",
                Caption = Language.Translate(32984), //"Month",
                ParamHolder = "@month",
                ValueList = populateMonthNames(),
                Value = DateTime.Today.Month, //current month
                Dynamic = false
            };

            //Setup parameters
            ParameterGroups.Add(
            new ReportParameterGroup(Language.Translate(32988) //"ImportsWithTaxes"
            )
            {
                Parameters = new List<ReportParameter>(2)
                    {
                        _taxes
                    }
            }
            );

            // Hidden bound at January 1 of four years back. Together with _finalDate, it spans
            // exactly the five years that the year columns sum.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989), //"InitialDate",
                Caption = Language.Translate(32970), //"InitialDate",
                Value = (Date)new DateTime(DateTime.Now.AddYears(-4).Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false
            };
            // Hidden upper bound at December 31 of the current year. Refresh converts it to
            // yyyy-MM-dd text before the query runs.
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990), //"EndDate",
                Caption = Language.Translate(32971), //"EndDate",
                Value = (Date)new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false
            };

            //Setup View By
            _terminalFilterType = new ReportParameterList<int>
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(32994), //"TerminalFilter",
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                    {
                        new KeyValuePair<int, string>(terminalFilterType_General, Language.Translate(32995)), //"General",
                        new KeyValuePair<int, string>(terminalFilterType_ByTerminal, Language.Translate(32996)), //"ByTerminal",
                        new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997)) //"AllTerminals"
                    },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            // terminalFilterTypeSelectionChanged shows or hides the terminal list and records the
            // mode that GetQuery reads.
            _terminalFilterType.SelectionChanged += terminalFilterTypeSelectionChanged;

            // Terminal choice bound to @terminals. It only takes effect in the ByTerminal mode,
            // where GetQuery adds "AND TERMINAL = @terminals".
            _terminal = new ReportParameterList<int>
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate(32998), //"terminals",
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = 1,
                Dynamic = false,
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = populateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            ParameterGroups.Add(
            new ReportParameterGroup(Language.Translate(32972) //"Dates"
            )
            {
                Parameters = new List<ReportParameter>(2)
                        {
                            _initialDate,
                            _finalDate,
                             _monthlyTotals
                        }
            }
            );

            // The filter type and the terminal list share one horizontal group, so the list
            // appears next to the mode that controls it.
            _viewBy = new ReportParameterGroup(Language.Translate(33013) //"ViewBy"
            )
            {
                Parameters = new List<ReportParameter>(2),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);
            ParameterGroups.Add(_viewBy);
        }

        /// <summary>
        /// Key is the terminal Id, and the label puts the description after the Id in brackets. For
        /// example, Id 7 becomes "7 [" + Description + "]". An empty GlobalListTerminals gives an
        /// empty list.
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            List<KeyValuePair<int, string>> keyValueList = new List<KeyValuePair<int, string>>();
            foreach (var terminalIdentification in GlobalVars.GlobalListTerminals)
            {
                keyValueList.Add(new KeyValuePair<int, string>(terminalIdentification.Id, (terminalIdentification.Id.ToString() + " [" + terminalIdentification.Description + "]")));
            }
            return keyValueList;
        }

        public List<KeyValuePair<int, string>> populateMonthNames()
        {
            List<KeyValuePair<int, string>> keyValueList = new List<KeyValuePair<int, string>>();
            // MonthNames is indexed from 0, so index i maps to month key i + 1. The loop stops at
            // 11, so only twelve months are listed.
            for (int i = 0; i <= 11; i++)
            {
                keyValueList.Add(
                    new KeyValuePair<int, string>(i + 1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i] ?? ""));
            }
            return keyValueList;
        }

        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Key 1 means amounts with VAT. Any other key, including the default 0, gives net
            // amounts.
            _withTaxes = _taxes.Value == 1;
        }

        /// <summary>
        /// The terminal list is shown only for ByTerminal. terminalFilterSelected starts as General,
        /// matching the list's displayed default.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            // A value other than the three known keys leaves both the visibility and
            // terminalFilterSelected unchanged.
            switch (_terminalFilterType.Value)
            {
                case terminalFilterType_General:        //General
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_General;
                    break;
                case terminalFilterType_ByTerminal:      //By Terminal
                    _terminal.IsVisible = true;
                    terminalFilterSelected = terminalFilterType_ByTerminal;
                    break;
                case terminalFilterType_AllTerminals:       //All Terminals
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_AllTerminals;
                    break;
            }
        }
        #endregion

        #region Properties

        public override string Name
        {
            get { return Language.Translate(39388); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override object ReportSummaryData
        {
            get { return _summary; }
        }

        /// <summary>
        /// Reading returns the last item that was set as a TotalPerDayByYearData. Setting anything
        /// of another type counts as null.
        /// </summary>
        public override object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value as TotalPerDayByYearData;
                if (_selectedItem != null)
                {
                    // A new summary is built instead of the old one being edited, so the raised
                    // change hands the view a fresh object.
                    _summary = new ComparisonLast5YearsSummary();

                    // Entries go from the oldest year to the current one. Each is keyed by the
                    // caption captured in the constructor.
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n4,
                        _selectedItem.Year_n4));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n3,
                        _selectedItem.Year_n3));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n2,
                        _selectedItem.Year_n2));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n1,
                        _selectedItem.Year_n1));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n,
                        _selectedItem.Year_n));

                    // Raising ReportSummaryData tells the view to read the new summary. The same
                    // happens on the clear path below.
                    RaisePropertyChanged("ReportSummaryData");
                }
                else
                {
                    // With nothing selected, the summary becomes empty instead of keeping the
                    // previous day's values.
                    _summary = new ComparisonLast5YearsSummary();
                    RaisePropertyChanged("ReportSummaryData");
                }
            }
        }

        public override void Refresh()
        {
            // The SQL wraps these placeholders in DATE(), so the dates are passed as yyyy-MM-dd
            // text.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            // ExecuteQuery receives both the query and the parameter groups, which hold the values
            // for the @ placeholders.
            var dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            if (dataTable != null)
            {
                // When no table comes back, the previous _values are kept. The cast relies on
                // GetValuesFromDataTable returning a List.
                _values = (List<TotalPerDayByYearData>)GetValuesFromDataTable(dataTable);
            }

            // The event fires whether or not the query returned data.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get { return typeof(TotalPerDayByYearData); }
        }

        public override string ReportGuid
        {
            get { return "F444F0DA-4F26-411D-87A8-A4EEAFD9833C"; }
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }
        
        public override ObservableCollection<Framework.Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        #endregion

        #region Methods

        public override ReportQuery GetQuery()
        {
            // Gross Total or TotalNetAmount is multiplied by CurrencyRate. This expression is put
            // into every year's CASE.
            string queryInc = _withTaxes ? " (Total *  CurrencyRate)" : " (TotalNetAmount * CurrencyRate) ";
            // Only the ByTerminal mode restricts rows to a single terminal.
            string sTerminalFilter = terminalFilterSelected == terminalFilterType_ByTerminal ? " AND TERMINAL = " + _terminal.ParamHolder : "";
            // AllTerminals also groups by terminal, giving one row per day and terminal. The other
            // modes give one row per day.
            string sByTerminalQueryFilter = terminalFilterSelected == terminalFilterType_AllTerminals ? " , terminal " : " ";
            // General reports 0 as the terminal, so its rows do not name any terminal.
            string sTerminalColumn = terminalFilterSelected == terminalFilterType_General ? " 0 AS Terminal " : " Terminal ";


            ReportQuery query = new ReportQuery();
            // Each year column sums rows whose CloseDate year is that many years before the
            // database's current year. Cashier flow 1 adds the amount, flow 2 subtracts it, and
            // anything else adds 0. The Sql ends with the WHERE_CLAUSE and OTHER_CLAUSES markers,
            // whose text comes from WhereClause and OtherClauses set below.
            query.Sql = @"
                    SELECT 
                        DAY(CloseDate) AS Day,
                        SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 4
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN " + queryInc + @"
                                    WHEN Doctype.cashierflow = 2 THEN - " + queryInc + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n4,
                        SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 3
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN " + queryInc + @"
                                    WHEN Doctype.cashierflow = 2 THEN - " + queryInc + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n3,
                        SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 2
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN " + queryInc + @"
                                    WHEN Doctype.cashierflow = 2 THEN - " + queryInc + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n2,
                        SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 1
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN " + queryInc + @"
                                    WHEN Doctype.cashierflow = 2 THEN - " + queryInc + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n1,
                        SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE())
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN " + queryInc + @"
                                    WHEN Doctype.cashierflow = 2 THEN - " + queryInc + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n,
                        CurrencyId," + sTerminalColumn + @"
                    FROM documentsbodys
                        LEFT JOIN xconfigdocumentstypes DocType
                            ON DocType.Id = documentsbodys.DocumentTypeId " + ReportQuery.WHERE_CLAUSE + ReportQuery.OTHER_CLAUSES;

            // Only document type 0 with a non-zero cashier flow counts. The month filter and the
            // date bounds together select one calendar month in each of the five years.
            query.WhereClause = " WHERE DocType.DocumentType = 0 AND DocType.CashierFlow <> 0 AND MONTH(CloseDate) = " + _monthlyTotals.ParamHolder + " AND (DATE(CloseDate) >= DATE("
       + _initialDate.ParamHolder
            + ") AND  DATE(CloseDate) <= DATE("
            + _finalDate.ParamHolder
            + ")" + sTerminalFilter + ")";

            // sByTerminalQueryFilter adds ", terminal " between GROUP BY DAY(CloseDate) and ORDER
            // BY, or a single space otherwise. Rows are always sorted by day.
            query.OtherClauses = "GROUP BY DAY(CloseDate)" + sByTerminalQueryFilter + "ORDER BY DAY(CloseDate)";
           
            query.DataTableName = "TotalPerDayByHourReport";

            return query;
        }

        public override void SetValues(IList values)
        {
            // The cast needs a List<TotalPerDayByYearData>; any other IList throws
            // InvalidCastException.
            _values = (List<TotalPerDayByYearData>)values;
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Creates one item per row, in the order the query returned them. Any null column
            // leaves that property at its default of 0.
            var values = new List<TotalPerDayByYearData>(dataTable.Rows.Count);

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow dr = dataTable.Rows[i];
                var data = new TotalPerDayByYearData();

                //Day
                if (!dr.IsNull("Day"))
                {
                    data.Day = Convert.ToInt32(dr["Day"].ToString());
                }

                //Year_n4
                if (!dr.IsNull("year_n4"))
                {
                    data.Year_n4 = StringUtils.StringToDecimal(dr["year_n4"].ToString());
                }

                //Year_n3
                if (!dr.IsNull("year_n3"))
                {
                    data.Year_n3 = StringUtils.StringToDecimal(dr["year_n3"].ToString());
                }

                //Year_n2
                if (!dr.IsNull("year_n2"))
                {
                    data.Year_n2 = StringUtils.StringToDecimal(dr["year_n2"].ToString());
                }

                //Year_n1
                if (!dr.IsNull("year_n1"))
                {
                    data.Year_n1 = StringUtils.StringToDecimal(dr["year_n1"].ToString());
                }

                //Year_n
                if (!dr.IsNull("year_n"))
                {
                    data.Year_n = StringUtils.StringToDecimal(dr["year_n"].ToString());
                }

                //Variation_n4_n3
                if (data.Year_n4 != 0)
                    data.Variation_n4_n3 = (data.Year_n3 - data.Year_n4) / data.Year_n4 * 100;
                else
                    data.Variation_n4_n3 = 0;

                //Variation_n3_n2
                if (data.Year_n3 != 0)
                    data.Variation_n3_n2 = (data.Year_n2 - data.Year_n3) / data.Year_n3 * 100;
                else
                    data.Variation_n3_n2 = 0;

                //Variation_n2_n1
                if (data.Year_n2 != 0)
                    data.Variation_n2_n1 = (data.Year_n1 - data.Year_n2) / data.Year_n2 * 100;
                else
                    data.Variation_n2_n1 = 0;

                //Variation_n1_n
                if (data.Year_n1 != 0)
                    data.Variation_n1_n = (data.Year_n - data.Year_n1) / data.Year_n1 * 100;
                else
                    data.Variation_n1_n = 0;

                //CurrencyId
                if (!dr.IsNull("CurrencyId"))
                {
                    data.CurrencyId = Convert.ToInt32(dr["CurrencyId"].ToString());
                }

                //Terminal
                if (!dr.IsNull("Terminal"))
                {
                    // In General mode this column is the literal 0, so Terminal stays 0.
                    data.Terminal = Convert.ToInt32(dr["Terminal"].ToString());
                }

                values.Add(data);
            }

            return values;
        }
        #endregion

        #region Variables
        /// <summary>
        /// Year captions set by the constructor and used as summary keys in SelectedItem.
        /// </summary>
        private string _year_n;
        private string _year_n1;
        private string _year_n2;
        private string _year_n3;
        private string _year_n4;

        private ReportParameterList<int> _taxes;
        private ReportParameterList<int> _monthlyTotals;

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Starts at General to match the default Value of _terminalFilterType. Only
        /// terminalFilterTypeSelectionChanged changes it.
        /// </summary>
        private int terminalFilterSelected = terminalFilterType_General;
        private ReportParameterGroup _viewBy;
        private ReportParameterList<int> _terminalFilterType;
        private ReportParameterList<int> _terminal;
        /// <summary>
        /// Set only by taxesTypeSelectionChanged. It picks gross or net amounts in GetQuery.
        /// </summary>
        private bool _withTaxes;

        //Data
        private List<TotalPerDayByYearData> _values;
        private ComparisonLast5YearsSummary _summary;
        private TotalPerDayByYearData _selectedItem;
        #endregion
    }
}
