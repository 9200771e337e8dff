/*
 * Builds a report of personal-data export log entries, filtered by a date-and-time window, a user
 * id range and, optionally, a single terminal. The constructor registers the parameter groups and
 * hooks the terminal mode list to a handler that shows or hides the terminal list and records the
 * chosen mode. Refresh turns the parameter values into query strings and combined DateTime bounds,
 * then has GetQuery build the SQL. It runs the query through ReportDataProvider, maps each row
 * into ExportLogReportData and raises ReportRefreshed. The menu adds one delete command, which
 * asks for confirmation, deletes through PersonalDataExportLogProvider and then calls Refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Entities;
using RalnoRa.Data;

namespace RalnoRa.GC.Reports.Reports
{
  [ClassTranslation(42966)]
  public class ExportLogReport : ReportBase
  {
    /// <summary>
    /// Starts as an empty list so Values is never null before the first refresh; Refresh and
    /// SetValues replace the whole list rather than adding to it.
    /// </summary>
    private List<ExportLogReportData> _values = new List<ExportLogReportData>();
    /// <summary>
    /// Keys for the terminal mode list. In GetQuery only ByTerminal adds a terminal condition, so
    /// General and AllTerminals produce the same SQL.
    /// </summary>
    private const int terminalFilterType_General = 1;
    private const int terminalFilterType_ByTerminal = 2;
    private const int terminalFilterType_AllTerminals = 3;

    private ObservableCollection<Framework.Column> _columns;
    private ReportParameter<Framework.Date> _initialDate;
    private ReportParameter<Framework.Date> _finalDate;
    private ReportParameter<String> _initialTime;
    private ReportParameter<String> _finalTime;
    /// <summary>
    /// Date plus time bounds, computed in Refresh before GetQuery runs, because GetQuery writes
    /// them into the WHERE text.
    /// </summary>
    private DateTime _dateI;
    private DateTime _dateF;
    private ReportParameterLookup<Int32, UserBE> _initialUser;
    private ReportParameterLookup<Int32, UserBE> _finalUser;
    private ReportParameterList<int> _terminalFilterType;
    /// <summary>
    /// Holds 0 until the mode list first raises SelectionChanged. GetQuery only compares it with
    /// ByTerminal, so 0 filters the same way as General.
    /// </summary>
    private int terminalFilterSelected;
    private ReportParameterList<int> _terminal;
    private ReportParameterGroup _viewBy;


    public ExportLogReport()
    {
      SetupParams();
      _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(ExportLogReportData));
    }

    private void SetupParams()
    {
      // Both date bounds default to today, so a first run covers a single day.
      _initialDate = new ReportParameter<Framework.Date>
      {
        Name = "InitialDate",
        Description = Language.Translate(32989),
        Caption = Language.Translate(32970),
        ParamHolder = "@initialDate",
        Value = new Framework.Date(Framework.Date.Today.Year, Framework.Date.Today.Month, Framework.Date.Today.Day),
        CaptionWidth = 75,
        Dynamic = false
      };
      _finalDate = new ReportParameter<Framework.Date>
      {
        Name = "EndDate",
        Description = Language.Translate(32990),
        Caption = Language.Translate(32971),
        ParamHolder = "@finalDate",
        Value = new Framework.Date(Framework.Date.Today.Year, Framework.Date.Today.Month, Framework.Date.Today.Day),
        CaptionWidth = 75,
        Dynamic = false
      };
      // The mask accepts hours 0 to 23 with one or two digits and minutes 00 to 59, for example
      // "7:05" or "23:59". Refresh reads the value with TimeSpan.Parse.
      _initialTime = new ReportParameter<String>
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
      _finalTime = new ReportParameter<String>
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
      _initialUser = new ReportParameterLookup<Int32, UserBE>
      {
        Name = "InitialUser",
        Caption = Language.Translate(42970),
        Value = 0,
        ParamHolder = "@initialUser",
        Dynamic = false
      };
      // The default range 0 to 999999999 takes in every user id within those numbers, so no user
      // is filtered out unless the range is narrowed.
      _finalUser = new ReportParameterLookup<Int32, UserBE>
      {
        Name = "FinalUser",
        Caption = Language.Translate(42971),
        Value = 999999999,
        ParamHolder = "@finalUser",
        Dynamic = false
      };

      // Each group pairs a lower and an upper bound: dates here, then times, then users.
      ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
      {
        Parameters = new List<ReportParameter>(2)
        {
          _initialDate,
          _finalDate
        }
      });
      ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33078))
      {
        Parameters = new List<ReportParameter>(2)
        {
          _initialTime,
          _finalTime
        }
      });
      ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33079))
      {
        Parameters = new List<ReportParameter>(2)
        {
          _initialUser,
          _finalUser
        }
      });


      // Shown as a list box with the three modes, and it starts on General.
      _terminalFilterType = new ReportParameterList<int>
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
          new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997))
        },
        ValueWidth = 130,
        ValueHeight = 53,
        ViewType = ReportParameter.ParameterViewType.ListBox
      };
      // The handler keeps _terminal visibility and terminalFilterSelected in step with the chosen
      // mode.
      _terminalFilterType.SelectionChanged += new EventHandler<EventArgs>(terminalFilterTypeSelectionChanged);

      // The choices are read once, when the report is built, so terminals added to the global list
      // later do not appear. The default selection is key 1.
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

      // Lays the mode list and the terminal list side by side in one group.
      _viewBy = new ReportParameterGroup(Language.Translate(33013))
      {
        Parameters = new List<ReportParameter>(2),
        Orientation = ReportParameterGroup.ItemOrientation.Horizontal
      };
      _viewBy.Parameters.Add(_terminalFilterType);
      _viewBy.Parameters.Add(_terminal);
      ParameterGroups.Add(_viewBy);
    }

    /// <summary>
    /// Only ByTerminal shows the terminal list. Any value outside the three keys leaves both the
    /// visibility and the stored mode unchanged.
    /// </summary>
    private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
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

    /// <summary>
    /// Pairs each terminal's Id with a label made of the Id and the description; for example, Id 3
    /// with description "Front" gives the label "3 [Front]".
    /// </summary>
    public List<KeyValuePair<int, string>> populateTerminal()
    {
      var toReturn = new List<KeyValuePair<int, string>>();
      foreach (var t in GlobalVars.GlobalListTerminals)
      {
        toReturn.Add(new KeyValuePair<int, string>(t.Id, t.Id + " [" + t.Description + "]"));
      }

      return toReturn;
    }

    public override string Name => Language.Translate(42967);

    public override IList Values => _values;

    public override Type ValuesType => typeof(ExportLogReportData);

    public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

    public override void Refresh()
    {
      try
      {
        // ParamValue holds the text given to the provider, and dates are written as yyyy-MM-dd.
        _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
        _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
        _initialTime.ParamValue = _initialTime.Value;
        _finalTime.ParamValue = _finalTime.Value;

        // Adds the parsed time to midnight of the chosen day. With a final time of "23:59", _dateF
        // is 23:59:00, and since the bound is inclusive to the second, that is the last instant
        // that matches. A badly formed time makes TimeSpan.Parse throw. The catch below logs it,
        // the old _values stay and ReportRefreshed is not raised.
        _dateI = new DateTime(_initialDate.Value.Year, _initialDate.Value.Month, _initialDate.Value.Day);
        _dateI = _dateI.Add(TimeSpan.Parse(_initialTime.Value));
        _dateF = new DateTime(_finalDate.Value.Year, _finalDate.Value.Month, _finalDate.Value.Day);
        _dateF = _dateF.Add(TimeSpan.Parse(_finalTime.Value));

        _initialUser.ParamValue = _initialUser.Value.ToString();
        _finalUser.ParamValue = _finalUser.Value.ToString();
        // Set in every mode, but the query only refers to @terminals when ByTerminal is selected.
        _terminal.ParamValue = _terminal.Value.ToString();

        // GetQuery runs after _dateI and _dateF are set, because it copies them into the SQL text.
        DataTable result = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
        // A null table keeps the previous rows, but listeners are still notified.
        if (result != null)
        {
          _values = (List<ExportLogReportData>)GetValuesFromDataTable(result);
        }

        if (ReportRefreshed != null)
        {
          ReportRefreshed(this, EventArgs.Empty);
        }
      }
      catch (Exception exc)
      {
        Log.Write(exc);
      }
    }

    public override ReportQuery GetQuery()
    {
      // Compares the mode stored by the selection handler, not _terminalFilterType.Value.
      string terminalFilter = terminalFilterSelected == terminalFilterType_ByTerminal ? " AND TERMINAL = " + _terminal.ParamHolder : "";

      ReportQuery value = new ReportQuery();
      // The SQL carries the ReportQuery.WHERE_CLAUSE marker, and the filter text is set separately
      // in WhereClause.
      value.Sql = @"SELECT Id,       
                               UserId,   
                               ViewId,   
                               FileExtension,
                               Terminal,
                               OSDate
                        FROM PersonalDataExportLog " + ReportQuery.WHERE_CLAUSE + " ; ";

      // The date bounds are written into the text as yyyy-MM-dd HH:mm:ss literals, while the user
      // and terminal values go through their placeholders. Both date comparisons and BETWEEN
      // include their end points.
      value.WhereClause = " WHERE OSDate >= '" + _dateI.ToString("yyyy-MM-dd HH:mm:ss") + "' AND " +
                          " OSDate <= '" + _dateF.ToString("yyyy-MM-dd HH:mm:ss") + "' AND " +
                          "UserId BETWEEN " + _initialUser.ParamHolder + " AND " + _finalUser.ParamHolder + terminalFilter;
      value.DataTableName = "ExportLogReport";
      return value;
    }

    public override IList GetValuesFromDataTable(DataTable dataTable)
    {
      // Sets the capacity to the row count so the list does not grow while it fills.
      List<ExportLogReportData> toReturn = new List<ExportLogReportData>(dataTable.Rows.Count);
      // A conversion error ends the loop and is passed on to the caller.
      try
      {
        for (int i = 0; i < dataTable.Rows.Count; i++)
        {
          DataRow row = dataTable.Rows[i];

          ExportLogReportData rData = new ExportLogReportData();
          // A null column leaves the property at its default: 0 for ints, null for strings,
          // DateTime.MinValue for OSDate.
          if (!row.IsNull("Id"))
          {
            // Goes through ToString and then Convert.ToInt32, so non-numeric text throws a
            // FormatException that ends the whole conversion.
            rData.Id = Convert.ToInt32(row["Id"].ToString());
          }
          if (!row.IsNull("UserId"))
          {
            rData.UserId = Convert.ToInt32(row["UserId"].ToString());
          }
          if (!row.IsNull("ViewId"))
          {
            rData.ViewId = row["ViewId"].ToString();
          }
          if (!row.IsNull("FileExtension"))
          {
            rData.FileExtension = row["FileExtension"].ToString();
          }
          if (!row.IsNull("Terminal"))
          {
            rData.Terminal = Convert.ToInt32(row["Terminal"].ToString());
          }
          if (!row.IsNull("OSDate"))
          {
            // Parses the cell's text form with the current culture's date rules.
            rData.OSDate = Convert.ToDateTime(row["OSDate"].ToString());
          }
          toReturn.Add(rData);
        }
      }
      catch (Exception)
      {
        throw;
      }
      return toReturn;

    }

    public override void SetValues(IList values)
    {
      // Throws InvalidCastException unless the list is a List<ExportLogReportData>.
      _values = (List<ExportLogReportData>)values;
    }

    #region Menu
    public override string ReportGuid => "CE7B1079-93A4-49E2-A352-6C969F9726F1";
    public override bool HasMenuOptions => true;

    /// <summary>
    /// Builds a menu group with a single delete button, wired to DeleteLogs and CanExecute.
    /// </summary>
    public override MenuGroup GetMenuOptions(string viewId)
    {
      MenuGroup toReturn = new MenuGroup(id: "OptionsLog", name: Language.Translate(4185));
      toReturn.AppendMenuButton(viewId, "deleteLog", Language.Translate(42973), new CommandParameter("deleteLog"), "16x16/delete.png", "32x32/delete.png", DeleteLogs, canExecute: CanExecute);

      return toReturn;
    }

    /// <summary>
    /// The confirmation text shows the initial date as dd/MM/yyyy and defaults to Yes. Only the
    /// initial date is passed to DeleteAll; the end date, time, user and terminal filters are not
    /// used.
    /// </summary>
    private void DeleteLogs(CommandParameter obj)
    {
      if (MessageDispatcher.Show(Language.Translate(42976, _initialDate.Value.ToString("dd/MM/yyyy")), Language.Translate(42973), MessageButton.YesNo, MessageImage.Question, MessageResult.Yes) == MessageResult.Yes)
      {
        bool success = new PersonalDataExportLogProvider().DeleteAll((DateTime)_initialDate.Value);
        if (success)
        {
          MessageDispatcher.ViewMessage(Language.Translate(41676), Language.Translate(42977));
          // Reloads the grid so the rows now match what remains in the log table.
          Refresh();
        }
        else
        {
          MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(65), Language.Translate(42980));
        }
      }
    }

    /// <summary>
    /// Returns true in all cases, so the delete button is always enabled.
    /// </summary>
    private bool CanExecute(CommandParameter arg)
    {
      return true;
    } 
    #endregion

  }
}
