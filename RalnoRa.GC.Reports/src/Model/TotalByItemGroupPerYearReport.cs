/*
 * Builds a yearly report of sales totals per item group, with one column per month, for a single
 * chosen year. SetupParams creates three parameter groups: the tax option, the hidden date range
 * with the year list, and the terminal filter mode with the terminal list. It hooks selection
 * handlers that copy each choice into fields. Refresh formats the date and time parameter values,
 * runs the SQL from GetQuery through ReportDataProvider, maps the returned table by column
 * position into TotalByItemGroupPerYearData rows, and raises ReportRefreshed. GetQuery reads the
 * fields the handlers set, not the parameter values, so a choice reaches the SQL only once its
 * handler has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Data;

using System.ComponentModel;

using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The type named in ReportDataType is also the one ValuesType returns, the one Columns is
    /// built from and the one GetValuesFromDataTable creates, so all four must name the same class.
    /// </summary>
    [ClassTranslation(37304)]
    [ReportDataType(typeof(TotalByItemGroupPerYearData))]
    public class TotalByItemGroupPerYearReport : ReportBase
    {

        /// <summary>
        /// These three values are both the list box keys and the state kept in
        /// terminalFilterSelected, so they must stay distinct.
        /// </summary>
        private const int terminalFilterType_General = 1;
        /// <summary>
        /// ByTerminal limits the query to the one terminal chosen in _terminal. AllTerminals keeps
        /// every terminal but groups by it, and General merges all terminals into one row per
        /// group; GetQuery builds these three cases.
        /// </summary>
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

        /// <summary>
        /// Starts empty, so Values returns an empty list before the first Refresh. Refresh and
        /// SetValues replace the whole list rather than adding to it.
        /// </summary>
        private List<TotalByItemGroupPerYearData> _values = new List<TotalByItemGroupPerYearData>();
        /// <summary>
        /// Key 1 means amounts with taxes and key 0 means net amounts; the default is 0.
        /// </summary>
        private ReportParameterList<int> _taxes;
        /// <summary>
        /// Holds a year as an int, and its placeholder is the only date condition that reaches the
        /// WHERE clause.
        /// </summary>
        private ReportParameterList<int> _anualTotals;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// These DateTime parameters get their text value from the time of day of the two hidden
        /// dates, not from any input of their own.
        /// </summary>
        private ReportParameter<DateTime> _initialTime;
        private ReportParameter<DateTime> _finalTime;
        /// <summary>
        /// Its value is read only by terminalFilterTypeSelectionChanged, which copies it into
        /// terminalFilterSelected for GetQuery.
        /// </summary>
        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Starts as General, matching the list's default value, until the selection event fires.
        /// </summary>
        private int terminalFilterSelected = terminalFilterType_General;
        /// <summary>
        /// Keys are terminal ids taken from GlobalVars.GlobalListTerminals; its placeholder goes
        /// into the SQL only in ByTerminal mode.
        /// </summary>
        private ReportParameterList<int> _terminal;
        /// <summary>
        /// Kept in a field so the two terminal list boxes can be added after the group is created
        /// and shown side by side.
        /// </summary>
        private ReportParameterGroup _viewBy;
        /// <summary>
        /// Built once from the data type in the constructor and returned unchanged by Columns.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Handed to ExecuteQuery next to ParameterGroups, since the two time parameters belong to
        /// no group.
        /// </summary>
        private List<ReportParameter> _extraParams;
        /// <summary>
        /// Set only by the tax selection event, so it stays false (net amounts) until the user
        /// changes the tax option.
        /// </summary>
        bool _withTaxes;

        public TotalByItemGroupPerYearReport()
        {
            // SetupParams must run first: it fills ParameterGroups and calls the year handler,
            // which needs the date parameters to exist.
            SetupParams();
            _columns = typeof(TotalByItemGroupPerYearData).GetColumns();
        }

        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }

        /// <summary>
        /// Gives one entry per terminal in the global list, in its order. The key is the id and the
        /// text is id plus the description in brackets; for example, id 3 with description Bar
        /// gives "3 [Bar]". No terminals gives an empty list. It is read once during setup, so
        /// terminals added later do not appear.
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            List<KeyValuePair<int, string>> result = new List<KeyValuePair<int, string>> { };
            foreach (TerminalIdentification terminalIdentification in GlobalVars.GlobalListTerminals)
                result.Add(new KeyValuePair<int, string>(terminalIdentification.Id, terminalIdentification.Id.ToString() + " [" + terminalIdentification.Description + "]"));
            return result;

        }

        /// <summary>
        /// Returns years + 1 entries, newest first; with years = 10 in 2024 this gives 2024 down to
        /// 2014.
        /// </summary>
        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            List<KeyValuePair<int, string>> result = new List<KeyValuePair<int, string>> { };
            for (int i = 0; i <= years; i++)
                result.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            return result;
        }

        /// <summary>
        /// Group order on screen follows the order of the ParameterGroups.Add calls: taxes, then
        /// dates and year, then the terminal view. The year handler is called at the end because it
        /// writes to _initialDate and _finalDate, which must be created first.
        /// </summary>
        private void SetupParams()
        {
            // Key 0, the default, selects net amounts, which matches _withTaxes starting false.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>() { new KeyValuePair<int, string>(1, Language.Translate(32986)),
                                                                    new KeyValuePair<int, string>(0, Language.Translate(32987))}
            };
            // The handler sets _withTaxes, which GetQuery reads; the initial Value of 0 relies on
            // _withTaxes also starting false.
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // The default is the current year, which is also the first entry populateLastXYears
            // returns, so the list opens on the newest year.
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
            // Each year change rewrites the hidden start and end dates through this handler.
            _anualTotals.SelectionChanged += anualTotalsTypeSelectionChanged;

            // Only the tax option goes in this group; the year list is added with the date group
            // below.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>()
                {
                    _taxes
                }
            });

            // Hidden and kept in step with the selected year by anualTotalsTypeSelectionChanged;
            // the SQL filters on the year parameter, not on these dates.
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

            // Like _initialDate, it starts on the current year and is moved to the chosen year by
            // the year handler.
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

            // Not in any parameter group; passed separately through _extraParams, and its value is
            // refreshed in Refresh.
            _initialTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@initialTime",
                ParamValue = _initialDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            // Gets its text from _finalDate's time of day; Refresh sets it again before each
            // query.
            _finalTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@finalTime",
                ParamValue = _finalDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            // The list keys are the three filter constants; the default is General, which matches
            // the starting value of terminalFilterSelected.
            _terminalFilterType = new ReportParameterList<int>
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(32994),
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>() {
                                        new KeyValuePair<int, string>(terminalFilterType_General, Language.Translate(32995)),
                                        new KeyValuePair<int, string>(terminalFilterType_ByTerminal, Language.Translate(32996)),
                                        new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997))
                },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            // The handler stores the mode and also shows or hides the terminal list.
            _terminalFilterType.SelectionChanged += terminalFilterTypeSelectionChanged;

            // Its ValueList is filled once here from populateTerminal.
            _terminal = new ReportParameterList<int>
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate(32998),
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = populateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            // Both time parameters are formatted again in Refresh, so the values set here are
            // replaced before the first query.
            _extraParams = new List<ReportParameter>() { _initialTime, _finalTime };

            // Second group: the two hidden dates and the visible year list.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>()
                    {
                        _initialDate,
                        _finalDate,
                        _anualTotals
                     }
            });

            // Horizontal orientation places the filter mode and the terminal list next to each
            // other.
            _viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            // The filter mode comes first, so it sits to the left of the terminal list it
            // controls.
            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);
            // Added last, so the terminal view is the third group.
            ParameterGroups.Add(_viewBy);

            // Runs once so the hidden dates match the default year before the user changes
            // anything.
            anualTotalsTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// Only the ByTerminal choice shows the terminal list, since only that mode adds a terminal
        /// condition to the query.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            // A value that matches none of the three constants leaves both terminalFilterSelected
            // and the list visibility unchanged.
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
 
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Any value other than 1, such as 0, selects net amounts.
            _withTaxes = _taxes.Value == 1;
        }

        private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // For year 2023 this gives 2023-01-01 and 2023-12-31; both times are midnight, so the
            // time parameters format as 00:00:00.
            _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
            // December 31 is used because every year has that date, so the constructor cannot fail
            // for any year in the list.
            _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
        }

        public override string Name
        {
            get
            {
                // The name is looked up through Language.Translate each time it is read, not
                // stored.
                return Language.Translate(31220);
            }
        }

        public override System.Collections.IList Values
        {
            get
            {
                // Returns the list field itself, so callers see whichever list the last Refresh or
                // SetValues stored.
                return _values;
            }
        }

        /// <summary>
        /// Order matters: parameter text is formatted first, then the query is built and run, then
        /// rows are replaced, then listeners are told.
        /// </summary>
        public override void Refresh()
        {
            // Parameter values are rebuilt from the current dates on each refresh, because the
            // year selection can change them between refreshes.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialTime.ParamValue = _initialDate.Value.ToString("HH:mm:ss");
            _finalTime.ParamValue = _finalDate.Value.ToString("HH:mm:ss");


            // GetQuery is called here, so the SQL reflects the tax and terminal choices made up to
            // this moment.
            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);
            // When the query returns no table, the previous values are kept rather than cleared.
            if (data != null)
            {
                // The cast holds because GetValuesFromDataTable builds and returns a List of this
                // data type.
                _values = (List<TotalByItemGroupPerYearData>)GetValuesFromDataTable(data);
            }

            // The event is raised even when the query returned no table and the old values were
            // kept.
            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override Type ValuesType
        {
            // Must name the same type as the ReportDataType attribute and the rows built in
            // GetValuesFromDataTable.
            get { return typeof(TotalByItemGroupPerYearData); }
        }

        public override ReportQuery GetQuery()
        {
            // Amounts are converted by the line's currency rate, so every total uses the same
            // currency whether taxes are included or not.
            string TaxesQuery = _withTaxes ? " (documentsbodys.TotalAmount * documentsbodys.CurrencyRate) " : " (documentsbodys.TotalNetAmount * documentsbodys.CurrencyRate)";
            // Adds an equality test against the @terminals placeholder; the terminal value itself
            // is bound as a parameter.
            string TerminalFilterQuery = terminalFilterSelected == terminalFilterType_ByTerminal ? " and documentsbodys.Terminal = " + _terminal.ParamHolder + " " : " ";
            // Grouping by terminal too splits each item group into one row per terminal.
            string TerminalFilterSelectionQuery = terminalFilterSelected == terminalFilterType_AllTerminals ? " , documentsbodys.Terminal " : " ";
            // Fills the terminal column at index 17; a constant 0 keeps the column count the same
            // when terminals are merged.
            string TerminalIdInGroup = terminalFilterSelected == terminalFilterType_General ? " 0 " : " documentsbodys.Terminal ";

            // The SQL contains ReportQuery.WHERE_CLAUSE as a marker, and WhereClause holds the
            // conditions set below.
            ReportQuery reportQuery = new ReportQuery();
            // Column order must match the index constants in GetValuesFromDataTable. Cashierflow 1
            // adds and 2 subtracts, so returns reduce both quantity and amounts. Quantity counts
            // only ItemType 15 lines or lines with the all-zero ParentGuid, but amounts count
            // every line. The left join keeps lines whose group is missing, giving a null
            // description.
            reportQuery.Sql = @"select                            
                            documentsbodys.ItemGroupId,
                    		ItemsGroups.Description,
                            sum(case
                                when xconfigdocumentstypes.Cashierflow = 1 and (documentsbodys.ItemType = 15 || ParentGuid = '00000000-0000-0000-0000-000000000000') then documentsbodys.Quantity
                                when xconfigdocumentstypes.Cashierflow = 2 and (documentsbodys.ItemType = 15 || ParentGuid = '00000000-0000-0000-0000-000000000000') then -documentsbodys.Quantity
                                else 0
                            end),
                            sum(if(month(documentsbodys.CloseDate) = 1,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 2,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 3,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 4,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 5,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 6,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 7,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 8,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 9,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 10,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 11,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(if(month(documentsbodys.CloseDate) = 12,
                                case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end, 0)),
                            sum(case
                                when xconfigdocumentstypes.Cashierflow = 1 then " + TaxesQuery + @"
                                when xconfigdocumentstypes.Cashierflow = 2 then -" + TaxesQuery + @"
                                else 0
                            end),
                            documentsbodys.CurrencyId,
                            " + TerminalIdInGroup + @"
                    	from 
                    		documentsbodys
								inner join
							xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
								left join
							ItemsGroups on ItemsGroups.Id = documentsbodys.ItemGroupId
                    	" + ReportQuery.WHERE_CLAUSE + @"
                    	group by documentsbodys.ItemGroupId " + TerminalFilterSelectionQuery + ";";


            // The year filter binds to the year list's placeholder. With DocumentType 0 and
            // Cashierflow not 0, the else 0 branches in the select rarely apply.
            reportQuery.WhereClause = @"where
                                    documentsbodys.ItemKeyId <> '=' AND
							        xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.Cashierflow <> 0
							        	and
                    		        year(documentsbodys.CloseDate) = " + _anualTotals.ParamHolder + " " + TerminalFilterQuery;


            // A fixed name given to the returned table.
            reportQuery.DataTableName = "TotalByItemGroupPerYearReport";


            // A new ReportQuery object is built on every call, so no query text is shared between
            // refreshes.
            return reportQuery;
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                // Returns the collection made in the constructor; it does not change with the
                // terminal mode.
                return _columns;
            }
        }

        public override System.Collections.IList GetValuesFromDataTable(System.Data.DataTable dataTable)
        {
            // Capacity is set to the row count, and each row becomes one data object in table
            // order. An empty table gives an empty list.
            List<TotalByItemGroupPerYearData> values = new List<TotalByItemGroupPerYearData>(dataTable.Rows.Count);

            // Any conversion error ends the loop and is passed on to the caller, so the rows read
            // before it are never returned as if they were complete.
            try
            {
                // Eighteen positions, 0 to 17, matching the order of the select list in GetQuery.
                const int indexGroupId = 0;
                const int indexGroupDescription = 1;
                const int indexQnt = 2;
                const int indexTotal_Jan = 3;
                const int indexTotal_Feb = 4;
                const int indexTotal_Mar = 5;
                const int indexTotal_Apr = 6;
                const int indexTotal_May = 7;
                const int indexTotal_Jun = 8;
                const int indexTotal_Jul = 9;
                const int indexTotal_Aug = 10;
                const int indexTotal_Set = 11;
                const int indexTotal_Oct = 12;
                const int indexTotal_Nov = 13;
                const int indexTotal_Dec = 14;
                const int indexTotal = 15;
                const int indexCurrencyId = 16;
                const int indexTerminal = 17;

                // A null cell leaves that property at its default value, so a null month sum shows
                // as the default rather than failing.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    TotalByItemGroupPerYearData data = new TotalByItemGroupPerYearData();

                    // Direct casts require the provider to return Int32 for these columns; the
                    // terminal uses Convert because it may be the constant 0.
                    if (!row.IsNull(indexGroupId)) data.GroupId = (Int32)row[indexGroupId];
                    if (!row.IsNull(indexGroupDescription)) data.GroupDescription = (String)row[indexGroupDescription];
                    // Convert.ToDecimal accepts whatever numeric type the provider returns for a
                    // sum.
                    if (!row.IsNull(indexQnt)) data.Qnt = Convert.ToDecimal(row[indexQnt]);
                    if (!row.IsNull(indexTotal_Jan)) data.Total_Jan = Convert.ToDecimal(row[indexTotal_Jan]);
                    if (!row.IsNull(indexTotal_Feb)) data.Total_Feb = Convert.ToDecimal(row[indexTotal_Feb]);
                    if (!row.IsNull(indexTotal_Mar)) data.Total_Mar = Convert.ToDecimal(row[indexTotal_Mar]);
                    if (!row.IsNull(indexTotal_Apr)) data.Total_Apr = Convert.ToDecimal(row[indexTotal_Apr]);
                    if (!row.IsNull(indexTotal_May)) data.Total_May = Convert.ToDecimal(row[indexTotal_May]);
                    if (!row.IsNull(indexTotal_Jun)) data.Total_Jun = Convert.ToDecimal(row[indexTotal_Jun]);
                    if (!row.IsNull(indexTotal_Jul)) data.Total_Jul = Convert.ToDecimal(row[indexTotal_Jul]);
                    if (!row.IsNull(indexTotal_Aug)) data.Total_Aug = Convert.ToDecimal(row[indexTotal_Aug]);
                    if (!row.IsNull(indexTotal_Set)) data.Total_Set = Convert.ToDecimal(row[indexTotal_Set]);
                    if (!row.IsNull(indexTotal_Oct)) data.Total_Oct = Convert.ToDecimal(row[indexTotal_Oct]);
                    if (!row.IsNull(indexTotal_Nov)) data.Total_Nov = Convert.ToDecimal(row[indexTotal_Nov]);
                    if (!row.IsNull(indexTotal_Dec)) data.Total_Dec = Convert.ToDecimal(row[indexTotal_Dec]);
                    if (!row.IsNull(indexTotal)) data.Total = Convert.ToDecimal(row[indexTotal]);
                    // Like GroupId, this is a direct cast, so the provider must return Int32 for
                    // the currency column.
                    if (!row.IsNull(indexCurrencyId)) data.CurrencyId = (Int32)row[indexCurrencyId];
                    if (!row.IsNull(indexTerminal)) data.Terminal = Convert.ToInt32(row[indexTerminal]);
                    // Group 0 is not looked up and leaves ItemGroup null.
                    if (data.GroupId != 0)
                    {
                        // Takes the first global item group with a matching id. If none matches,
                        // ItemGroup stays unset while GroupId keeps the value from the row.
                        ItemGroupBE item = GlobalVars.GlobalListItemGroups.FirstOrDefault(x => x.Id == data.GroupId);

                        if (item != null)
                        {
                            data.ItemGroup = item;
                        }
                    }

                    // Rows with a null group id are still added, with GroupId left at its default
                    // of 0.
                    values.Add(data);
                }
            }
            catch (Exception)
            {
                throw;
            }

            // On success the whole list is returned; Refresh then stores it as _values.
            return values;
        }

        /// <summary>
        /// The list passed in replaces _values as it stands, and Values returns it from then on.
        /// </summary>
        public override void SetValues(System.Collections.IList values)
        {
            // The cast throws if the list passed in is not a List of this report's data type.
            _values = (List<TotalByItemGroupPerYearData>)values;
        }

        public override string ReportGuid
        {
            get
            {
                // Fixed identifier for this report; changing it makes it count as a different
                // report.
                return "5E8ECD25-C6EF-41F5-AD38-C98B1E39B9E7";
            }
        }
    }
}
