/*
 * Builds a report of item issue stock movements within a date range, optionally narrowed by
 * warehouse, stock behaviour, item, issue id and entity. The constructor creates the parameters
 * and places them in three parameter groups. GetQuery turns their current values into a SQL
 * filter. Refresh runs that query through ReportDataProvider, converts the returned rows with
 * GetValuesFromDataTable into _values and raises ReportRefreshed. The same conversion also fills
 * the _dates header, so the header that GetGenericReport hands out reflects the parameters as they
 * were at the last successful conversion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;
using Date = RalnoRa.Framework.Date;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(46621), ParameterEntityType(typeof(ItemBE)), ReportDataType(typeof(ItemIssueTraceabilityData))]
    public class ItemIssueTraceabilityReport : ReportBase
    {
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Header for the generic report, filled with the item and date range only at the end of
        /// GetValuesFromDataTable; until then its fields keep their defaults.
        /// </summary>
        private HeaderParameters _dates = new HeaderParameters();
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<string> _warehouse;
        private ReportParameterList<int> _behaviour;
        private ReportParameterLookup<string, ItemBE> _item;
        private ReportParameterLookup<string, Entity> _entity;
        private ReportParameterLookup<string, ItemIssue> _itemIssue;
        /// <summary>
        /// Starts empty so Values and GetGenericReport have a list before the first Refresh; later
        /// it is replaced as a whole rather than appended to.
        /// </summary>
        private List<ItemIssueTraceabilityData> _values = new List<ItemIssueTraceabilityData>();

        public ItemIssueTraceabilityReport()
        {
            _columns = typeof(ItemIssueTraceabilityData).GetColumns();

            // Defaults to one month before today, so an unchanged report covers the last month up
            // to the final date below.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@p_initialDate",
                Value = Date.Today.AddMonths(-1),
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@p_finalDate",
                Value = Date.Today,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialDate,
                    _finalDate
                }
            });

            // The empty default means no item filter, because GetQuery adds the item condition
            // only for a non-empty value.
            _item = new ReportParameterLookup<string, ItemBE>
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false
            };

            _itemIssue = new ReportParameterLookup<string, ItemIssue>
            {
                Name = "ItemIssue",
                Caption = Language.Translate(46606) + ":",
                Value = "",
                ParamHolder = "@p_itemIssue",
                Dynamic = false,
                ShowDescription = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090))
            {
                Parameters = new List<ReportParameter>(2) { _item, _itemIssue }
            });

            var warehouseValues = GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();

            // The "All" key goes first in the list and matches the default Value; GetQuery
            // compares against this exact literal to decide whether to filter by warehouse.
            warehouseValues.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33072)));

            _warehouse = new ReportParameterList<string>
            {
                Name = "Warehouse",
                Caption = Language.Translate(33084),
                ValueList = warehouseValues,
                ParamHolder = "@p_warehouse",
                Value = "All",
                Dynamic = false
            };

            // Any change to the warehouse parameter re-queries the data at once; none of the other
            // parameters subscribe like this.
            _warehouse.PropertyChanged += (a, c) => Refresh();

            // -1 is the "all behaviours" choice; GetQuery skips the StockBehavior condition only
            // for this value.
            _behaviour = new ReportParameterList<int>
            {
                Name = "StockBehaviour",
                Caption = Language.Translate(38093),
                ParamHolder = "@p_behavour",
                Value = -1,
                Dynamic = false
            };

            // This -1 entry must stay in the list so the default Value has a matching choice.
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(33072)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>((int)StockBehaviour.Neutral, Language.Translate(31988)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>((int)StockBehaviour.Increment, Language.Translate(31989)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>((int)StockBehaviour.Decrement, Language.Translate(31990)));

            _entity = new ReportParameterLookup<string, Entity>
            {
                Name = "Entity",
                Caption = Language.Translate(33025),
                Value = "",
                ParamHolder = "@p_entity",
                ShowOnWidget = true
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33085))
            {
                Parameters = new List<ReportParameter>(3) { _warehouse, _behaviour, _entity }
            });
        }

        public override string Name => Language.Translate(46621);

        public override Type ValuesType => typeof(ItemIssueTraceabilityData);

        public override string ReportGuid => "87CF28BD-F8EE-4176-9351-148DBD686C32";

        public override bool HasGenericReport => true;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        public override IList Values => _values;

        public override ObservableCollection<Column> Columns => _columns;

        public override void Refresh()
        {
            DataTable dt;

            if (HasParameters())
                dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            else
                dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());

            // A null table leaves the previous _values in place, but the event below still fires.
            if (dt != null)
                _values = (List<ItemIssueTraceabilityData>)GetValuesFromDataTable(dt);

            ReportRefreshed?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Builds the SQL from the current parameter values. Stock orders are the driving table.
        /// The LEFT JOIN to DocumentsBodys can give null document columns, which is why the
        /// conversion checks each field for null. The INNER JOIN drops orders whose issue row is
        /// missing. DATE() on both sides ignores the time of day, and both ends of the range are
        /// inclusive.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            ReportQuery query;

            var newQuery = new ReportQuery
            {
                Sql = @"SELECT 
    db.DocumentGuid AS DocumentGuid,
    db.DocumentTypeId AS DocumentTypeId,
    db.SerieId AS SerieId,
    db.Number AS Number,
    ii.ItemKeyId AS ItemKeyId,
    ii.IssueId AS IssueId,
    ii.RetailPrice AS RetailPrice,
    iiso.TaxPointDate AS TaxPointDate,
    iiso.StockFlow AS StockFlow,
    iiso.Quantity AS Quantity,
    iiso.CustomerConsignmentQuantity AS CustomerConsignmentQuantity,
    iiso.SupplierConsignmentQuantity AS SupplierConsignmentQuantity,
    db.StockBehavior AS StockBehavior,
    iiso.WarehouseId AS WarehouseId,
    db.EntityKeyId AS EntityKeyId,
    db.Terminal AS Terminal
FROM
    ItemIssueStockOrders AS iiso
        LEFT JOIN
    DocumentsBodys AS db ON iiso.DocumentGuid = db.DocumentGuid AND iiso.DetailGuid = db.Guid
        INNER JOIN
    ItemIssue AS ii ON iiso.ItemIssueGuid = ii.Guid
    "
                            + ReportQuery.WHERE_CLAUSE
                            + @" 
ORDER BY iiso.TaxPointDate, iiso.StockFlow;",

                WhereClause = " WHERE (DATE(" + _initialDate.ParamHolder + ") <= DATE (iiso.TaxPointDate) AND " +
                              " DATE(" + _finalDate.ParamHolder + ") >= DATE (iiso.TaxPointDate)) AND " +
                              (_warehouse.Value != "All" ? "iiso.WarehouseId = " + _warehouse.ParamHolder + " " : " 1 = 1"),
                DataTableName = "ItemIssueTraceabilityReport"
            };
            // Every later condition starts with " AND". This is valid because the base clause
            // always ends with an expression: the warehouse test or " 1 = 1" when "All" is chosen.
            // For example, an item plus behaviour 2 gives "... 1 = 1 AND ii.ItemKeyId = @p_item
            // AND db.StockBehavior = @p_behavour".
            query = newQuery;

            // Each condition refers to the parameter holder, not the value itself, and is added
            // only when the filter is set.
            if (!string.IsNullOrEmpty(_item.Value))
                query.WhereClause += " AND ii.ItemKeyId = " + _item.ParamHolder;

            // A comparison on db columns is never true when the LEFT JOIN found no document body.
            // Filtering by behaviour or entity therefore also drops orders without a document.
            if (_behaviour.Value != -1)
                query.WhereClause += " AND db.StockBehavior = " + _behaviour.ParamHolder;

            if (!string.IsNullOrEmpty(_itemIssue.Value))
                query.WhereClause += " AND ii.IssueId = " + _itemIssue.ParamHolder;

            if (!string.IsNullOrEmpty(_entity.Value))
                query.WhereClause += " AND db.EntityKeyId = " + _entity.ParamHolder;

            return query;
        }

        public override GenericReport GetGenericReport()
        {
            return new GenericReport<HeaderParameters, ItemIssueTraceabilityData>
            {
                Details = _values,
                Header = _dates
            };
        }

        /// <summary>
        /// The argument must be a List&lt;ItemIssueTraceabilityData&gt;; any other non-null list
        /// makes the cast throw.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ItemIssueTraceabilityData>)values;
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var list = new List<ItemIssueTraceabilityData>();

            try
            {
                // Each row becomes one data object. Only non-null columns are copied, so missing
                // values keep the property defaults.
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow data = dataTable.Rows[i];
                    var itemIssue = new ItemIssueTraceabilityData();

                    // The guid arrives as a string and is parsed; text that is not a valid GUID
                    // throws and reaches the catch below.
                    if (!data.IsNull("DocumentGuid"))
                        itemIssue.DocumentGuid = new System.Guid(data.Field<string>("DocumentGuid"));

                    if (!data.IsNull("DocumentTypeId"))
                        itemIssue.DocumentTypeId = data.Field<int>("DocumentTypeId");

                    if (!data.IsNull("SerieId"))
                        itemIssue.SerieId = data.Field<int>("SerieId");

                    if (!data.IsNull("Number"))
                        itemIssue.Number = data.Field<int>("Number");

                    if (!data.IsNull("ItemKeyId"))
                        itemIssue.ItemKeyId = data.Field<string>("ItemKeyId");

                    if (!data.IsNull("IssueId"))
                        itemIssue.IssueId = data.Field<string>("IssueId");

                    // Unlike the other columns, this one may be absent from the table and is then
                    // skipped rather than failing.
                    if (!data.IsNullOrNotExists("RetailPrice"))
                        itemIssue.RetailPrice = data.Field<decimal>("RetailPrice");

                    // The tax point date is stored as the row's stock date.
                    if (!data.IsNull("TaxPointDate"))
                        itemIssue.StockDate = data.Field<System.DateTime>("TaxPointDate");

                    if (!data.IsNull("StockFlow"))
                        itemIssue.StockFlow = data.Field<StockFlow>("StockFlow");

                    // The order quantity is stored as the available quantity.
                    if (!data.IsNull("Quantity"))
                        itemIssue.AvailableQuantity = data.Field<decimal>("Quantity");

                    if (!data.IsNull("CustomerConsignmentQuantity"))
                        itemIssue.CustomerConsignmentQuantity = data.Field<decimal>("CustomerConsignmentQuantity");

                    if (!data.IsNull("SupplierConsignmentQuantity"))
                        itemIssue.SupplierConsignmentQuantity = data.Field<decimal>("SupplierConsignmentQuantity");

                    // The stored integer is cast to StockBehaviour, matching the values offered by
                    // the behaviour parameter.
                    if (!data.IsNull("StockBehavior"))
                        itemIssue.StockBehaviour = (StockBehaviour)data.Field<int>("StockBehavior");

                    if (!data.IsNull("WarehouseId"))
                    {
                        itemIssue.WarehouseId = data.Field<int>("WarehouseId");
                        // The description is resolved from the in-memory warehouse list; an id not
                        // found there leaves the description unset.
                        var warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == itemIssue.WarehouseId);
                        if (warehouse != null)
                            itemIssue.WarehouseDescription = warehouse.Description;
                    }

                    if (!data.IsNull("EntityKeyId"))
                    {
                        itemIssue.EntityKeyId = data.Field<string>("EntityKeyId");
                        // Entities found in the global dictionary are cast to Account to get a
                        // name. An entry of another type would make the cast throw, while a
                        // missing key just leaves EntityName unset.
                        if (GlobalVars.GlobalDictionaryEntities.TryGetValue(itemIssue.EntityKeyId, out Entity item))
                            itemIssue.EntityName = ((Account)item).Name;
                    }

                    if (!data.IsNull("Terminal"))
                        itemIssue.Terminal = data.Field<int>("Terminal");

                    list.Add(itemIssue);
                }

                // The header is updated only after every row converted without error. It stores
                // the item parameter's string form rather than its Value.
                _dates.ItemKeyId = _item.ToString();
                _dates.InitialDate = _initialDate.Value;
                _dates.FinalDate = _finalDate.Value;
            }
            catch (System.Exception x)
            {

                // The error is written to the console and then rethrown with its original stack
                // trace. No list is returned, and the header keeps its earlier values.
                System.Console.WriteLine(x);
                throw;
            }

            return list;
        }
    }
}
