/*
 * Builds a stock movement report for one item over a date range, with running stock, order and
 * consignment balances for each movement. The constructor creates the date, item, attribute,
 * warehouse and behaviour parameters. Choosing an item fills the attribute group with one dropdown
 * per stock-controlled attribute. Refresh runs the SQL from GetQuery and passes the table to
 * GetValuesFromDataTable. That method runs a second query for the opening balances, then walks the
 * rows in order, updating the balances and per-warehouse cost prices. Its list becomes _values,
 * and the closing totals go into _dates, which GetGenericReport pairs for printing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// These class attributes name ItemMovementData as the row type and ItemBE as the entity behind
    /// the item lookup parameter.
    /// </summary>
    [ClassTranslation(32183)]
    [ReportDataType(typeof(ItemMovementData))]
    [ParameterEntityType(typeof(ItemBE))]
    public class ItemMovementReport : ReportBase
    {
        /// <summary>
        /// Returning true goes with GetGenericReport below, which builds the printable report from
        /// _values as details and _dates as header.
        /// </summary>
        public override bool HasGenericReport
        {
            get
            {
                return true;
            }
        }
        #region Private Members
        /// <summary>
        /// Refresh and SetValues replace this list as a whole and never append to it. Values hands
        /// it out directly, so callers see the same instance until the next replacement.
        /// </summary>
        private List<ItemMovementData> _values = new List<ItemMovementData>();
        /// <summary>
        /// Built once in the constructor from the public shape of ItemMovementData and never
        /// rebuilt.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// This group object is added to ParameterGroups once, in the constructor.
        /// item_LostFocusCommand later clears and refills its Parameters list in place. GetQuery
        /// and GetValuesFromDataTable read the same list to build the attribute filters.
        /// </summary>
        private ReportParameterGroup _attributes = new ReportParameterGroup(Language.Translate(39484)) { Parameters = new List<ReportParameter>() };
        /// <summary>
        /// Print header. GetValuesFromDataTable fills the item, dates and closing totals at the end
        /// of each successful conversion.
        /// </summary>
        private HeaderParameters _dates = new HeaderParameters();
        #endregion
        #region Parameters

        /// <summary>
        /// Each ParamHolder is written into the SQL text as a placeholder name, and the value is
        /// bound under that name when the query runs.
        /// </summary>
        private ReportParameter<Framework.Date> _initialDate;
        private ReportParameter<Framework.Date> _finalDate;
        /// <summary>
        /// Holds either the "All" sentinel or a warehouse id in string form. GetQuery and
        /// GetValuesFromDataTable both compare it with "All" to choose the warehouse condition.
        /// </summary>
        private ReportParameterList<string> _warehouse;
        /// <summary>
        /// The value -1 means no behaviour filter. Any other value adds a StockBehavior condition
        /// in GetQuery.
        /// </summary>
        private ReportParameterList<int> _behaviour;
        private ReportParameterLookup<string, ItemBE> _item;
        #endregion
        /// <summary>
        /// Groups are added in a fixed order: dates, item, attributes, then warehouse and
        /// behaviour. The attribute group starts empty and keeps its place when it is filled later.
        /// </summary>
        public ItemMovementReport()
        {
            _columns = typeof(ItemMovementData).GetColumns();

            // Defaults to the month ending today.
            _initialDate = new ReportParameter<Framework.Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@p_initialDate",
                Value = Framework.Date.Today.AddMonths(-1),
                Dynamic = false
            };

            // Together with the initial date this gives a range one month back from today. Both
            // ends are inclusive, because the query compares with <= and >= on DATE values.
            _finalDate = new ReportParameter<Framework.Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@p_finalDate",
                Value = Framework.Date.Today,
                Dynamic = false
            };

            // The two date parameters share one group, which is shown first.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate }
            });

            // No entity is selected at first, so the attribute group stays empty until the user
            // picks an item.
            _item = new ReportParameterLookup<string, ItemBE>()
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = string.Empty,
                ParamHolder = "@p_item",
                Dynamic = false
            };

            // Leaving the item field and picking from the lookup list run the same handler, so the
            // attribute dropdowns are rebuilt either way.
            _item.LostFocusCommand += new EventHandler<EventArgs>(item_LostFocusCommand);
            // Both subscriptions are made once, in the constructor, so each event triggers exactly
            // one rebuild.
            _item.SelectionChanged += new EventHandler<EventArgs>(item_LostFocusCommand);

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090))
            {
                Parameters = new List<ReportParameter>(1) { _item }
            });

            // Added while still empty. Adding it here fixes its position between the item group
            // and the warehouse group.
            this.ParameterGroups.Add(_attributes);

            // "All" is placed first and acts as a sentinel, and the query checks for it literally.
            // Real warehouse ids are their ToString form.
            var warehouseValues = GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();
            warehouseValues.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33072)));

            // The default value "All" matches the sentinel entry inserted at index 0 above.
            _warehouse = new ReportParameterList<string>()
            {
                Name = "Warehouse",
                Caption = Language.Translate(33084),
                ValueList = warehouseValues,
                ParamHolder = "@p_warehouse",
                Value = "All",
                Dynamic = false
            };

            // Changing the warehouse re-runs the report at once.
            _warehouse.PropertyChanged += (a, c) =>
           {
               // The handler ignores the argument naming the property, so any property change on
               // the warehouse parameter, not only its Value, starts a new Refresh.
               this.Refresh();
           };

            // The default value -1 matches the first list entry added below, so no behaviour
            // filter applies at first.
            _behaviour = new ReportParameterList<int>()
            {
                Name = "StockBehaviour",
                Caption = Language.Translate(38093),
                ParamHolder = "@p_behavour",
                Value = -1,
                Dynamic = false
            };

            // The -1 entry uses the same caption id as the warehouse "All" entry. The three
            // entries after it carry the behaviour codes 0 to 2, which GetQuery compares with
            // DocumentsBodys.StockBehavior.
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(33072)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(31988)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(1, Language.Translate(31989)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(2, Language.Translate(31990)));

            // Warehouse and behaviour share the last group.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33085))
            {
                Parameters = new List<ReportParameter>(1) { _warehouse, _behaviour }
            });
        }

        /// <summary>
        /// Rebuilds one dropdown per stock-controlled attribute of the selected item, with 0 as
        /// "not selected". ParameterGroups is replaced with a new list so the view sees a change.
        /// </summary>
        private void item_LostFocusCommand(object sender, EventArgs e)
        {
            // Clearing in place rather than replacing the list keeps the same list object that
            // GetQuery and GetValuesFromDataTable read.
            if (_attributes.Parameters == null)
            {
                _attributes.Parameters = new List<ReportParameter>();
            }
            else
            {
                _attributes.Parameters.Clear();
            }

            // With no entity selected, the old dropdowns are cleared but no ParameterGroups change
            // is raised here.
            if (_item.SelectedEntity != null)
            {
                var item = _item.SelectedEntity;

                // The same applies to an item without attribute info: its previous dropdowns are
                // removed and nothing else changes.
                if (item.AttributeInfo != null && item.AttributeInfo.HasAttributes)
                {
                    foreach (ItemAttribute itemAttribute in item.AttributeInfo.Attributes)
                    {
                        // Attributes without StockControl get no dropdown, so they never become
                        // part of the stock attribute key.
                        if (itemAttribute.StockControl)
                        {
                            // Tag carries the attribute id. GetQuery and GetValuesFromDataTable
                            // use it to build the stock attribute key.
                            ReportParameterList<int> att = new ReportParameterList<int>()
                            {
                                Caption = itemAttribute.Name + ":",
                                CaptionWidth = 100,
                                Name = "Attribute" + itemAttribute.Id.ToString(),
                                Tag = itemAttribute.Id,
                                Dynamic = true,
                                Value = 0
                            };

                            // The 0 entry matches the default Value of 0. Both queries treat 0 as
                            // "not selected" and leave it out of the key.
                            att.ValueList.Add(new KeyValuePair<int, string>(0, "<" + Language.Translate(39655) + ">"));
                            // The real attribute values follow in the order of
                            // itemAttribute.Values, keyed by their ids.
                            for (int i = 0; i < itemAttribute.Values.Count; i++)
                            {
                                att.ValueList.Add(new KeyValuePair<int, string>(itemAttribute.Values[i].Id, itemAttribute.Values[i].Value));
                            }

                            // One dropdown is added for each stock-controlled attribute. The
                            // number of dropdowns is what GetQuery compares against when choosing
                            // between an exact match and LIKE.
                            _attributes.Parameters.Add(att);
                        }
                    }

                    // Returns the value from GetValuesFromDataTable, which is always a List of
                    // ItemMovementData.
                    ParameterGroups = new List<ReportParameterGroup>(ParameterGroups);
                    // The change is raised only on this path, that is, when the item has
                    // attributes.
                    RaiseViewModelPropertyChanged("ParameterGroups");
                }
            }
        }
        /// <summary>
        /// The display name comes from the translation table, so it follows the current language.
        /// </summary>
        public override string Name
        {
            get
            {
                return Language.Translate(32966);
            }
        }
        /// <summary>
        /// Exposes the list built by the last successful Refresh or SetValues call.
        /// </summary>
        public override IList Values
        {
            get
            {
                return _values;
            }
        }
        /// <summary>
        /// Matches the ReportDataType attribute on the class.
        /// </summary>
        public override Type ValuesType
        {
            get
            {
                return typeof(ItemMovementData);
            }
        }
        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }
        /// <summary>
        /// Any failure is logged and swallowed. On failure _values keeps its previous contents, and
        /// when ExecuteQuery returns null they are kept too.
        /// </summary>
        public override void Refresh()
        {

            // Covers the query and the conversion, including the exception that
            // GetValuesFromDataTable rethrows.
            try
            {
                System.Data.DataTable dataTable;

                // HasParameters decides whether ParameterGroups is handed over for binding the
                // placeholders in the SQL from GetQuery.
                if (HasParameters())
                    dataTable = Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                else
                    dataTable = Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());

                // This cast relies on GetValuesFromDataTable returning a List of ItemMovementData.
                if (dataTable != null)
                    _values = (List<ItemMovementData>)GetValuesFromDataTable(dataTable);

                // Raised only when no exception occurred, and also when dataTable was null and
                // _values was left unchanged.
                if (ReportRefreshed != null)
                    ReportRefreshed(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // The exception is written to the log and not rethrown, so callers of Refresh get
                // no sign of the failure beyond ReportRefreshed not firing.
                Log.Write(ex);
            }
        }
        /// <summary>
        /// Builds the movement query. {0} in Sql receives the attribute join, and {0} in
        /// WhereClause receives the attribute condition. Both must be filled by String.Format
        /// below.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // IgnoreCostPrices is TRUE only for outgoing rows (StockFlow 2) whose document has a
            // DestinationWarehouse above 0 that differs from OriginWarehouse.
            // GetValuesFromDataTable later replaces the cost prices on those rows. Documents and
            // entities are LEFT JOINed, so a stock row with no matching document still appears,
            // with nulls in those columns. With the "All" warehouse, rows with WarehouseId 0 or
            // below are left out.
            ReportQuery query = new ReportQuery()
            {
                Sql = @"SELECT 
                        DocumentsBodys.Number AS Number, 
                    	ItemStockOrders.TaxPointDate AS StockDate, 
                      	ItemStockOrders.StockFlow AS StockFlow, 
                    	ItemStockOrders.Quantity AS Quantity, 
                        ItemStockOrders.CustomerOrderQuantity AS CustomerOrderQuantity, 
                        ItemStockOrders.CustomerConsignmentQuantity AS CustomerConsignmentQuantity, 
                        ItemStockOrders.SupplierOrderQuantity AS SupplierOrderQuantity, 
                        ItemStockOrders.SupplierConsignmentQuantity AS SupplierConsignmentQuantity, 
                        ItemStockOrders.WarehouseId AS WarehouseId, 
                     	DocumentsBodys.SerieId AS SerieId, 
                        DocumentsBodys.DocumentTypeId AS DocumentTypeId, 
                     	DocumentsBodys.EntityKeyId AS EntityKeyId, 
                    	Entities.Name AS EntityName, 
                        DocumentsBodys.AverageCostPrice AS AverageCostPrice, 
                        DocumentsBodys.LastCostPrice AS LastCostPrice, 
                        DocumentsBodys.TotalNetAmount AS TotalAmount, 
                     	DocumentsBodys.Terminal AS Terminal, 
                        ItemStockOrders.DocumentGuid AS DocumentGuid,
                        DocumentsBodys.Quantity as DocQuantity,
                        CASE
                            WHEN
                                DocumentsBodys.DestinationWarehouse > 0
                                AND DocumentsBodys.OriginWarehouse <> DocumentsBodys.DestinationWarehouse
                                AND ItemStockOrders.StockFlow = 2
                            THEN
                                TRUE
                            ELSE FALSE
                        END AS IgnoreCostPrices
                    FROM 
                        ItemStockOrders
                     		LEFT JOIN 
                        documentsbodys AS DocumentsBodys ON DocumentsBodys.Guid = ItemStockOrders.DetailGuid 
                     		{0}
                            LEFT JOIN
                        entities AS Entities ON DocumentsBodys.EntityKeyId = Entities.KeyId  " + ReportQuery.WHERE_CLAUSE + @"
                    ORDER BY StockDate, StockFlow, DocumentsBodys.CloseDate;",

                WhereClause = @"WHERE (DATE(" + _initialDate.ParamHolder + ") <= DATE (ItemStockOrders.TaxPointDate){0} AND DATE(" + _finalDate.ParamHolder + ") >= DATE (ItemStockOrders.TaxPointDate)) AND ItemStockOrders.ItemKeyId = " + _item.ParamHolder + " AND " + (_warehouse.Value != "All" ? @"ItemStockOrders.WarehouseId = " + _warehouse.ParamHolder + " " : "ItemStockOrders.WarehouseId > 0 "),

                DataTableName = "itemStockOrders"
            };


            // Left empty when no attribute is chosen. The String.Format calls below then just
            // remove the {0} markers.
            string attJoins = string.Empty;
            string where = string.Empty;

            // Only attributes with a chosen value (above 0) become part of the key. With some left
            // unselected, each ';' in the key turns into '%' for a LIKE match, otherwise the match
            // is exact.
            if (_attributes.Parameters != null && _attributes.Parameters.Count > 0)
            {
                // Collects only the attributes the user actually chose, as id and value pairs for
                // the stock attribute key.
                List<ItemAttributeElement> elems = new List<ItemAttributeElement>();

                foreach (ReportParameter<int> param in _attributes.Parameters)
                {
                    // Dropdowns without a Tag, or still on the 0 entry, add nothing to the key.
                    if (param.Tag != null && param.Value > 0)
                    {
                        elems.Add(new ItemAttributeElement() { ItemAttributeId = (int)param.Tag, ItemAttributeValueId = param.Value });
                    }
                }

                // When no attribute has a value above 0, there is no join and no extra condition,
                // so every attribute combination of the item is listed.
                if (elems.Count > 0)
                {
                    string attribute = ItemAttributeElement.GetKey(elems);
                    // An INNER JOIN, so once any attribute is chosen, stock rows without
                    // ItemAttributeDetails drop out of the result.
                    attJoins = @" INNER JOIN ItemAttributeDetails AS iad ON ItemStockOrders.detailguid = iad.detailguid";
                    // Example: with three attribute dropdowns and only two chosen, elems.Count is
                    // 2, which is less than 3, so the LIKE branch is taken. With all three chosen,
                    // the exact comparison is used.
                    if (elems.Count < _attributes.Parameters.Count)
                    {
                        //We have some attributes that are not selected (attributeId==0)
                        //So when that happends in the key these values will be 0, so we cant search for '00[itemid]00[valueid]', we need to look for '%0%[valueid]%0%'
                        where = @" AND iad.StockAttributeCode like '%" + attribute.Replace(';', '%') + "%'";
                    }
                    else
                    {
                        where = @" AND iad.StockAttributeCode='" + attribute + "'";
                    }
                }

            }

            // Sql and WhereClause contain literal text that is passed to String.Format, so any
            // braces added to them must be doubled.
            query.Sql = String.Format(query.Sql, attJoins);
            // Only the first {0} in WhereClause is replaced, which places the attribute condition
            // right after the initial-date comparison, inside the date parentheses.
            query.WhereClause = String.Format(query.WhereClause, where);

            // -1 is the "all" entry of the behaviour list and adds no filter.
            if (_behaviour.Value != -1)
            {
                // Appended after formatting, so it lands at the end of the WHERE text and binds
                // the behaviour value through @p_behavour.
                query.WhereClause += @" AND DocumentsBodys.StockBehavior=" + _behaviour.ParamHolder;
            }

            // The returned query still holds placeholders, which Refresh has bound from
            // ParameterGroups.
            return query;
        }

        /// <summary>
        /// Turns the main query rows into ItemMovementData, after first running its own query on
        /// the current database for the balances before the initial date. Rows must arrive in the
        /// order of GetQuery's ORDER BY, because every balance builds on the previous row. The last
        /// row's totals and the date parameters are written into _dates as a side effect.
        /// </summary>
        public override IList GetValuesFromDataTable(System.Data.DataTable dataTable)
        {
            var itemMovementOrderList = new List<ItemMovementData>();

            // Running totals. They start at the opening balances and are carried from row to row.
            decimal balance = 0;
            decimal customerOrderBalance = 0;
            decimal customerConsignmentBalance = 0;
            decimal supplierOrderBalance = 0;
            decimal supplierConsignmentBalance = 0;

            try
            {
                // Opening balances: every movement before the initial date is summed, outgoing
                // ones (StockFlow = 2) negated, so the running totals start where the period
                // starts. Example: 10 in and 3 out before the range gives Balance 7.
                string balanceQuery = @"SELECT 
                                SUM(case 
                                    when iso.StockFlow = 2 then -iso.Quantity
                                    else iso.Quantity 
                                end) AS Balance, 
                            SUM(case 
                                    when iso.StockFlow = 2 then -iso.CustomerOrderQuantity
                                    else iso.CustomerOrderQuantity 
                                end) AS CustomerOrderBalance, 
                            SUM(case 
                                    when iso.StockFlow = 2 then -iso.CustomerConsignmentQuantity
                                    else iso.CustomerConsignmentQuantity 
                                end) AS CustomerConsignmentBalance, 
                            SUM(case 
                                    when iso.StockFlow = 2 then -iso.SupplierOrderQuantity
                                    else iso.SupplierOrderQuantity 
                                end) AS SupplierOrderBalance, 
                            SUM(case 
                                    when iso.StockFlow = 2 then -iso.SupplierConsignmentQuantity
                                    else iso.SupplierConsignmentQuantity 
                                end) AS SupplierConsignmentBalance 
                            FROM 
                                itemstockorders AS iso {0}
                            WHERE (DATE (iso.TaxPointDate) < DATE('" + _initialDate.Value.ToString("yyyy-MM-dd") + "')) and iso.ItemKeyId = " + _item.ParamHolder;

                // Keeps the opening balance on the same warehouse scope as the main query: one
                // warehouse, or every row whose WarehouseId is not zero.
                if (_warehouse.Value != "All")
                    balanceQuery += " AND WarehouseId = " + _warehouse.ParamHolder;
                else
                    balanceQuery += " AND WarehouseId <> 0 ";




                // Same attribute filtering as in GetQuery, but aimed at the iso alias, so the
                // opening balance covers the same attribute selection as the listed rows.
                string join = string.Empty;
                string where = string.Empty;

                if (_attributes.Parameters != null && _attributes.Parameters.Count > 0)
                {
                    List<ItemAttributeElement> elems = new List<ItemAttributeElement>();
                    // As in GetQuery, unselected attributes (value 0) are left out of the key, and
                    // the flag switches to a LIKE pattern.
                    bool hasNotSelectedAttribute = false;
                    // Here the LIKE switch comes from seeing a dropdown with value 0, while
                    // GetQuery compares counts instead.
                    foreach (ReportParameter<int> param in _attributes.Parameters)
                    {
                        if (param.Tag != null)
                        {
                            if (param.Value == 0)
                            {
                                hasNotSelectedAttribute = true;
                            }
                            else
                            {
                                elems.Add(new ItemAttributeElement() { ItemAttributeId = (int)param.Tag, ItemAttributeValueId = param.Value });
                            }
                        }
                    }

                    // Example: with no attribute chosen, attribute, join and where all stay empty,
                    // and the opening balance sums every attribute combination of the item.
                    string attribute = elems.Count > 0 ? ItemAttributeElement.GetKey(elems) : string.Empty;
                    join = elems.Count > 0 ? @" INNER JOIN ItemAttributeDetails AS iad ON iso.detailguid = iad.detailguid" : string.Empty;
                    if (elems.Count == 0)
                    {
                        where = string.Empty;
                    }
                    else if (hasNotSelectedAttribute)
                    {
                        where = @" AND iad.StockAttributeCode like '%" + attribute.Replace(';', '%') + "%'";
                    }
                    else
                    {
                        where = @" AND iad.StockAttributeCode='" + attribute + "'";
                    }

                }
                // The join goes into the {0} placeholder and the attribute condition is appended
                // after the WHERE, so the order of these two steps matters.
                balanceQuery = String.Format(balanceQuery, join) + where;

                // Only the item and warehouse parameters are bound. The initial date is written
                // into the SQL text as yyyy-MM-dd, so a new placeholder here would also need a
                // parameter added to this array.
                DataRow balanceDataRow = RalnoRa.Data.Db.CurrentDatabase.GetDataRow(balanceQuery, new System.Data.Common.DbParameter[] { RalnoRa.Data.Db.CurrentDatabase.CreateParameter(_item.ParamHolder, _item.Value), RalnoRa.Data.Db.CurrentDatabase.CreateParameter(_warehouse.ParamHolder, _warehouse.Value) });



                // SUM over no rows returns NULL, so each balance stays 0 when there are no earlier
                // movements.
                if (balanceDataRow != null)
                {
                    // Each column is read as decimal. A non-null value of another runtime type
                    // throws, which goes to the catch below.
                    if (!balanceDataRow.IsNull("Balance"))
                        balance = balanceDataRow.Field<decimal>("Balance");

                    if (!balanceDataRow.IsNull("CustomerOrderBalance"))
                        customerOrderBalance = balanceDataRow.Field<decimal>("CustomerOrderBalance");

                    if (!balanceDataRow.IsNull("CustomerConsignmentBalance"))
                        customerConsignmentBalance = balanceDataRow.Field<decimal>("CustomerConsignmentBalance");

                    if (!balanceDataRow.IsNull("SupplierOrderBalance"))
                        supplierOrderBalance = balanceDataRow.Field<decimal>("SupplierOrderBalance");

                    if (!balanceDataRow.IsNull("SupplierConsignmentBalance"))
                        supplierConsignmentBalance = balanceDataRow.Field<decimal>("SupplierConsignmentBalance");
                }

                // Per warehouse, the cost prices of the last row processed. Rows arrive sorted by
                // date and flow, so this holds the most recent prices seen for each warehouse.
                Dictionary<int, AverageAndLastCostPrice> averageAndLastCostPrices = new Dictionary<int, AverageAndLastCostPrice>();

                // Rows are processed strictly by index, keeping the order from the SQL ORDER BY.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];

                    ItemMovementData itemMovementOrder = new ItemMovementData();

                    // A null column leaves the ItemMovementData property at its default. The same
                    // pattern repeats for every field below.
                    if (!dataRow.IsNull("Number"))
                        itemMovementOrder.Number = dataRow.Field<int>("Number");

                    if (!dataRow.IsNull("StockDate"))
                        itemMovementOrder.StockDate = dataRow.Field<DateTime>("StockDate");

                    if (!dataRow.IsNull("StockFlow"))
                        itemMovementOrder.StockFlow = dataRow.Field<StockFlow>("StockFlow");

                    if (!dataRow.IsNull("CustomerOrderQuantity"))
                        itemMovementOrder.CustomerOrderQuantity = dataRow.Field<decimal>("CustomerOrderQuantity");

                    if (!dataRow.IsNull("CustomerConsignmentQuantity"))
                        itemMovementOrder.CustomerConsignmentQuantity = dataRow.Field<decimal>("CustomerConsignmentQuantity");

                    if (!dataRow.IsNull("SupplierOrderQuantity"))
                        itemMovementOrder.SupplierOrderQuantity = dataRow.Field<decimal>("SupplierOrderQuantity");

                    if (!dataRow.IsNull("SupplierConsignmentQuantity"))
                        itemMovementOrder.SupplierConsignmentQuantity = dataRow.Field<decimal>("SupplierConsignmentQuantity");

                    if (!dataRow.IsNull("Quantity"))
                        itemMovementOrder.Quantity = dataRow.Field<decimal>("Quantity");

                    // Used only to get the unit price for margins on outgoing rows.
                    decimal docQuantity = 0;
                    if (!dataRow.IsNull("DocQuantity"))
                        docQuantity = dataRow.Field<decimal>("DocQuantity");

                    // Order quantities win over consignment quantities. For these rows Quantity is
                    // replaced by the order or consignment sum, and the stock balance further down
                    // stays unchanged.
                    if (itemMovementOrder.CustomerOrderQuantity > 0 || itemMovementOrder.SupplierOrderQuantity > 0)
                    {
                        // Example: CustomerOrderQuantity 4 and SupplierOrderQuantity 0 give
                        // Quantity 4 and the order behaviour. BalanceQuantity then stays at the
                        // previous balance, while CustomerOrderBalance moves by 4.
                        itemMovementOrder.StockBehaviour = StockBehaviour.CustomerOrder_or_SupplierOrder;
                        itemMovementOrder.Quantity = itemMovementOrder.CustomerOrderQuantity + itemMovementOrder.SupplierOrderQuantity;
                    }
                    else if (itemMovementOrder.CustomerConsignmentQuantity > 0 || itemMovementOrder.SupplierConsignmentQuantity > 0)
                    {
                        // Reached only when both order quantities are 0 or less.
                        itemMovementOrder.StockBehaviour = StockBehaviour.CustomerConsignment_or_SupplierConsignment;
                        itemMovementOrder.Quantity = itemMovementOrder.CustomerConsignmentQuantity + itemMovementOrder.SupplierConsignmentQuantity;
                    }
                    else
                    {
                        // Only rows with this behaviour change the physical stock balance below.
                        itemMovementOrder.StockBehaviour = StockBehaviour.None;
                    }


                    // When WarehouseId is null, the property keeps its default, and that default
                    // is also the key used in the cost-price dictionary below.
                    if (!dataRow.IsNull("WarehouseId"))
                    {
                        itemMovementOrder.WarehouseId = dataRow.Field<int>("WarehouseId");

                        // Looks up the description in the global warehouse list. An id with no
                        // match leaves WarehouseDescription unset.
                        var warehouse = GlobalVars.GlobalListWarehouses.Find(x => x.Id == itemMovementOrder.WarehouseId);

                        if (warehouse != null)
                            itemMovementOrder.WarehouseDescription = warehouse.Description;
                    }

                    if (!dataRow.IsNull("SerieId"))
                        itemMovementOrder.SerieId = dataRow.Field<int>("SerieId");

                    if (!dataRow.IsNull("DocumentTypeId"))
                        itemMovementOrder.DocumentTypeId = dataRow.Field<int>("DocumentTypeId");

                    if (!dataRow.IsNull("AverageCostPrice"))
                        itemMovementOrder.AverageCostPrice = dataRow.Field<decimal>("AverageCostPrice");

                    if (!dataRow.IsNull("LastCostPrice"))
                        itemMovementOrder.LastCostPrice = dataRow.Field<decimal>("LastCostPrice");

                    if (!dataRow.IsNull("TotalAmount"))
                        itemMovementOrder.TotalAmount = dataRow.Field<decimal>("TotalAmount");

                    if (!dataRow.IsNull("EntityKeyId"))
                        itemMovementOrder.EntityKeyId = dataRow.Field<string>("EntityKeyId");

                    if (!dataRow.IsNull("EntityName"))
                        itemMovementOrder.EntityName = dataRow.Field<string>("EntityName");

                    if (!dataRow.IsNull("Terminal"))
                        itemMovementOrder.Terminal = dataRow.Field<int>("Terminal");

                    // The column is read as a string and parsed. Text that is not a GUID throws
                    // and ends the conversion through the catch below.
                    if (!dataRow.IsNull("DocumentGuid"))
                        itemMovementOrder.DocumentGuid = new Guid(dataRow.Field<string>("DocumentGuid"));

                    // Read as an int and converted, so any nonzero value counts as true.
                    if (!dataRow.IsNull("IgnoreCostPrices"))
                        itemMovementOrder.IgnoreCostPrices = Convert.ToBoolean(dataRow.Field<int>("IgnoreCostPrices"));

                    // Outgoing transfer rows (IgnoreCostPrices) take the cost prices of the
                    // previous row in the same warehouse. The first such row in a warehouse keeps
                    // its own prices.
                    if (itemMovementOrder.IgnoreCostPrices && averageAndLastCostPrices.ContainsKey(itemMovementOrder.WarehouseId))
                    {
                        // Example: warehouse 1 has a row with AverageCostPrice 5, then a transfer
                        // row arrives with 7. The transfer row is shown with 5, and the dictionary
                        // keeps 5.
                        itemMovementOrder.AverageCostPrice = averageAndLastCostPrices[itemMovementOrder.WarehouseId].AverageCostPrice;
                        itemMovementOrder.LastCostPrice = averageAndLastCostPrices[itemMovementOrder.WarehouseId].LastCostPrice;
                    }

                    // Runs after the substitution above, so a transfer row passes its inherited
                    // prices on to the next row.
                    if (averageAndLastCostPrices.ContainsKey(itemMovementOrder.WarehouseId))
                    {
                        // Changing the stored entry through the indexer updates the dictionary
                        // itself, so the next row in the same warehouse sees these prices.
                        averageAndLastCostPrices[itemMovementOrder.WarehouseId].AverageCostPrice = itemMovementOrder.AverageCostPrice;
                        averageAndLastCostPrices[itemMovementOrder.WarehouseId].LastCostPrice = itemMovementOrder.LastCostPrice;
                    }
                    else
                    {
                        // The first row of each warehouse creates the entry with its own prices,
                        // even when it is a transfer row.
                        averageAndLastCostPrices.Add(itemMovementOrder.WarehouseId, new AverageAndLastCostPrice(itemMovementOrder.AverageCostPrice, itemMovementOrder.LastCostPrice));
                    }

                    // - QT_OUT
                    if (itemMovementOrder.StockFlow == StockFlow.QT_OUT)
                    {
                        // Example: balance 7 and a plain outgoing Quantity of 3 give a
                        // BalanceQuantity of 4. An order or consignment row leaves it at 7.
                        if (itemMovementOrder.StockBehaviour == StockBehaviour.None)
                        {
                            itemMovementOrder.BalanceQuantity = balance - itemMovementOrder.Quantity;
                        }
                        else
                        {
                            itemMovementOrder.BalanceQuantity = balance;
                        }
                        // The order and consignment balances always move by their own quantities,
                        // whatever StockBehaviour was chosen above.
                        itemMovementOrder.CustomerOrderBalance = customerOrderBalance - itemMovementOrder.CustomerOrderQuantity;
                        itemMovementOrder.CustomerConsignmentBalance = customerConsignmentBalance - itemMovementOrder.CustomerConsignmentQuantity;
                        itemMovementOrder.SupplierOrderBalance = supplierOrderBalance - itemMovementOrder.SupplierOrderQuantity;
                        itemMovementOrder.SupplierConsignmentBalance = supplierConsignmentBalance - itemMovementOrder.SupplierConsignmentQuantity;
                        // Margins need a unit price and are only calculated when DocQuantity is
                        // positive, which also avoids dividing by zero. Example: TotalAmount 50
                        // over 5 units gives a unit price of 10.
                        if (docQuantity > 0)
                        {
                            // Uses DocQuantity from the document line, not the stock Quantity,
                            // which may have been replaced above.
                            decimal unitPrice = itemMovementOrder.TotalAmount / docQuantity;
                            // MarginPCM is based on the average cost price and MarginPCU on the
                            // last cost price. Both may be the prices inherited by a transfer row.
                            itemMovementOrder.MarginPCM = Calculate.CalculateMargin(unitPrice, itemMovementOrder.AverageCostPrice, false);
                            itemMovementOrder.MarginPCU = Calculate.CalculateMargin(unitPrice, itemMovementOrder.LastCostPrice, false);
                        }
                    }
                    // + QT_IN
                    else
                    {
                        // Every StockFlow value other than QT_OUT is added as incoming, including
                        // the default left when the column was null.
                        if (itemMovementOrder.StockBehaviour == StockBehaviour.None)
                        {
                            itemMovementOrder.BalanceQuantity = balance + itemMovementOrder.Quantity;
                        }
                        else
                        {
                            itemMovementOrder.BalanceQuantity = balance;
                        }
                        itemMovementOrder.CustomerOrderBalance = customerOrderBalance + itemMovementOrder.CustomerOrderQuantity;
                        itemMovementOrder.CustomerConsignmentBalance = customerConsignmentBalance + itemMovementOrder.CustomerConsignmentQuantity;
                        itemMovementOrder.SupplierOrderBalance = supplierOrderBalance + itemMovementOrder.SupplierOrderQuantity;
                        itemMovementOrder.SupplierConsignmentBalance = supplierConsignmentBalance + itemMovementOrder.SupplierConsignmentQuantity;
                    }

                    // Each row's balances become the starting point for the next row, so this
                    // method needs rows in the query's ORDER BY order.
                    balance = itemMovementOrder.BalanceQuantity;
                    // The other four balances are carried forward the same way.
                    customerOrderBalance = itemMovementOrder.CustomerOrderBalance;
                    customerConsignmentBalance = itemMovementOrder.CustomerConsignmentBalance;
                    supplierOrderBalance = itemMovementOrder.SupplierOrderBalance;
                    supplierConsignmentBalance = itemMovementOrder.SupplierConsignmentBalance;

                    // Rows are added in processing order, so the list keeps the SQL order.
                    itemMovementOrderList.Add(itemMovementOrder);
                }

                _dates.ItemKeyId = _item.ToString();
                // The header dates reflect the parameter values at conversion time, not when the
                // query was built.
                _dates.InitialDate = _initialDate.Value;
                _dates.FinalDate = _finalDate.Value;


                // The header totals are the closing balances of the last row. With no rows they
                // keep their earlier values.
                if (itemMovementOrderList.Count > 0)
                {
                    // The last row holds the final running balances, that is, the closing position
                    // for the period.
                    ItemMovementData lastValue = itemMovementOrderList.Last();

                    _dates.TotalBalanceQuantity = lastValue.BalanceQuantity;
                    _dates.TotalCustomerConsignmentBalance = lastValue.CustomerConsignmentBalance;
                    _dates.TotalCustomerOrderBalance = lastValue.CustomerOrderBalance;
                    _dates.TotalSupplierConsignmentBalance = lastValue.SupplierConsignmentBalance;
                    _dates.TotalSupplierOrderBalance = lastValue.SupplierOrderBalance;
                }
            }
            catch (Exception e)
            {
                // Errors are written to the console and passed on, so no partial list is
                // returned.
                Console.WriteLine(e);
                // The rethrow reaches the catch in Refresh, which logs it and leaves _values
                // unchanged.
                throw;
            }

            // May be empty when the main query returned no rows. The opening balances are then not
            // shown anywhere, because no row carries them.
            return itemMovementOrderList;
        }

        /// <summary>
        /// The cast throws InvalidCastException for any IList that is not a List of
        /// ItemMovementData.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ItemMovementData>)values;
        }



        /// <summary>
        /// A fixed identifier that does not change with the language, unlike Name.
        /// </summary>
        public override string ReportGuid
        {
            get
            {
                return "0CA4E4CE-5486-4A50-B9DA-3FF74452F182";
            }
        }




        /// <summary>
        /// Uses whatever _values and _dates the last Refresh or SetValues left behind. Nothing is
        /// queried here.
        /// </summary>
        public override RalnoRa.Utils.Printing.GenericReport GetGenericReport()
        {
            return new RalnoRa.Utils.Printing.GenericReport<HeaderParameters, ItemMovementData>()
            {
                Details = _values,
                Header = _dates
            };
        }

        /// <summary>
        /// A fixed generator name. It does not depend on the parameters or on the loaded data.
        /// </summary>
        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }
    }
}
