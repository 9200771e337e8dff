/*
 * Reads every row of the itemdescription table with no filter and shows it as ExtraDescriptionData
 * rows. The ISO country list is loaded once in the constructor and used to fill a Country name for
 * each row. The Type column becomes an enum, and its label is computed on read by TypeHolder.
 * Refresh runs the query, maps the rows, keeps the old rows on a null result and logs any
 * exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Utils;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Data;
using System.ComponentModel;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
  public class ExtraDescriptionData
  {
    [BrowsableFlags(BrowsableFlagTypes.Flags_1 | BrowsableFlagTypes.Flags_4)]
    [DisplayNameLocalized(40710)]
    [ColumnWidth(100)]
    public string KeyId { get; set; }
    [BrowsableFlags(BrowsableFlagTypes.Flags_1 | BrowsableFlagTypes.Flags_4)]
    [DisplayNameLocalized(40712)]
    [ColumnWidth(100)]
    public string TypeHolder
    {
      // Maps Country and Organic to their translated labels. Any other value, including the enum
      // default, gives an empty string.
      get => Type == ExtraDescriptionType.Country ? Language.Translate(30129) :
        Type == ExtraDescriptionType.Organic ? Language.Translate(30130) :
        "";
    }
    [BrowsableFlags(BrowsableFlagTypes.Flags_1 | BrowsableFlagTypes.Flags_4)]
    [DisplayNameLocalized(40708)]
    [ColumnWidth(100)]
    public string IsoCode { get; set; }
    [BrowsableFlags(BrowsableFlagTypes.Flags_1 | BrowsableFlagTypes.Flags_4)]
    [DisplayNameLocalized(40713)]
    [ColumnWidth(150)]
    public string Country { get; set; }
    [BrowsableFlags(BrowsableFlagTypes.Flags_1 | BrowsableFlagTypes.Flags_4)]
    [DisplayNameLocalized(40709)]
    [ColumnWidth(250)]
    public string Title { get; set; }
    [BrowsableFlags(BrowsableFlagTypes.Flags_1 | BrowsableFlagTypes.Flags_4)]
    [DisplayNameLocalized(40711)]
    [ColumnWidth(450)]
    public string Description { get; set; }
    /// <summary>
    /// Hidden from the grid, which shows the TypeHolder label instead.
    /// </summary>
    [Browsable(false)]
    public ExtraDescriptionType Type { get; set; }
  }

  [ClassTranslation(40690)]
  public class ExtraDescriptionReport : ReportBase
  {
    private List<ExtraDescriptionData> _values = new List<ExtraDescriptionData>();
    private ObservableCollection<Framework.Column> _columns;
    /// <summary>
    /// Country names keyed by ISO code, loaded once per report instance.
    /// </summary>
    private Dictionary<string, string> _countries;

    public ExtraDescriptionReport()
    {
      _countries = Localization.GetISO31661Alpha2();
      _columns = Extensions.GetColumns(typeof(ExtraDescriptionData));
    }

    public override string Name => Language.Translate(40690);

    public override IList Values => _values;

    public override Type ValuesType => typeof(ExtraDescriptionData);

    public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

    public override void Refresh()
    {
      try
      {
        DataTable result = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

        // A null table keeps the previous rows, and ReportRefreshed is still raised.
        if (result != null)
        {
          _values = (List<ExtraDescriptionData>)GetValuesFromDataTable(result);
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
      // The empty WhereClause means every row of itemdescription is returned.
      return new ReportQuery
      {
        Sql = @"SELECT 
                            KeyId,
                            IsoCode,
                            Title,
                            Description,
                            Type
                        FROM
                            itemdescription " + ReportQuery.WHERE_CLAUSE + " ; ",
        WhereClause = "",
        DataTableName = "ExportLogReport"
      };
    }

    public override IList GetValuesFromDataTable(DataTable dataTable)
    {
      List<ExtraDescriptionData> toReturn = new List<ExtraDescriptionData>(dataTable.Rows.Count);
      try
      {
        for (int i = 0; i < dataTable.Rows.Count; i++)
        {
          DataRow row = dataTable.Rows[i];

          ExtraDescriptionData data = new ExtraDescriptionData();
          if (!row.IsNull("KeyId"))
          {
            data.KeyId = row["KeyId"].ToString();
          }
          if (!row.IsNull("IsoCode"))
          {
            data.IsoCode = row["IsoCode"].ToString();
          }
          // Country is set only when IsoCode is present and the dictionary has that key; otherwise
          // it stays null. This runs after IsoCode is read, because it depends on that value.
          if(_countries != null && data.IsoCode != null && _countries.ContainsKey(data.IsoCode))
          {
            data.Country = _countries[data.IsoCode];
          }
          if (!row.IsNull("Title"))
          {
            data.Title = row["Title"].ToString();
          }
          if (!row.IsNull("Description"))
          {
            data.Description = row["Description"].ToString();
          }
          if (!row.IsNull("Type"))
          {
            // Casts the stored number straight to the enum. A number with no named member is still
            // kept, and TypeHolder shows "" for it.
            data.Type = (ExtraDescriptionType)Convert.ToInt32(row["Type"].ToString());
          }
          toReturn.Add(data);
        }

      }
      catch (Exception)
      {
        // Rethrows so the caller's catch logs it. No partial list is returned.
        throw;
      }
      return toReturn;
    }

    public override void SetValues(IList values)
    {
      // Throws InvalidCastException unless the list is a List<ExtraDescriptionData>.
      _values = (List<ExtraDescriptionData>)values;
    }
  }
}
