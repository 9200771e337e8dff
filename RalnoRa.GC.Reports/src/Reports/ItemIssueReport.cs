/*
 * Builds a report of item issue records filtered by item, return week and return year. The
 * constructor sets up one parameter group for the item lookup and one for the week and year, with
 * the week and year defaulting to today. GetQuery turns whatever parameter values are set at that
 * moment into a filtered SELECT on ItemIssue. Refresh runs that query through ReportDataProvider
 * and maps the rows into ItemIssueReportData objects with GetValuesFromDataTable. It then raises
 * ReportRefreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using RalnoRa.Framework;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Reports
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// One report row; the constructor builds the column list from this type's properties, and
    /// GetValuesFromDataTable fills one instance per result row.
    /// </summary>
    [ClassTranslation(46620)]
    public class ItemIssueReportData
    {
        [DisplayNameLocalized(46606)]
        public string IssueId { get; set; }

        [DisplayNameLocalized(39596)]
        [EntityType(typeof(ItemBE), "ItemKeyId", true)]
        [EntityLinkCellTemplate(typeof(ItemBE), null)]
        public string ItemKeyId { get; set; }
 
        [DisplayNameLocalized(46607)]
        public int ReturnWeek { get; set; }

        [DisplayNameLocalized(46608)]
        public int ReturnYear { get; set; }
    }

    [ReportDataType(typeof(ItemIssueReportData))]
    [ClassTranslation(46620)]
    [ParameterEntityType(typeof(ItemBE))]
    public class ItemIssueReport : ReportBase
    {
        /// <summary>
        /// Starts as an empty list, so Values returns an empty list before the first refresh.
        /// </summary>
        private List<ItemIssueReportData> _values = new List<ItemIssueReportData>();
        private ObservableCollection<Column> _columns;

        private ReportParameterLookup<string, ItemBE> _item;
        private ReportParameter<int> _returnWeek;
        private ReportParameter<int> _returnYear;
		
        public ItemIssueReport()
        {
            _columns = Utils.Extensions.GetColumns(typeof(ItemIssueReportData));

            _item = new ReportParameterLookup<string, ItemBE>()
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090)) { Parameters = new List<ReportParameter>() { _item, } });

            DateTimeFormatInfo dtfi = DateTimeFormatInfo.CurrentInfo;
            // The week number follows the current culture's week rule and first day of week, so
            // the same date can give different default weeks under different cultures.
            int currWeek = dtfi.Calendar.GetWeekOfYear(DateTime.Now, dtfi.CalendarWeekRule, dtfi.FirstDayOfWeek);
            int currYear = DateTime.Now.Year;

            _returnWeek = new ReportParameter<int>()
            {
                Name = "ReturnWeek",
                Caption = Language.Translate(46607) + ":",
                ParamHolder = "@p_returnWeek",
                Value = currWeek,
                Dynamic = false
            };

            _returnYear = new ReportParameter<int>()
            {
                Name = "ReturnYear",
                Caption = Language.Translate(46608) + ":",
                ParamHolder = "@p_returnYear",
                Value = currYear,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup("")
            {
                Parameters = new List<ReportParameter>() 
				{ 
					 _returnWeek, _returnYear, 
				}
            });
        }

        public override string Name { get { return Language.Translate(46620); } }

        public override IList Values { get { return _values; } }

        public override Type ValuesType { get { return typeof(ItemIssueReportData); } }

        public override string ReportGuid  { get { return "5D17C23C-E52B-4E22-BBB9-8A54290735EE"; } }

        public override bool HasGenericReport { get { return false; } }

        public override string ColumnGenerator { get { return "columnGeneratorStyleWithWidth"; } }

        public override void Refresh()
        {
            System.Data.DataTable dataTable;            
            
            // The overload that takes ParameterGroups is used only when the report has parameters;
            // otherwise the query runs without them.
            if (HasParameters())
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }
            
            // When no table comes back, the previous rows are kept, but the event below is still
            // raised.
            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable always builds a
                // List<ItemIssueReportData>.
                _values = (List<ItemIssueReportData>) GetValuesFromDataTable(dataTable);
            }
            
            if (ReportRefreshed != null) ReportRefreshed(this, EventArgs.Empty);
        }

        public override void SetValues(IList values)
        {
            // Any other list type makes this cast throw InvalidCastException.
            _values = (List<ItemIssueReportData>) values;
        }

        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery()
            {
                Sql = "SELECT * FROM ItemIssue " + ReportQuery.WHERE_CLAUSE,
                WhereClause = "WHERE 1 = 1 ",                
                DataTableName = "ItemIssueReportData"
            };
                
            // Each filter adds the parameter placeholder rather than the value itself. For
            // example, with no item, week 12 and year 2024, the clause becomes "WHERE 1 = 1  AND
            // ReturnWeek = @p_returnWeek AND ReturnYear = @p_returnYear".
            if (!string.IsNullOrEmpty(_item.Value)) query.WhereClause += " AND ItemKeyId = " + _item.ParamHolder;
            // A week or year of zero or less adds no filter, so setting either to 0 matches all
            // weeks or all years.
            if (_returnWeek.Value > 0) query.WhereClause += " AND ReturnWeek = " + _returnWeek.ParamHolder;
            if (_returnYear.Value > 0) query.WhereClause += " AND ReturnYear = " + _returnYear.ParamHolder;
            
            return query;
        }

        public override IList GetValuesFromDataTable(System.Data.DataTable dataTable)
        {
            List<ItemIssueReportData> retList = new List<ItemIssueReportData>();
            // On any failure the exception is passed on, so a bad row fails the refresh rather
            // than truncating the list.
            try
            {
                foreach (System.Data.DataRow dataRow in dataTable.Rows)
                {
                    ItemIssueReportData retValue = new ItemIssueReportData();
                    // A null column leaves the property at its default, which is null for strings
                    // and 0 for the week and year.
                    if (!dataRow.IsNull("IssueId")) retValue.IssueId = dataRow["IssueId"].ToString();
                    if (!dataRow.IsNull("ItemKeyId")) retValue.ItemKeyId = dataRow["ItemKeyId"].ToString();
                    // Going through ToString lets any numeric column type convert; text that isn't
                    // an integer throws FormatException, which the catch logs and rethrows.
                    if (!dataRow.IsNull("ReturnWeek")) retValue.ReturnWeek = Convert.ToInt32(dataRow["ReturnWeek"].ToString());
                    if (!dataRow.IsNull("ReturnYear")) retValue.ReturnYear = Convert.ToInt32(dataRow["ReturnYear"].ToString());                    
                    retList.Add(retValue);
                }
            }
            catch (Exception exc) { Console.WriteLine(exc); throw; }
            return retList;
        }
    }
}
