/*
 * Builds a filtered listing of the DataOperationLog table and offers a menu action that clears
 * older log entries. The constructor derives the column set from DataOperationLogReportData and
 * creates the filter parameters, grouped for display. Choosing a terminal filter mode raises a
 * SelectionChanged handler, which updates _terminalFilterSelected and the visibility of the
 * terminal list. GetQuery turns the current parameter values into SQL text with a WHERE clause.
 * GetValuesFromDataTable maps a DataTable with the selected columns into data objects, and
 * SetValues stores that list so Values can return it. ClearLog, reached from the menu button, asks
 * the provider to clear the log up to the chosen initial date and then refreshes the report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(42950)]
    [ReportDataType(typeof(DataOperationLogReportData))]
    public class DataOperationLogReport : ReportBase
    {
        #region Attributes

        /// <summary>
        /// Backing store for Values; SetValues replaces it rather than filling it, so it holds
        /// whatever list the last SetValues call passed in.
        /// </summary>
        List<DataOperationLogReportData> _values = new List<DataOperationLogReportData>();

        #region Columns

        /// <summary>
        /// Column definitions produced by GetColumns from the DataOperationLogReportData type when
        /// the report is constructed.
        /// </summary>
        private ObservableCollection<Column> _columns;
        #endregion

        #region Parameters

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;

        private ReportParameter<string> _initialTime;
        private ReportParameter<string> _finalTime;

        private ReportParameterList<string> _dataTypes;

        private ReportParameterLookup<int, UserBE> _initialUser;
        private ReportParameterLookup<int, UserBE> _finalUser;

        private ReportParameterList<int> _terminalFilterType;
        private ReportParameterList<int> _terminal;
        private ReportParameterGroup _viewBy;

        /// <summary>
        /// Copy of the terminal filter mode that GetQuery reads; only
        /// terminalFilterTypeSelectionChanged writes it.
        /// </summary>
        private int _terminalFilterSelected = terminalFilterType_AllTerminals;

        private ReportParameterList<int> _operationFlags;
        /// <summary>
        /// Keys of the three terminal filter modes; the same values serve as list entries shown to
        /// the user, switch cases in the handler and comparisons in GetQuery.
        /// </summary>
        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;

        #endregion

        #endregion

        public DataOperationLogReport() : base()
        {
            //Columns
            _columns = typeof(DataOperationLogReportData).GetColumns();
            // The parameters must exist before any query is built, because GetQuery and ClearLog
            // dereference the parameter fields without null checks.
            CreateParams();
        }

        public override bool HasMenuOptions => true;

        /// <summary>
        /// Adds a single clear-log button whose command callback is ClearLog, with icons in two
        /// sizes.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            var menuGroup = new MenuGroup("LogOptions", Language.Translate(42953));

            menuGroup.AppendMenuButton(viewId, "clearLog", Language.Translate(42955), new CommandParameter("clear"), "16x16/delete.png", "32x32/delete.png", ClearLog);

            return menuGroup;
        }

        private void ClearLog(CommandParameter obj)
        {
            // Nothing happens unless the user answers Yes; the cutoff passed to ClearLogUntil is
            // the initial date parameter's current value, and Refresh runs only after the provider
            // reports success.
            if (MessageDispatcher.Show(Language.Translate(42958), Language.Translate(42955), MessageButton.YesNo, MessageImage.Question) == MessageResult.Yes)
            {
                var provider = new DataOperationLogProvider();

                if (provider.ClearLogUntil((DateTime)_initialDate.Value))
                {
                    MessageDispatcher.ViewMessage(ViewMessageImage.Success, Title, Language.Translate(42959));
                    this.Refresh();
                }
                else
                {
                    MessageDispatcher.ViewMessage(ViewMessageImage.Error, Title, Language.Translate(42962));
                }
            }
        }

        

        /// <summary>
        /// Creates each filter parameter and adds the groups to ParameterGroups in display order:
        /// dates, times, data types, users, operation flags, then the terminal group. By default
        /// the range runs from today to 31 December of the current year, from 00:00 to 23:59.
        /// </summary>
        private void CreateParams()
        {
            //Date Parameters
            _initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = (Date)DateTime.Now,
                ParamHolder = "@initialDate",
                IsVisible = true,
                Dynamic = false
            };
            _finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = (Date)new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = true,
                Dynamic = false
            };

            //Time Parameters
            _initialTime = new ReportParameter<string>()
            {
                Dynamic = false,
                Value = "00:00",
                Name = "InitialTime",
                Caption = Language.Translate(33076),
                CaptionWidth = 75,
                ParamHolder = "@initialTime",
                Mask = @"([01]?[0-9]|2[0-3]):[0-5][0-9]",
                Description = Language.Translate(33080)
            };
            // The time mask accepts one- or two-digit hours from 0 to 23 and two-digit minutes,
            // e.g. "7:05" or "23:59"; GetQuery later parses the text with TimeSpan.Parse, which
            // reads "7:05" as 7 hours 5 minutes.
            _finalTime = new ReportParameter<string>()
            {
                Dynamic = false,
                Value = "23:59",
                Name = "FinalTime",
                Caption = Language.Translate(33077),
                CaptionWidth = 75,
                ParamHolder = "@finalTime",
                Description = Language.Translate(33081),
                Mask = @"([01]?[0-9]|2[0-3]):[0-5][0-9]"
            };

            //Seccao de datas
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                    {
                        _initialDate,
                        _finalDate,
                    },
            });
            //Secção de horas
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                    {
                        _initialTime,
                        _finalTime
                    },
            });

            // The value "0" matches the catch-all entry from populateDataTypes, and while it stays
            // selected GetQuery adds no DataType condition.
            _dataTypes = new ReportParameterList<string>()
            {
                Name = "DataTypes",
                Caption = Language.Translate(39871),
                Value = "0",
                ParamField = "@dataTypes",
                Dynamic = false,
                ValueList = populateDataTypes(),
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox,
                CaptionWidth = 50
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(39871))
            {
                Parameters = new List<ReportParameter>(1)
                    {
                        _dataTypes
                    }
            });

            // The user range defaults to 0 through 999999999; the where clause refers to these
            // bounds through their ParamHolder names instead of inlining the values.
            _initialUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "InitialUser",
                Caption = Language.Translate(39893),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false,
            };

            _finalUser = new ReportParameterLookup<int, UserBE>()
            {
                Name = "FinalUser",
                Caption = string.Empty,
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false,
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069))
            {
                Parameters = new List<ReportParameter>(2)
                    {
                        _initialUser,
                        _finalUser,
                    }
            });

            // Value 0 matches the first entry of populateOperationFlag, and GetQuery adds no
            // OperationFlags condition for it.
            _operationFlags = new ReportParameterList<int>()
            {
                Name = "OperationFlags",
                Caption = Language.Translate(10460),
                Value = 0,
                ParamField = "@operationFlag",
                Dynamic = false,
                ValueList = populateOperationFlag(),
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox,
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(10460))
            {
                Parameters = new List<ReportParameter>(1)
                    {
                        _operationFlags
                    }
            });

            #region Terminais
            // The mode list defaults to all terminals; the handler subscribed below copies the
            // chosen mode into _terminalFilterSelected and shows the terminal list only for the
            // per-terminal mode.
            _terminalFilterType = new ReportParameterList<int>()
            {
                Name = "Terminals",
                Description = string.Empty,
                Caption = Language.Translate(32994),
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_AllTerminals,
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
            _terminalFilterType.SelectionChanged+=terminalFilterTypeSelectionChanged;

            // Terminal choices are read once, here, from GlobalVars.GlobalListTerminals; the
            // selected value defaults to 1 and is used only in the by-terminal mode.
            _terminal = new ReportParameterList<int>()
            {
                Name = "terminals",
                Description = string.Empty,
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

            // Places the mode list and the terminal list side by side in one horizontal group.
            _viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(2),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal,
            };

            _viewBy.Parameters.Add(_terminalFilterType);
            _viewBy.Parameters.Add(_terminal);
            this.ParameterGroups.Add(_viewBy);
            #endregion
        }

        #region populate

        private List<KeyValuePair<int, string>> populateOperationFlag()
        {
            // Key 0 is the catch-all entry; the other keys are the integer values of the
            // DataOperations members, which GetQuery writes directly into the OperationFlags
            // condition.
            return new List<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(0, Language.Translate(39623)),
                new KeyValuePair<int, string>((int)DataOperations.Insert, DataOperations.Insert.GetEnumDisplayName()),
                new KeyValuePair<int, string>((int)DataOperations.Update, DataOperations.Update.GetEnumDisplayName()),
                new KeyValuePair<int, string>((int)DataOperations.Delete, DataOperations.Delete.GetEnumDisplayName()),

            };
        }

        private List<KeyValuePair<string,string>> populateDataTypes()
        {
            // Keys are assembly-qualified type names, so a selection keeps only rows whose
            // DataType text equals that exact string. The list has five entries: the "0" catch-all
            // plus four entity types, each labelled with its class display name.
            var dataTypes = new List<KeyValuePair<string, string>>
            {
             new KeyValuePair<string, string>("0",  Language.Translate(39623))
            };

            var type = typeof(ItemBE);
            dataTypes.Add(new KeyValuePair<string, string>(type.AssemblyQualifiedName, type.GetClassDisplayName(false)));

            type = typeof(UserBE);
            dataTypes.Add(new KeyValuePair<string, string>(type.AssemblyQualifiedName, type.GetClassDisplayName(false)));

            type = typeof(Entity);
            dataTypes.Add(new KeyValuePair<string, string>(type.AssemblyQualifiedName, type.GetClassDisplayName(false)));

            type = typeof(SalesDocument);
            dataTypes.Add(new KeyValuePair<string, string>(type.AssemblyQualifiedName, type.GetClassDisplayName(false)));

            return dataTypes;
        }

        private List<KeyValuePair<int, string>> populateTerminal()
        {
            var list = new List<KeyValuePair<int, string>>();
            // Each label combines the id and the description, e.g. id 4 with description "Bar"
            // gives "4 [Bar]".
            foreach (var item in GlobalVars.GlobalListTerminals)
            {
                list.Add(new KeyValuePair<int, string>(item.Id, item.Id + " [" + item.Description + "]"));
            }

            return list;
        }
        #endregion

        /// <summary>
        /// Runs whenever the mode list selection changes; a value outside the three known keys
        /// leaves both the visibility and the stored mode unchanged.
        /// </summary>
        private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            switch (_terminalFilterType.Value)
            {
                case terminalFilterType_General:
                    _terminal.IsVisible = false;
                    _terminalFilterSelected = terminalFilterType_General;
                    break;

                case terminalFilterType_ByTerminal:
                    _terminal.IsVisible = true;
                    _terminalFilterSelected = terminalFilterType_ByTerminal;
                    break;

                case terminalFilterType_AllTerminals:
                    _terminal.IsVisible = false;
                    _terminalFilterSelected = terminalFilterType_AllTerminals;
                    break;
            }
        }

        #region Members

        public override string Name
        {
            get
            {
                // Resolved through Language.Translate on every read, so it follows the current
                // language.
                return Language.Translate(42963);
            }
        }

        public override IList Values
        {
            get
            {
                // Returns the same list instance that SetValues stored, not a copy.
                return _values;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(DataOperationLogReportData);
            }
        }

        /// <summary>
        /// Builds the SQL for the current filters. Each date is formatted as yyyy-MM-dd, parsed
        /// back, and has its time text added, so an initial time of "08:30" gives a lower bound of
        /// 08:30:00 on the initial day. Both bounds are inclusive and compared to the second, so
        /// the default final time of 23:59 yields an upper bound of 23:59:00 on the final day.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // ParamValue is assigned first because the parsing below reads ParamValue, not Value.
            _initialTime.ParamValue = _initialTime.Value;
            _finalTime.ParamValue = _finalTime.Value;

            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            DateTime initialTime = DateTime.Parse(_initialDate.ParamValue).Add(TimeSpan.Parse(_initialTime.ParamValue));
            DateTime finalTime = DateTime.Parse(_finalDate.ParamValue).Add(TimeSpan.Parse(_finalTime.ParamValue));

            var query = new ReportQuery();

            // Each optional clause starts with " and " and ends with a space, so the clauses can
            // follow the UserId condition in any combination or be empty; choosing Update, for
            // example, adds " and OperationFlags = " followed by that member's integer value.
            var operationsFlagQryPart = _operationFlags.Value != 0 ? (" and OperationFlags = " + _operationFlags.Value.ToString() + " ") : string.Empty;

            // Backslashes and single quotes inside the type name are doubled before the name is
            // wrapped in single quotes; a null value is treated as an empty string.
            var dataTypeQryPart = _dataTypes.Value != "0" ? (" and DataType = '" + (_dataTypes.Value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "' ") : string.Empty;

            // This reads _terminalFilterSelected, which only the SelectionChanged handler changes.
            // Until the user changes the list it starts as 3 (all terminals), matching the list's
            // displayed default. The last branch filters on the local IniFile.Terminal.
            var terminalsQryPart = _terminalFilterSelected == terminalFilterType_AllTerminals ? string.Empty :
                                      _terminalFilterSelected == terminalFilterType_ByTerminal ? " and Terminal = " + _terminal.Value + " " : " and Terminal = " + IniFile.Terminal + " ";

            // The clause ends with a semicolon and is appended last to the select text below, so
            // nothing can follow it in the statement.
            query.WhereClause = "\r\n" +
                    "                    Where \r\n" +
                    "                        ((OSDate >= '" + initialTime.ToString("yyyy-MM-dd HH:mm:ss") + "' )\r\n" +
                    "                            and (OSDate <= '" + finalTime.ToString("yyyy-MM-dd HH:mm:ss") + "'))\r\n" +
                    "                        and UserId >= " + _initialUser.ParamHolder + " and UserId <= " + _finalUser.ParamHolder + operationsFlagQryPart + dataTypeQryPart + terminalsQryPart + ";";

            // Selects the nine columns that GetValuesFromDataTable reads by name; adding or
            // renaming one here needs the matching change there.
            query.Sql = "\r\n" +
                "                Select \r\n" +
                "                    Id,\r\n" +
                "                    UserId,\r\n" +
                "                    Terminal,\r\n" +
                "                    DataType,\r\n" +
                "                    OperationFlags,\r\n" +
                "                    KeyId,\r\n" +
                "                    OSDate,\r\n" +
                "                    FullOperationLog,\r\n" +
                "                    ObjectState\r\n" +
                "                from DataOperationLog\r\n" +
                "                " + query.WhereClause;
            query.DataTableName = "DataOperationLog";
            return query;
        }

        /// <summary>
        /// Converts each row to a DataOperationLogReportData, in table order. Every column is read
        /// through ToString and then converted, and a null column leaves the property at its
        /// default. A missing column makes IsNull throw, and text that Convert.ToInt32, ToDateTime
        /// or ToBoolean cannot parse throws FormatException, which stops the whole conversion.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<DataOperationLogReportData> values = new List<DataOperationLogReportData>();
            for (var i = 0; i < data.Rows.Count; i++)
            {
                var dataLogRow = new DataOperationLogReportData();

                var row = data.Rows[i];

                if (!row.IsNull("Id"))
                {
                    dataLogRow.Id = Convert.ToInt32(row["Id"].ToString());
                }

                if (!row.IsNull("UserId"))
                {
                    dataLogRow.UserId = Convert.ToInt32(row["UserId"].ToString());
                }

                if (!row.IsNull("Terminal"))
                {
                    dataLogRow.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                }

                if (!row.IsNull("DataType"))
                {
                    dataLogRow.DataType = row["DataType"].ToString();
                }

                if (!row.IsNull("OperationFlags"))
                {
                    // The cast accepts any integer, including values that match no DataOperations
                    // member.
                    dataLogRow.OperationFlags = (DataOperations)(Convert.ToInt32(row["OperationFlags"].ToString()));
                }

                if (!row.IsNull("KeyId"))
                {
                    dataLogRow.KeyId = row["KeyId"].ToString();
                }

                if (!row.IsNull("OSDate"))
                {
                    dataLogRow.OSDate = Convert.ToDateTime(row["OSDate"].ToString());
                }

                if (!row.IsNull("FullOperationLog"))
                {
                    // Convert.ToBoolean on text accepts only "True" or "False", in any letter
                    // case.
                    dataLogRow.FullOperationLog = Convert.ToBoolean(row["FullOperationLog"].ToString());
                }

                if (!row.IsNull("ObjectState"))
                {
                    dataLogRow.ObjectState = row["ObjectState"].ToString();
                }

                values.Add(dataLogRow);
            }

            return values;
        }

        public override void SetValues(IList values)
        {
            // The cast needs a List<DataOperationLogReportData>; any other IList throws
            // InvalidCastException. The list is kept by reference, so later changes to it show
            // through Values.
            _values = (List<DataOperationLogReportData>)values;
        }

        #endregion
    }
}
