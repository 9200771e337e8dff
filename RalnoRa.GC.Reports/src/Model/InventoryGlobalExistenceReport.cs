/*
 * Builds the global inventory existence report. The constructor sets up four parameters: inventory
 * date, exclude-zero, item group and item category. Refresh turns them into a query, runs it and
 * fills the row list. GetQuery puts the selected item group and category values into the SQL
 * builder but passes only the date's placeholder name. GetValuesFromDataTable maps the returned
 * table to rows, optionally drops rows whose quantity and both values are zero, and sorts them by
 * item key. Changing the item group calls Refresh straight away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ReportDataType(typeof(InventoryGlobalExistenceData))]
    [ClassTranslation(32127)]
    public class InventoryGlobalExistenceReport : ReportBase
    {
        /// <summary>
        /// Starts as an empty list so Values has a list to return before the first Refresh; Refresh
        /// and SetValues replace it wholesale rather than adding to it.
        /// </summary>
        private List<InventoryGlobalExistenceData> _values = new();
        private ObservableCollection<Column> _columns;

        ReportParameter<Date> _inventoryDate;
        private ReportParameterList<int> _itemGroup;
        private ReportParameter<bool> _excludeZero;
        private ReportParameterList<int> _itemCategories;

        public InventoryGlobalExistenceReport()
        {
            // Columns are derived once, from the row type's properties, when the report is
            // constructed.
            _columns = typeof(InventoryGlobalExistenceData).GetColumns();
            _inventoryDate = new ReportParameter<Date>() { Name = "InventoryDate", Caption = Language.Translate(33082), Value = Date.Today, ParamHolder = "@p_inventoryDate", Dynamic = false };
            _excludeZero = new ReportParameter<bool>() { Caption = Language.Translate(38346), Value = false, CaptionWidth = 220 };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33083)) { Parameters = new List<ReportParameter> { _inventoryDate, _excludeZero } });

            List<KeyValuePair<int, string>> itemGroupValues = GlobalVars.GlobalListItemGroups.Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList();

            // The id-0 entry goes first; it is also the value the item group parameter starts with
            // below.
            itemGroupValues.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33086)));

            _itemGroup = new ReportParameterList<int>() { Name = "ItemGroup", Caption = Language.Translate(33087), ValueList = itemGroupValues, ParamHolder = "@p_itemGroup", Value = 0, Dynamic = false };
            // The item group is the only parameter given a handler here, and any property change
            // on it calls Refresh directly.
            _itemGroup.PropertyChanged += (a, c) => Refresh();

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33088)) { Parameters = new List<ReportParameter> { _itemGroup } });

            // Categories are read from the provider once, so categories added afterwards only show
            // up in a new report instance.
            List<KeyValuePair<int, string>> itemCategoryList = new ItemCategoriesProvider().GetAll().Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList();

            itemCategoryList.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33022)));

            _itemCategories = new ReportParameterList<int>() { Name = "ItemCategories", Caption = $"{Language.Translate(39349)}:", ValueList = itemCategoryList, ParamHolder = "@p_category", Value = 0, Dynamic = false, IsVisible = itemCategoryList.Count > 0 };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(39349)) { Parameters = new List<ReportParameter> { _itemCategories } });
        }

        #region implement abstract methods of ReportBase

        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }

        public override string Name
        {
            get { return Language.Translate(32127); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(InventoryGlobalExistenceData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override void Refresh()
        {
            try
            {
                DataTable report;
                // With parameters, the query runs together with ParameterGroups, which carry
                // placeholders such as @p_inventoryDate; otherwise it runs with the SQL alone.
                if (HasParameters())
                {
                    report = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                }
                else
                {
                    report = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
                }
                // A null table leaves the previous rows in place, yet ReportRefreshed below is
                // still raised.
                if (report != null)
                {
                    _values = (List<InventoryGlobalExistenceData>)GetValuesFromDataTable(report);
                }

                if (ReportRefreshed != null)
                {
                    ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown. _values keeps its previous rows and
                // ReportRefreshed is not raised.
                Log.Write(ex);
            }
        }

        public override ReportQuery GetQuery()
        {
            // The item group and category are passed as values, while the date goes in as its
            // placeholder name, not as a date.
            ReportQuery query = new()
            {
                Sql = InventoryUtils.GetInventoryQuery(_itemGroup.Value, _inventoryDate.ParamHolder, _itemCategories.Value),
                DataTableName = "InventoryGlobalExistence"
            };

            return query;
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<InventoryGlobalExistenceData> values = InventoryUtils.FillDataFromDataTable(dataTable);

            // A row is kept if any of quantity, PCM value or PCU value is non-zero. For example,
            // quantity 0, PCM 0 and PCU 3.5 stays, and a row with all three at 0 is dropped.
            if (_excludeZero.Value && values != null && values.Count > 0)
            {
                values = values.Where(a => a.AvailableQuantity != decimal.Zero || a.PCMValueExisting != decimal.Zero || a.PCUValueExisting != decimal.Zero).ToList();
            }

            // Sorting runs after the filter on every call, so the final row order follows
            // ItemKeyId rather than the order the query returned.
            values.Sort((X, Y) => new StringAsIntegerComparer(X.ItemKeyId, Y.ItemKeyId).StringNumberCompare());

            return values;
        }

        public override void SetValues(IList values)
        {
            // Assigns the list as given; no zero filtering or sorting is applied on this path.
            _values = (List<InventoryGlobalExistenceData>)values;
        }

        public override string ReportGuid
        {
            get
            {
                // Fixed identifier returned for this report type, the same for every instance.
                return "5A371151-8D87-44DC-9D60-4E9DF98080D0";
            }
        }

        #endregion 
    }
}
