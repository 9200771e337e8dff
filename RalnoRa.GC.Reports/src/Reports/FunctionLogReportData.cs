/*
 * Row model for a function log report. Its attributes set the column captions, the widths and the
 * cell templates for dates, entity links and sensitive data. Plain fields back most properties,
 * and UserHolder derives a user name from the global employee list each time it is read.
 */
using System;
using System.ComponentModel;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
  public class FunctionLogReportData
  {
    private int _id;
    private int _userId;
    private string _commandId;
    private string _viewId;
    private int _terminal;
    private DateTime _osDate;

    /// <summary>
    /// Kept for identification but hidden from the grid.
    /// </summary>
    [Browsable(false)]
    public int Id
    {
      get
      {
        return _id;
      }
      set
      {
        _id = value;
      }
    }
    [DisplayNameLocalized(39897)]
    [ColumnWidth(120)]
    [DateCellTemplate(true, false)]
    public DateTime OSDate
    {
      get
      {
        return _osDate;
      }
      set
      {
        _osDate = value;
      }
    }
    /// <summary>
    /// Links the cell to the UserBE entity and uses a sensitive-data template keyed by this UserId.
    /// </summary>
    [DisplayNameLocalized(39892)]
    [EntityLinkCellTemplate(typeof(UserBE), null)]
    [EntityType(typeof(UserBE), "UserId", true)]
    [ColumnWidth(120)]
    [SensitiveDataCellTemplate(typeof(UserBE), "Id", "UserId")]
    public int UserId
    {
      get
      {
        return _userId;
      }
      set
      {
        _userId = value;
      }
    }
    /// <summary>
    /// Has no setter; the value is computed on every read.
    /// </summary>
    [DisplayNameLocalized(39893)]
    [ColumnWidth(200)]
    [SensitiveDataCellTemplate(typeof(UserBE), "Name", "UserId")]
    public string UserHolder
    {
      get
      {
        // Scans the global employee list on each read, so it picks up changes to that list, and
        // returns "" when no employee has this id.
        var user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == _userId);
        return user != null ? user.Name : "";
      }
    }
    [DisplayNameLocalized(39894)]
    [ColumnWidth(200)]
    public string CommandId
    {
      get { return _commandId; }
      set { _commandId = value; }
    }
    [DisplayNameLocalized(39895)]
    [ColumnWidth(200)]
    public string ViewId
    {
      get { return _viewId; }
      set { _viewId = value; }
    }
    /// <summary>
    /// The link template lets the number open the matching TerminalBE.
    /// </summary>
    [DisplayNameLocalized(39896)]
    [EntityLinkCellTemplate(typeof(TerminalBE), null)]
    [ColumnWidth(70)]
    public int Terminal
    {
      get { return _terminal; }
      set { _terminal = value; }
    }

  }
}
