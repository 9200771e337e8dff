/*
 * Lists rows of the CommandExecutionLog table that fall in a date-time window, a user id range
 * and, optionally, one terminal. It also offers a context-menu action that hands the initial date
 * to CommandExecutionLogProvider.DeleteAll. SetupParams builds the parameter groups once and fills
 * the terminal list from GlobalVars.GlobalListTerminals. Changing the terminal filter type toggles
 * that list and records the choice. Refresh turns the entered values into parameter strings and
 * the _dateI/_dateF bounds, runs GetQuery through ReportDataProvider, maps the rows with
 * GetValuesFromDataTable into _values and raises ReportRefreshed. GetQuery relies on Refresh
 * having set the bounds first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// The class translation id is the same one Name translates, so the class caption and the
    /// report title show the same text.
    /// </summary>
    [ClassTranslation(42983)]
    public class FunctionLogReport : ReportBase
    {
        /// <summary>
        /// These three values are the keys of the filter type list box and the values stored in
        /// terminalFilterSelected; GetQuery compares against terminalFilterType_ByTerminal only.
        /// </summary>
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

        private ObservableCollection<Column> _columns;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<string> _initialTime;
        private ReportParameter<string> _finalTime;
        /// <summary>
        /// Full start and end instants built in Refresh from the date and time parameters and read
        /// by GetQuery; before the first Refresh they hold default(DateTime).
        /// </summary>
        private DateTime _dateI;
        private DateTime _dateF;
        private ReportParameterLookup<int, UserBE> _initialUser;
        private ReportParameterLookup<int, UserBE> _finalUser;
        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Stays 0, which is none of the three constants, until the filter type selection first
        /// changes; 0 yields no terminal condition, the same as General or AllTerminals.
        /// </summary>
        private int terminalFilterSelected;
        private ReportParameterList<int> _terminal;
        private ReportParameterGroup _viewBy;

        private List<FunctionLogReportData> _values = new List<FunctionLogReportData>();

        public FunctionLogReport()
        {
            SetupParams();
            _columns = typeof(FunctionLogReportData).GetColumns();
        }

        private void SetupParams()
        {
            // Both date parameters default to today, so a fresh report covers the current day from
            // 00:00 to 23:59.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new Date(Date.Today.Year, Date.Today.Month, Date.Today.Day),
                ParamHolder = "@initialDate",
                CaptionWidth = 75,
                Dynamic = false
            };
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new Date(Date.Today.Year, Date.Today.Month, Date.Today.Day),
                ParamHolder = "@finalDate",
                CaptionWidth = 75,
                Dynamic = false
            };
            // The mask accepts an hour from 0 to 23, with or without a leading zero, and two-digit
            // minutes, for example "7:05" or "23:59"; Refresh parses this text with
            // TimeSpan.Parse.
            _initialTime = new ReportParameter<string>
            {
                Dynamic = false,
                Value = "00:00",
                Name = "InitialTime",
                Caption = Language.Translate(33076),
                CaptionWidth = 75,
                ParamHolder = "@initialTime",
                Mask = "([01]?[0-9]|2[0-3]):[0-5][0-9]",
                Description = Language.Translate(33080)
            };
            _finalTime = new ReportParameter<string>
            {
                Dynamic = false,
                Value = "23:59",
                Name = "FinalTime",
                Caption = Language.Translate(33077),
                CaptionWidth = 75,
                ParamHolder = "@finalTime",
                Description = Language.Translate(33081),
                Mask = "([01]?[0-9]|2[0-3]):[0-5][0-9]"
            };
            // The user bounds default to 0 and 999999999, and GetQuery applies them with an
            // inclusive BETWEEN, so the defaults take in any user id in that span.
            _initialUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "InitialUser",
                Caption = Language.Translate(42970),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };
            _finalUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "FinalUser",
                Caption = Language.Translate(42971),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters =
                    new List<ReportParameter>
                    {
                        (ReportParameter) this._initialDate,
                        (ReportParameter) this._finalDate
                    }
            });
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33078))
            {
                Parameters =
                    new List<ReportParameter>
                    {
                        (ReportParameter) this._initialTime,
                        (ReportParameter) this._finalTime
                    }
            });
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33079))
            {
                Parameters =
                    new List<ReportParameter>
                    {
                        (ReportParameter) this._initialUser,
                        (ReportParameter) this._finalUser
                    }
            });


            // Starts on General; the three entries are shown in a list box, and their keys are the
            // terminalFilterType constants.
            this._terminalFilterType = new ReportParameterList<int>
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(32994),
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList =
                    new List<KeyValuePair<int, string>>
                    {
                        new KeyValuePair<int, string>(terminalFilterType_General, Language.Translate(32995)),
                        new KeyValuePair<int, string>(terminalFilterType_ByTerminal, Language.Translate(32996)),
                        new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997))
                    },
                ValueWidth = 130.0,
                ValueHeight = 53.0,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            // The handler both shows or hides the terminal list and copies the choice into
            // terminalFilterSelected, which is the value GetQuery reads rather than
            // _terminalFilterType.Value.
            _terminalFilterType.SelectionChanged += terminalFilterTypeSelectionChanged;
            // Its placeholder @terminals is only added to the WHERE clause when the filter type is
            // ByTerminal; otherwise the selected terminal is ignored.
            _terminal = new ReportParameterList<int>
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

            this._viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _terminalFilterType, _terminal
                },
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            ParameterGroups.Add(_viewBy);
        }

        /// <summary>
        /// Only ByTerminal makes the terminal list visible; a value outside the three constants
        /// leaves both the visibility and terminalFilterSelected as they were.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            switch(_terminalFilterType.Value)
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
         
                default:
                    break;
            }
        }

        /// <summary>
        /// Each entry pairs the terminal id with the text "id [description]"; a terminal with Id 3
        /// and description "Bar" becomes key 3 with text "3 [Bar]".
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();

            foreach (TerminalIdentification terminal in GlobalVars.GlobalListTerminals)
            {                
                list.Add(new KeyValuePair<int, string>(terminal.Id, terminal.Id.ToString() + " [" + terminal.Description + "]"));
            }


            return list;
        }


        public override string Name => Language.Translate(42983);

        public override IList Values => (IList) this._values;

        public override Type ValuesType => typeof(FunctionLogReportData);

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// Ejecuta la query resultante devolviendo un DataTable
        /// Obtiene la lista de valores del report (que se utilizaran como origen de datos del Datasource)
        /// a traves de los valores del DataTable devuelto por la sentencia.
        /// </summary>
        public override void Refresh()
        {
            // The dates are passed to the provider as yyyy-MM-dd text and the times as the text
            // the user typed.
            this._initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");

            this._initialTime.ParamValue = this._initialTime.Value;
            this._finalTime.ParamValue = this._finalTime.Value;

            // Midnight of the chosen day plus the parsed time; "08:30" gives 08:30:00 on that day.
            // Parsed times carry zero seconds, so the default final bound is 23:59:00.
            _dateI = new DateTime(_initialDate.Value.Year, _initialDate.Value.Month, _initialDate.Value.Day);
            _dateI = _dateI.Add(TimeSpan.Parse(this._initialTime.Value));
            _dateF = new DateTime(_finalDate.Value.Year, _finalDate.Value.Month, _finalDate.Value.Day);
            _dateF = _dateF.Add(TimeSpan.Parse(this._finalTime.Value));

            // The user ids become strings for the @initialUser and @finalUser placeholders.
            _initialUser.ParamValue = _initialUser.Value.ToString();
            _finalUser.ParamValue = _finalUser.Value.ToString();

            // The query must be built after the lines above, because GetQuery writes _dateI and
            // _dateF into the SQL text.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // When the provider returns null, _values keeps the previous rows, but ReportRefreshed
            // is still raised. The cast holds because GetValuesFromDataTable builds a
            // List<FunctionLogReportData>.
            if (dataTable != null)
                this._values = (List<FunctionLogReportData>) GetValuesFromDataTable(dataTable);
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            // Adds the terminal condition only for ByTerminal, for example " AND TERMINAL =
            // @terminals"; General, AllTerminals and the initial 0 all add nothing.
            var _and = (terminalFilterSelected == terminalFilterType_ByTerminal) ? " AND TERMINAL = " + this._terminal.ParamHolder : "";
            ReportQuery reportQuery = new ReportQuery();
            // The Sql text carries the ReportQuery.WHERE_CLAUSE marker after the table name, and
            // the conditions are supplied separately in WhereClause.
            reportQuery.Sql = "SELECT Id,       \r\n" +
                              "UserId,   \r\n" +
                              "CommandId,\r\n" +
                              "ViewId,   \r\n" +
                              "Terminal,\r\n" +
                              "OSDate\r\n" +
                              "FROM CommandExecutionLog " + ReportQuery.WHERE_CLAUSE + " ; ";
            // The date bounds are written into the text as quoted yyyy-MM-dd HH:mm:ss literals and
            // both ends are inclusive. The user bounds and the terminal go in as placeholders
            // resolved from ParameterGroups.
            reportQuery.WhereClause =
                " WHERE OSDate >= '" + _dateI.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                " AND  OSDate <= '" + _dateF.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                " AND UserId BETWEEN " + this._initialUser.ParamHolder + " AND " + this._finalUser.ParamHolder
                + _and;
            reportQuery.DataTableName = "FunctionLogReport";
            return reportQuery;
        }


        /// <summary>
        /// Creado a partir del DataTable que devuelve la sentencia del metodo 'GetQuery'. Estos valores pasaran a ser usados como origen de datos del DataSource.
        /// </summary>
        /// <returns>
        /// Devuelve una lista de Id,UserId,CommandId,ViewId,Terminal,OSDate obtenidos de la query.
        /// </returns>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Any conversion error ends the loop and is passed on to the caller. Null columns keep
            // the type's default.
            List<FunctionLogReportData> functionLogReportDataList = new List<FunctionLogReportData>(dataTable.Rows.Count);
            try
            {
                for (int index = 0; index < dataTable.Rows.Count; ++index)
                {
                    DataRow row = dataTable.Rows[index];
                    FunctionLogReportData functionLogReportData = new FunctionLogReportData();
                    // Each value goes through ToString before conversion, so OSDate makes a round
                    // trip through the current culture's text format; a column name missing from
                    // the table makes IsNull throw.
                    if (!row.IsNull("Id"))
                        functionLogReportData.Id = Convert.ToInt32(row["Id"].ToString());
                    if (!row.IsNull("UserId"))
                        functionLogReportData.UserId = Convert.ToInt32(row["UserId"].ToString());
                    if (!row.IsNull("CommandId"))
                        functionLogReportData.CommandId = row["CommandId"].ToString();
                    if (!row.IsNull("ViewId"))
                        functionLogReportData.ViewId = row["ViewId"].ToString();
                    if (!row.IsNull("Terminal"))
                        functionLogReportData.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                    if (!row.IsNull("OSDate"))
                        functionLogReportData.OSDate = Convert.ToDateTime(row["OSDate"].ToString());
                    functionLogReportDataList.Add(functionLogReportData);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return functionLogReportDataList;
        }

        public override void SetValues(IList values)
        {
            this._values = (List<FunctionLogReportData>) values;
        }

        /// <summary>
        /// Marca si el report tendrá menús contextuales. 
        /// </summary>
        public override bool HasMenuOptions => true;

        /// <summary>
        /// Genera un menú que se utilizará como menú contextual para la toolbar y/o datagrid.
        /// </summary>
        /// <param name="viewId">Identificador único de la ventana (es el ReportGuid)</param>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            // A single group holding one delete button, whose execute and can-execute callbacks
            // are DeleteLogs and CanExecute.
            MenuGroup groupMenu = new MenuGroup("OptionsLog", Language.Translate(4185));
            groupMenu.AppendMenuButton(
                viewId, "deleteLog", 
                Language.Translate(42973),
                new CommandParameter("deleteLog"),
                "16x16/delete.png", "32x32/delete.png",
                DeleteLogs,
                null, CanExecute);
                           
            return groupMenu;
        }

        private void DeleteLogs(CommandParameter obj)
        {
            // The confirmation shows the initial date in dd/MM/yyyy form and defaults to Yes; any
            // other answer leaves the log untouched.
            MessageResult messageResult = MessageDispatcher.Show(Language.Translate(42976,_initialDate.Value.ToString("dd/MM/yyyy")), Language.Translate(42973), MessageButton.YesNo, MessageImage.Question, MessageResult.Yes);

            if (messageResult == MessageResult.Yes)
            {
                CommandExecutionLogProvider logProvider = new CommandExecutionLogProvider();
                // Only the initial date is passed to DeleteAll; the final date, the times, the
                // users and the terminal play no part in the deletion.
                if (logProvider.DeleteAll(_initialDate.Value))
                {
                    MessageDispatcher.ViewMessage(Language.Translate(41676), Language.Translate(42977));
                    // On success the report reruns its query with the current parameters so the
                    // grid reflects the deletion; on failure an error is shown and the rows stay
                    // as they were.
                    Refresh();
                }
                else
                {
                    MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(65), Language.Translate(42980));
                }
            }
        }
        private bool CanExecute(CommandParameter arg)
        {
            return true;
        }


        public override string ReportGuid => "FA9FB758-D7A1-4994-AE5B-45675E650743";
    }
}
