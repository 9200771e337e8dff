/*
 * Produces a stock map with one row per batch per warehouse, built from batch stock movements
 * within a date range. The constructor builds the parameter groups, and leaving the item lookup
 * reloads the batch choices for that item. Refresh runs the SQL from GetQuery, whose filters and
 * HAVING depend on the current parameter values. GetValuesFromDataTable then turns the rows into
 * ItemBatchStockData through FillListItemBatch and GetBatch, and records the item and dates in the
 * header. GetGenericReport pairs that header with the rows, so it reflects the last refresh.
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
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports.Reports
{
    [ReportDataType(typeof(ItemBatchStockData))]
    [ClassTranslation(40875)]
    [ParameterEntityType(typeof(ItemBE))]
    public class BatchStockMapReport : ReportBase
    {
        private ObservableCollection<Column> _columns;

        /// <summary>
        /// Header for the generic report. It is only filled when GetValuesFromDataTable gets a
        /// non-null table, so before that it holds default values.
        /// </summary>
        private HeaderParameters _dates = new HeaderParameters();

        /// <summary>
        /// Starts empty so Values and GetGenericReport have a list before the first refresh.
        /// </summary>
        private List<ItemBatchStockData> _values = new List<ItemBatchStockData>();

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<bool> _excludeZero;
        private ReportParameterList<int> _warehouse;
        private ReportParameterList<int> _batchTypes;
        private ReportParameter<bool> _includeExtraFields;
        private ReportParameterLookup<string, ItemBE> _item;
        private ReportParameterLookup<string, ItemBatch> _itemBatch;

        /// <summary>
        /// Used only to load the batches of the chosen item into the batch lookup.
        /// </summary>
        ItemBatchProvider _batchProvider = new ItemBatchProvider(false);

        public BatchStockMapReport()
        {
            _columns = Extensions.GetColumns(typeof(ItemBatchStockData));
            // Adds the custom field columns of ItemBatch after the data columns. Their values are
            // filled only when IncludeExtraFields is on.
            Extensions.AppendExtendableObjectColumns(typeof(ItemBatch), _columns);

            // Hidden and starting at Date.MinValue, so unless it is set elsewhere the date filter
            // in GetQuery only limits movements by the end date.
            _initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@p_initialDate",
                Value = Date.MinValue,
                Dynamic = false,
                IsVisible = false
            };

            _finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(40608),
                Caption = Language.Translate(40607),
                ParamHolder = "@p_finalDate",
                Value = Date.Today,
                Dynamic = false
            };

            // Has no name or placeholder, so it never reaches the SQL as a value. GetQuery reads
            // it directly to choose the HAVING clause.
            _excludeZero = new ReportParameter<bool>
            {
                Caption = Language.Translate(40606),
                Value = false,
                CaptionWidth = 220
            };

            var listDateGroup = new List<ReportParameter>() { _initialDate, _finalDate, _excludeZero};

            _includeExtraFields = new ReportParameter<bool>()
            {
                Name = "IncludeExtraFields",
                Caption = Language.Translate(39133),
                Value = false
            };
            // The extra-fields switch is offered only when extra tables exist for ItemBatch.
            // Otherwise it stays false and FillListItemBatch skips loading custom values.
            if (GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(ItemBatch).Name))
            {
                listDateGroup.Add(_includeExtraFields);
            }
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = listDateGroup });

            _item = new ReportParameterLookup<string, ItemBE>()
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false
            };

            // Leaving the item field reloads the batch choices for that item in
            // item_LostFocusCommand.
            _item.LostFocusCommand += item_LostFocusCommand;

            _itemBatch = new ReportParameterLookup<string, ItemBatch>()
            {
                Name = "ItemBatch",
                Caption = Language.Translate(39615),
                Value = "",
                ParamHolder = "@p_itemBatch",
                Dynamic = false,
                ShowDescription = false
            };

            _batchTypes = new ReportParameterList<int>()
            {
                Name = "BatchTypes",
                Description = "",
                Caption = Language.Translate(39519),
                ParamHolder = "@p_batchType",
                Value = -1,
                Dynamic = false,
                ValueWidth = 120,
                ViewType = ReportParameter.ParameterViewType.ComboBox
            };


            // The -1 entry with empty text stands for no batch type filter. GetQuery adds the
            // filter only for values above 0.
            _batchTypes.ValueList.Add(new KeyValuePair<int, string>(-1, ""));
            foreach (var type in GlobalVars.GlobalBatchTypes.Values)
            {
                _batchTypes.ValueList.Add(new KeyValuePair<int, string>(type.Id, type.Description));
            }

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090)) { Parameters = new List<ReportParameter>() { _item, _batchTypes, _itemBatch } });

            // Warehouse choices come from the cached warehouse list, with id 0 inserted first as
            // the default. GetQuery skips the warehouse filter when 0 is chosen.
            var list = GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList();

            list.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33072)));

            _warehouse = new ReportParameterList<int>()
            {
                Name = "Warehouse",
                Caption = Language.Translate(33084),
                ValueList = list,
                ParamHolder = "@p_warehouse",
                Value = 0,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33085)) { Parameters = new List<ReportParameter>() { _warehouse } });


        }

        private void item_LostFocusCommand(object sender, EventArgs e)
        {
            // Batches are fetched only for a non-empty item key present in the item cache. Any
            // other value clears the batch list, so batches of a previous item are not offered.
            if (!string.IsNullOrEmpty(_item.Value) && GlobalVars.GlobalDictionaryItems.ContainsKey(_item.Value))
            {
                _itemBatch.ValueList = _batchProvider.GetAll(_item.Value);
            }
            else
            {
                _itemBatch.ValueList = null;
            }


            
        }

        public override string Name => Language.Translate(40875);

        public override IList Values => _values;

        public override Type ValuesType => typeof(ItemBatchStockData);

        public override ObservableCollection<Column> Columns => _columns;

        public override string ReportGuid => "BBCE57DF-14BA-4055-B434-53DB6ECE61D1";

        public override bool HasGenericReport => true;

        /// <summary>
        /// Details refers to the list held in _values at call time and Header to the shared _dates
        /// object, so both show the state after the latest refresh.
        /// </summary>
        public override GenericReport GetGenericReport()
        {
            
            return new GenericReport<HeaderParameters, ItemBatchStockData>
            {
                Details = _values,
                Header = _dates
            };
        }

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        public override void Refresh()
        {
            DataTable data;
            // When parameters exist, the parameter groups go along with the query so the provider
            // can supply the @p_ placeholder values.
            if (HasParameters())
            {
                data = Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else
            {
                data = Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }
            // A null table keeps the previous rows, but ReportRefreshed is still raised.
            if (data != null)
            {
                // The cast holds because GetValuesFromDataTable always builds a
                // List<ItemBatchStockData>.
                _values = (List<ItemBatchStockData>) GetValuesFromDataTable(data);
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }        

        public override ReportQuery GetQuery()
        {
            // Groups movements by batch and warehouse, so each result row is one batch in one
            // warehouse. Quantity is a signed sum: StockFlow 1 adds the quantity plus both
            // consignment quantities, StockFlow 2 subtracts them, and other flows add 0. For
            // example, an entry of 10 with 2 on customer consignment and an exit of 5 give 12 - 5
            // = 7. The consignment columns are summed without sign. The entry dates are the
            // earliest and latest TaxPointDate of flow 1, and the exit date is the latest of flow
            // 2.
            ReportQuery query = new ReportQuery()
            {
                Sql = @"SELECT 
                            ibso.BatchGuid AS BatchGuid,
                            ib.ItemKeyId AS ItemKeyId,
                            ib.KeyId AS ItemBatchKeyId,
                            ib.AttributeCode AS AttributeCode,
                            ib.BatchTypeId AS BatchTypeId,
                            ibso.WarehouseId AS WarehouseId,
                            SUM(CASE
                                WHEN ibso.StockFlow = 1 THEN ibso.Quantity + ibso.CustomerConsignmentQuantity + ibso.SupplierConsignmentQuantity
                                WHEN ibso.stockFlow = 2 THEN -(ibso.Quantity + ibso.CustomerConsignmentQuantity + ibso.SupplierConsignmentQuantity)
                                ELSE 0.00
                            END) AS Quantity,
                            SUM(ibso.CustomerConsignmentQuantity) AS CustomerConsignmentQuantity,
                            SUM(ibso.SupplierConsignmentQuantity) AS SupplierConsignmentQuantity,
                            ib.ExpirationDate AS ExpirationDate,
                            ib.ProductionDate AS ProductionDate,
                            MIN(CASE
                                WHEN StockFlow = 1 THEN ibso.TaxPointDate
                            END) AS FirstEntryDate,
                            MAX(CASE
                                WHEN StockFlow = 1 THEN ibso.TaxPointDate
                            END) AS LastEntryDate,
                            MAX(CASE
                                WHEN StockFlow = 2 THEN ibso.TaxPointDate
                            END) AS LastExitDate
                        FROM
                            itembatchstockorders AS ibso
                                INNER JOIN
                            ItemBatch AS ib ON ibso.BatchGuid = ib.Guid " + ReportQuery.WHERE_CLAUSE + @" 
                        GROUP BY ib.Guid , ibso.WarehouseId
                        <<HAVING>>
                        ORDER BY ibso.TaxPointDate;",
                DataTableName = "BatchStockMapReport"
            };

            // Both ends are compared with DATE(), so time of day is ignored and movements on the
            // initial and final day are included. Only this first filter starts with WHERE, and
            // every later one is joined with AND.
            query.WhereClause += "WHERE (DATE(" + _initialDate.ParamHolder + ") <= DATE(ibso.TaxPointDate) AND DATE(" + _finalDate.ParamHolder + ") >= DATE (ibso.TaxPointDate)) ";

            // Each further filter is added only when its parameter is set: a non-empty item or
            // batch key, a batch type above 0, or a warehouse other than 0.
            if (!string.IsNullOrEmpty(_item.Value))
            {
                query.WhereClause += " AND ib.ItemKeyId = " + _item.ParamHolder;
            }
            if (_batchTypes.Value > 0)
            {
                query.WhereClause += " AND ib.BatchTypeId = " + _batchTypes.ParamHolder;
            }
            
            if (!string.IsNullOrEmpty(_itemBatch.Value))
            {
                query.WhereClause += " AND ib.KeyId = " + _itemBatch.ParamHolder;
            }
            if (_warehouse.Value != 0)
            {
                query.WhereClause += " AND ibso.WarehouseId = " + _warehouse.ParamHolder;
            }

            // With the exclude-zero option on, a batch-warehouse row is kept if the net quantity
            // or either consignment sum is non-zero. Otherwise the <<HAVING>> marker is simply
            // removed.
            if (_excludeZero.Value)
            {
                query.Sql = query.Sql.Replace("<<HAVING>>", "HAVING Quantity <> 0 OR CustomerConsignmentQuantity <> 0 OR SupplierConsignmentQuantity <> 0");
            }
            else
            {
                query.Sql = query.Sql.Replace("<<HAVING>>", "");
            }
            
            return query;
        }
        
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // If any row fails to convert, the exception is written to the console and passed on
            // to the caller.
            List<ItemBatchStockData> envolvedItemBatches = new List<ItemBatchStockData>();

            try
            {

                // A null table returns an empty list and leaves the header as it was.
                if (dataTable != null)
                {
                    envolvedItemBatches = FillListItemBatch(dataTable);

                    // The header records the item parameter's string form and the current start
                    // and end dates for the generic report.
                    _dates.ItemKeyId = ((object)_item).ToString();
                    _dates.InitialDate = _initialDate.Value;
                    _dates.FinalDate = _finalDate.Value;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

            return envolvedItemBatches;
        }

        public override void SetValues(IList values)
        {
            _values = (List<ItemBatchStockData>)values;
        }

        /// <summary>
        /// Maps each row to one ItemBatchStockData in table order. It also collects one ItemBatch
        /// per distinct batch GUID, keyed by its string form, because the same batch can appear
        /// once per warehouse. With IncludeExtraFields on, those batches get their custom values in
        /// one FillAll call and each row copies the CustomValues of its batch; otherwise
        /// CustomValues is left untouched.
        /// </summary>
        private List<ItemBatchStockData> FillListItemBatch(DataTable dt)
        {
            ItemBatchStockData itemBatchStock;
            List<ItemBatchStockData> lstItemBatchStock = new List<ItemBatchStockData>();
            Dictionary<string, ItemBatch> extendedBatches = new Dictionary<string, ItemBatch>();

            WarehouseBE warehouse = null;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var row = dt.Rows[i];
                itemBatchStock = GetBatch(row);

                // Each column is read only when not NULL, so a NULL leaves the property as
                // GetBatch or the type's default set it. BatchGuid is parsed from its text form.
                if (!row.IsNull("BatchGuid"))
                    itemBatchStock.BatchGuid = Guid.Parse(row["BatchGuid"].ToString());

                if (!row.IsNull("WarehouseId"))
                {
                    itemBatchStock.WarehouseId = row.Field<int>("WarehouseId");

                    // The warehouse description comes from the cached list, and an unknown id
                    // leaves it unset.
                    warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == itemBatchStock.WarehouseId);
                    if (warehouse != null)
                    {
                        itemBatchStock.WarehouseDescription = warehouse.Description;
                    }
                }
                if (!row.IsNull("Quantity"))
                {
                    // Quantity holds the signed net sum from the query and is stored as
                    // AvailableQuantity.
                    itemBatchStock.AvailableQuantity = row.Field<decimal>("Quantity");
                }
                if (!row.IsNull("CustomerConsignmentQuantity"))
                {
                    itemBatchStock.CustomerConsignmentQuantity = row.Field<decimal>("CustomerConsignmentQuantity");
                }
                if (!row.IsNull("SupplierConsignmentQuantity"))
                {
                    itemBatchStock.SupplierConsignmentQuantity = row.Field<decimal>("SupplierConsignmentQuantity");
                }
                if (!row.IsNull("FirstEntryDate"))
                {
                    itemBatchStock.FirstEntryDate = row.Field<DateTime>("FirstEntryDate");
                }
                if (!row.IsNull("LastEntryDate"))
                {
                    itemBatchStock.LastEntryDate = row.Field<DateTime>("LastEntryDate");
                }
                if (!row.IsNull("LastExitDate"))
                {
                    itemBatchStock.LastExitDate = row.Field<DateTime>("LastExitDate");
                }

                // Only the first row of a batch creates its ItemBatch, so later warehouse rows of
                // the same batch reuse it.
                if (!extendedBatches.ContainsKey(itemBatchStock.BatchGuid.ToString()))
                {
                    extendedBatches.Add(itemBatchStock.BatchGuid.ToString(), new ItemBatch()
                    {
                        Guid = itemBatchStock.BatchGuid,
                        ItemKeyId = itemBatchStock.ItemKeyId,
                        KeyId = itemBatchStock.BatchKeyId
                    });
                }

                lstItemBatchStock.Add(itemBatchStock);
            }

            if (_includeExtraFields.Value)
            {

                new ExtendableObjectDataProvider<ItemBatch>().FillAll(extendedBatches);

                foreach (var i in lstItemBatchStock)
                {
                    var key = i.BatchGuid.ToString();
                    if (extendedBatches.ContainsKey(key))
                    {
                        i.CustomValues = extendedBatches[key].CustomValues;
                    }
                }
            }

            return lstItemBatchStock;
        }

        /// <summary>
        /// Builds the base row from the item and batch identity columns and the batch dates. The
        /// dates pass through their string form and Convert.ToDateTime.
        /// </summary>
        private ItemBatchStockData GetBatch(DataRow dr)
        {
            ItemBatchStockData itemBatchStock = new ItemBatchStockData();

            if (!dr.IsNull("ItemKeyId"))
                itemBatchStock.ItemKeyId = dr["ItemKeyId"].ToString();

            if (!dr.IsNull("ItemBatchKeyId"))
                itemBatchStock.BatchKeyId = dr["ItemBatchKeyId"].ToString();

            if (!dr.IsNull("AttributeCode"))
                itemBatchStock.AttributeCode = dr["AttributeCode"].ToString();

            if (!dr.IsNull("ExpirationDate"))
                itemBatchStock.ExpirationDate = Convert.ToDateTime(dr["ExpirationDate"].ToString());

            if (!dr.IsNull("ProductionDate"))
                itemBatchStock.ProductionDate = Convert.ToDateTime(dr["ProductionDate"].ToString());
            
            // When the item key is in the item cache, the row gets the cached item, its GroupId
            // and its group description, which is null when the item has no group object.
            // Otherwise these stay unset.
            if (GlobalVars.GlobalDictionaryItems.ContainsKey(itemBatchStock.ItemKeyId))
            {
                itemBatchStock.Item = GlobalVars.GlobalDictionaryItems[itemBatchStock.ItemKeyId];
                itemBatchStock.GroupId = itemBatchStock.Item.GroupId;
                itemBatchStock.GroupDescription = itemBatchStock.Item.ItemGroup?.Description;
            }

            return itemBatchStock;
        }
    }

    /// <summary>
    /// Adds the item's group and the item itself to the batch stock row so they appear as report
    /// columns in the grid and TS views. Item can only be set within this assembly, as GetBatch
    /// does.
    /// </summary>
    public class ItemBatchStockData : ItemBatchStock
    {
        [DisplayNameLocalized(35199)]
        [EntityType(typeof(ItemGroupBE), "GroupId", true)]
        [BrowsableFlags(BrowsableFlagTypes.GridView | BrowsableFlagTypes.TS)]
        public int GroupId { get; set; }

        [DisplayNameLocalized(35200)]
        [ColumnWidth(200)]
        [BrowsableFlags(BrowsableFlagTypes.GridView | BrowsableFlagTypes.TS)]
        public string GroupDescription { get; set; }
        
        [DisplayNameLocalized(30129)]
        [BrowsableFlags(BrowsableFlagTypes.GridView | BrowsableFlagTypes.TS)]
        public ItemBE Item { get; internal set; }
    }
}
