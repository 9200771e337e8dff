/*
 * Builds a report of issue stock per warehouse. The constructor creates the filter parameters,
 * GetQuery turns each set parameter into one more SQL condition, Refresh runs the query, and
 * GetValuesFromDataTable turns each row into an ItemIssueStockData filled in from the global
 * warehouse and item caches. The resulting _values list feeds the grid, the printable
 * header/detail report and the menu action. That action reads _values and builds a purchase
 * document with one line per row that has positive stock and a known item, then passes the
 * document to the callback given to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;
using Column = RalnoRa.Framework.Column;
using Extensions = RalnoRa.GC.Reports.Utils.Extensions;

namespace RalnoRa.GC.Reports.Reports
{
    [ReportDataType(typeof(ItemIssueStockData))]
    [ParameterEntityType(typeof(ItemBE))]
    public class ItemIssueStockMapReportNew : ReportBase
    {
        /// <summary>
        /// Receives the purchase document built by GenerateItemIssueReturnOrder; if null, the
        /// document is still built but never shown.
        /// </summary>
        private readonly Action<PurchaseDocument> _showPurchaseView;

        public ItemIssueStockMapReportNew(Action<PurchaseDocument> showPurchaseView)
        {
            // The grid columns are read from the attributes on ItemIssueStockData's properties,
            // not declared here.
            _columns = typeof(ItemIssueStockData).GetColumns();
            _showPurchaseView = showPurchaseView;

            //group: filters
            _excludeZero = new ReportParameter<bool>
            {
                Caption = Language.Translate(40606),
                Value = false,
                CaptionWidth = 220
            };

            var filtersParams = new List<ReportParameter> { _excludeZero };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = filtersParams });

            // An empty Value means GetQuery adds no item condition; the lookup also drives the
            // issue list through Item_LostFocusCommand.
            _item = new ReportParameterLookup<string, ItemBE>
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false
            };
            _item.LostFocusCommand += Item_LostFocusCommand;

            _itemIssue = new ReportParameterLookup<string, ItemIssue>
            {
                Name = "ItemIssue",
                Caption = Language.Translate(46606) + ":",
                Value = "",
                ParamHolder = "@p_itemIssue",
                Dynamic = false,
                ShowDescription = false
            };

            var itemAndItemIssueParams = new List<ReportParameter> { _item, _itemIssue };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090)) { Parameters = itemAndItemIssueParams });

            // The week is computed with the current culture's week rule and first day of week, so
            // the report starts filtered to the current week and year, for example week 23 of the
            // current year, until the user changes them or sets them to 0.
            var dateTimeFormatInfo = DateTimeFormatInfo.CurrentInfo;
            var currentDay = DateTime.Now;
            var week = dateTimeFormatInfo.Calendar.GetWeekOfYear(currentDay, dateTimeFormatInfo.CalendarWeekRule, dateTimeFormatInfo.FirstDayOfWeek);
            var year = DateTime.Now.Year;

            _returnWeek = new ReportParameter<int>
            {
                Name = "ReturnWeek",
                Caption = Language.Translate(46607) + ":",
                ParamHolder = "@p_returnWeek",
                Value = week,
                Dynamic = false
            };

            _returnYear = new ReportParameter<int>
            {
                Name = "ReturnYear",
                Caption = Language.Translate(46608) + ":",
                ParamHolder = "@p_returnYear",
                Value = year,
                Dynamic = false
            };

            var returnParams = new List<ReportParameter> { _returnWeek, _returnYear };
            // Week and year share a group with an empty caption, so they sit under the item group
            // without a heading.
            ParameterGroups.Add(new ReportParameterGroup("") { Parameters = returnParams });

            var warehouses = GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();
            // "All" is a marker at index 0 that GetQuery checks to skip the warehouse condition;
            // the other entries use the warehouse Id as a string key.
            warehouses.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33072)));

            _warehouse = new ReportParameterList<string>
            {
                Name = "Warehouse",
                Caption = Language.Translate(33084),
                ValueList = warehouses,
                ParamHolder = "@p_warehouse",
                Value = "All",
                Dynamic = false
            };

            // Any property change on the warehouse parameter reruns the query at once; the other
            // parameters wait for an explicit refresh.
            _warehouse.PropertyChanged += (a, c) => { Refresh(); };

            var filterWhereParams = new List<ReportParameter> { _warehouse };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33085)) { Parameters = filterWhereParams });
        }

        /// <summary>
        /// Refills the issue choices for the typed item, but only when that key exists in the
        /// global item cache.
        /// </summary>
        private void Item_LostFocusCommand(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(_item.Value) && GlobalVars.GlobalDictionaryItems.ContainsKey(_item.Value))
            {
                _itemIssue.ValueList = _issueProvider.GetAll(_item.Value);
            }
            else
            {
                // Only the choice list is cleared; an issue value chosen earlier stays set and
                // still adds its condition in GetQuery.
                _itemIssue.ValueList = null;
            }
        }

        /// <summary>
        /// Header object handed to the generic report; its ItemKeyId is filled after rows are read
        /// in GetValuesFromDataTable.
        /// </summary>
        private readonly HeaderParameters _dates = new();

        #region Reports necessary methods

        public override string Name => Language.Translate(46625);

        public override IList Values => _values;

        public override Type ValuesType => typeof(ItemIssueStockData);

        public override ObservableCollection<Column> Columns => _columns;

        public override string ReportGuid => "E210CF51-969E-47CC-B1A6-17FBB1724A4E";

        public override bool HasGenericReport => true;

        public override GenericReport? GetGenericReport()
        {
            // The report holds the list and header as they are now; a later Refresh assigns a new
            // list to _values, so a report built earlier keeps the old rows.
            var g = new GenericReport<HeaderParameters, ItemIssueStockData>
            {
                Details = _values,
                Header = _dates
            };

            return g;
        }

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        private List<ItemIssueStockData> _values = new();
        private readonly ObservableCollection<Column> _columns;

        private readonly ReportParameter<bool> _excludeZero;
        private readonly ReportParameterList<string> _warehouse;
        private readonly ReportParameterLookup<string, ItemBE> _item;
        private readonly ReportParameterLookup<string, ItemIssue> _itemIssue;
        private readonly ItemIssueProvider _issueProvider = new ItemIssueProvider();
        private ReportParameter<int> _returnWeek;
        private ReportParameter<int> _returnYear;



        /// <summary>
        /// Uses the parameter groups for binding only when HasParameters says there are any;
        /// otherwise the query runs bare.
        /// </summary>
        public override void Refresh()
        {
            DataTable dt;

            if (HasParameters())
            {
                dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else
            {
                dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }

            // A null table leaves the previous rows in place, but ReportRefreshed is raised in
            // both cases.
            if (dt != null)
            {
                _values = (List<ItemIssueStockData>)GetValuesFromDataTable(dt);
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            // The SQL holds the WHERE_CLAUSE marker where the filter goes, and WhereClause starts
            // with 1 = 1 so every condition can be appended with AND. Because of the LEFT JOIN, a
            // stock row with no matching issue has null ii columns, and any ii condition then
            // drops it.
            var query = new ReportQuery
            {
                Sql = @"SELECT ii.Guid AS Guid,
       iis.WarehouseId AS WarehouseId,
       iis.AvailableQuantity AS AvailableQuantity,
       ii.ItemKeyId,
       ii.IssueId,
       ii.ReturnWeek,
       ii.ReturnYear,
       ii.RetailPrice
FROM ItemIssueStock AS iis
LEFT JOIN ItemIssue AS ii on iis.ItemIssueGuid = ii.guid
" + ReportQuery.WHERE_CLAUSE + @"
ORDER BY ii.ReturnYear, ii.ReturnWeek;",

                WhereClause = @"WHERE 1 = 1 ",
                DataTableName = "ItemIssueStockMapReport"
            };

            // Values are bound through the ParamHolder names instead of being written into the SQL
            // text.
            if (!string.IsNullOrEmpty(_item.Value))
            {
                query.WhereClause += $" AND ii.ItemKeyId = {_item.ParamHolder}";
            }

            if (!string.IsNullOrEmpty(_itemIssue.Value))
            {
                query.WhereClause += $" AND ii.IssueId = {_itemIssue.ParamHolder}";
            }

            // A week of 0 or less adds no condition, which is how the current-week default is
            // turned off; a week of 23 appends "AND ii.ReturnWeek = @p_returnWeek".
            if (_returnWeek.Value > 0)
            {
                query.WhereClause += $" AND ii.ReturnWeek = {_returnWeek.ParamHolder}";
            }

            if (_returnYear.Value > 0)
            {
                query.WhereClause += $" AND ii.ReturnYear = {_returnYear.ParamHolder}";
            }

            if (_warehouse.Value != "All")
            {
                query.WhereClause += $" AND iis.WarehouseId = {_warehouse.ParamHolder}";
            }

            // A fixed condition with no bound value, so it needs no ParamHolder.
            if (_excludeZero.Value)
            {
                query.WhereClause += " AND iis.AvailableQuantity <> 0 ";
            }

            return query;
        }

        /// <summary>
        /// Builds a new list on every call and leaves _values alone; Refresh is what stores the
        /// result.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var result = new List<ItemIssueStockData>();

            try
            {
                if (dataTable != null)
                {
                    for (var i = 0; i < dataTable.Rows.Count; i++)
                    {
                        var dr = dataTable.Rows[i];
                        var item = GetItemIssue(dr);
                        result.Add(item);
                    }

                    // Runs only after every row has converted, so the header reflects the item
                    // filter used for these rows.
                    _dates.ItemKeyId = _item.ToString();
                }
            }
            catch (Exception ex)
            {
                // An exception in any row stops the loop; the rows converted before it are still
                // returned and the header is not updated.
                Console.WriteLine(ex);
            }

            return result;
        }

        public override void SetValues(IList values)
        {
            _values = (List<ItemIssueStockData>)values;
        }
        #endregion

        /// <summary>
        /// A null column leaves that property at its default, for example WarehouseId 0 or
        /// ReturnWeek 0.
        /// </summary>
        private ItemIssueStockData GetItemIssue(DataRow dr)
        {
            var itemIssueStock = new ItemIssueStockData();

            if (!dr.IsNull("Guid"))
            {
                itemIssueStock.IssueGuid = new Guid(dr["Guid"].ToString());
            }

            if (!dr.IsNull("WarehouseId"))
            {
                itemIssueStock.WarehouseId = Convert.ToInt16(dr["WarehouseId"].ToString());
            }
            // When WarehouseId was null, the lookup still runs with 0, and WarehouseDescription
            // stays unset unless a warehouse has that Id.
            var warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == itemIssueStock.WarehouseId);

            if (warehouse != null)
            {
                itemIssueStock.WarehouseDescription = warehouse.Description;
            }

            if (!dr.IsNull("AvailableQuantity"))
            {
                itemIssueStock.AvailableQuantity = StringUtils.StringToDecimal(dr["AvailableQuantity"].ToString());
            }

            if (!dr.IsNull("ItemKeyId"))
            {
                itemIssueStock.ItemKeyId = dr["ItemKeyId"].ToString();
            }

            if (!dr.IsNull("IssueId"))
            {
                itemIssueStock.IssueId = dr["IssueId"].ToString();
            }

            if (!dr.IsNull("ReturnWeek"))
            {
                itemIssueStock.ReturnWeek = Convert.ToInt32(dr["ReturnWeek"].ToString());
            }

            if (!dr.IsNull("ReturnYear"))
            {
                itemIssueStock.ReturnYear = Convert.ToInt32(dr["ReturnYear"].ToString());
            }

            // IsNullOrNotExists also accepts a table with no RetailPrice column, unlike the IsNull
            // checks above.
            if (!dr.IsNullOrNotExists("RetailPrice"))
            {
                itemIssueStock.RetailPrice = Convert.ToDecimal(dr["RetailPrice"].ToString());
            }

            // When the key is not in the cache, Item stays null, and the row is left out of
            // supplier grouping and out of the return document.
            if (GlobalVars.GlobalDictionaryItems.TryGetValue(itemIssueStock.ItemKeyId, out var item))
            {
                itemIssueStock.Item = item;
                itemIssueStock.GroupId = itemIssueStock.Item.GroupId;
                itemIssueStock.GroupDescription = itemIssueStock.Item.ItemGroup?.Description;
            }

            return itemIssueStock;
        }

        public override bool HasMenuOptions => true;

        /// <summary>
        /// Adds a single button whose click runs GenerateItemIssueReturnOrder with an empty command
        /// parameter.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            var menu = new MenuGroup("ItemIssuesReturn", Language.Translate(40087));
            menu.AppendMenuButton(viewId, "ItemIssuesReturn", Language.Translate(46663), new CommandParameter(""), "16x16/GDF.png", "32x32/GDF.png", GenerateItemIssueReturnOrder);
            return menu;
        }

        private void GenerateItemIssueReturnOrder(CommandParameter parameter)
        {
            var documentNature = GlobalVars.GlobalListDocumentTypes2
                                           .Find(x => x.Id == EDocumentType.Purchase)?.DocumentNatures.Find(x => x.KeyId == "GDF");

            // If the purchase nature is not found, documentNature is null and the check compares
            // against a null KeyId, so the warning path decides.
            if (!GlobalVars.GlobalListXConfigDocumentsTypes.Exists(x => x.InvoiceType == documentNature?.KeyId))
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(46664), Language.Translate(46665));
                return;
            }

            // Raised before _values is read below, so handlers get to act before the document
            // lines are taken from it.
            VisibleDataRequest?.Invoke(this, EventArgs.Empty);

            var salesDocManager = new SalesDocumentManager(Db.CurrentDatabase, EDocumentType.Purchase, documentNature, StockFlow.Entry);
            var salesDetailManager = salesDocManager.DetailManager;
            salesDocManager.Init();

            // Items with no default supplier, a blank one or "0" are ignored; suppliers S1, S1,
            // "0" and null give one group, S1, while S1 and S2 give two.
            var frnItems = _values.Select(x => x.Item).Where(x => x != null && !string.IsNullOrWhiteSpace(x.DefaultSupplierKeyId) && x.DefaultSupplierKeyId != "0").GroupBy(x => x.DefaultSupplierKeyId);

            // Returns before any line is added, so mixed suppliers produce no document and nothing
            // is shown.
            if (frnItems.Count() > 1)
            {
                MessageDispatcher.Show(Language.Translate(47116), Language.Translate(32275), MessageButton.OK, MessageImage.Warning);
                return;
            }
            else if (frnItems.Count() == 1)
            {
                // With exactly one supplier the entity is set only if it is in the global entity
                // cache; when there is no group at all, the document keeps no entity.
                if (GlobalVars.GlobalDictionaryEntities.TryGetValue(frnItems.FirstOrDefault()?.Key, out var entity))
                {
                    salesDocManager.SetEntity(entity, false);
                }
            }

            var itemIssueProvider = new ItemIssueProvider();
            // Only positive stock of a known item becomes document lines. Zero and negative
            // quantities are skipped.
            foreach (var item in _values.Where(x => x.AvailableQuantity > 0 && x.Item != null))
            {
                salesDetailManager.Init(false, false);
                salesDetailManager.SetItem(item.Item);
                salesDetailManager.SetQuantity(item.AvailableQuantity, true, true);
                // The issue is fetched by item key and issue id; its Quantity is replaced by the
                // row's available stock so the line and its issue agree, and a line whose issue is
                // not found is committed with no issue.
                var issue = itemIssueProvider.Get(item.Item.KeyId, item.IssueId);

                if (issue != null)
                {
                    issue.Quantity = item.AvailableQuantity;
                    salesDetailManager.CurrentDetail.ItemIssues = new List<ItemIssue> { issue };
                }

                salesDetailManager.Commit(false, true);
            }

            salesDocManager.Calculate();
            // The as cast gives null if the current document is not a PurchaseDocument, and the
            // callback then receives null.
            _showPurchaseView?.Invoke(salesDocManager.CurrentDocument as PurchaseDocument);
        }
    }
}
