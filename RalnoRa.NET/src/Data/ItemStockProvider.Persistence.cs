/*
 * Maps stock records between the table named by _tableName and ItemStock objects: it deletes,
 * inserts and updates rows, and it runs several stock queries. Every read goes through
 * GetFromDataRow, which copies the non-null columns into a new ItemStock and looks up the
 * warehouse description in GlobalVars.GlobalListWarehouses. The two per-item queries left-join the
 * warehouse table, so warehouses with no stock row still produce an entry, and those entries are
 * marked IsNew. Delete and Save log any exception and return false, and most queries log and
 * return the list built so far. ApplyStockOrders applies grouped stock movements first and then
 * records each ungrouped order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class ItemStockProvider
    {
        /// <summary>
        /// Builds one ItemStock from a row and sets a property only when its column is non-null, so
        /// a null column leaves that property at the ItemStock default. With useId true the
        /// warehouse id is read from the c_Id column, which is what the warehouse-join queries
        /// pass. With false it is read from c_WarehouseId on the stock row itself.
        /// </summary>
        private ItemStock GetFromDataRow(DataRow dr, bool useId)
        {
            ItemStock itemStock = new ItemStock();
            // Rows read from the database count as existing records. GetAllForItem and
            // GetAllForWareHouseAndAttributes switch this back to true for rows that have no stock
            // record.
            itemStock.IsNew = false;

            if (!dr.IsNull(c_ItemKeyId))
            {

                // In a left-join row with no matching stock record this column is null, so
                // ItemKeyId stays unset, and the callers test for exactly that with IsNullOrEmpty.
                itemStock.ItemKeyId = dr[c_ItemKeyId].ToString();
            }

            if (useId)
            {
                if (!dr.IsNull(c_Id))
                {
                    // The value is turned into text and then parsed, so a non-numeric value throws
                    // FormatException, which propagates to the caller's try block, if there is
                    // one.
                    itemStock.WarehouseId = Convert.ToInt32(dr[c_Id].ToString());
                }
            }
            else
            {
                if (!dr.IsNull(c_WarehouseId))
                {
                    itemStock.WarehouseId = Convert.ToInt32(dr[c_WarehouseId].ToString());
                }
            }

            if (!dr.IsNull(c_AvailableQuantity))
            {
                // Every decimal column is converted from its string form through
                // StringUtils.StringToDecimal, so parsing rules for these fields live in that
                // helper.
                itemStock.AvailableQuantity = StringUtils.StringToDecimal(dr[c_AvailableQuantity].ToString());
            }

            if (!dr.IsNull(c_CustomerOrderQuantity))
            {
                itemStock.CustomerOrderQuantity = StringUtils.StringToDecimal(dr[c_CustomerOrderQuantity].ToString());
            }

            if (!dr.IsNull(c_CustomerConsignmentQuantity))
            {
                itemStock.CustomerConsignmentQuantity = StringUtils.StringToDecimal(dr[c_CustomerConsignmentQuantity].ToString());
            }

            if (!dr.IsNull(c_SupplierOrderQuantity))
            {
                itemStock.SupplierOrderQuantity = StringUtils.StringToDecimal(dr[c_SupplierOrderQuantity].ToString());
            }

            if (!dr.IsNull(c_SupplierConsignmentQuantity))
            {
                itemStock.SupplierConsignmentQuantity = StringUtils.StringToDecimal(dr[c_SupplierConsignmentQuantity].ToString());
            }

            if (!dr.IsNull(c_LastEntrance))
            {
                // The date is formatted to text and parsed back with Convert.ToDateTime, which
                // uses the current culture's date format in both directions.
                itemStock.LastEntrance = Convert.ToDateTime(dr[c_LastEntrance].ToString());
            }

            if (!dr.IsNull(c_LastExit))
            {
                itemStock.LastExit = Convert.ToDateTime(dr[c_LastExit].ToString());
            }

            if (!dr.IsNull(c_LastCostPrice))
            {
                itemStock.LastCostPrice = StringUtils.StringToDecimal(dr[c_LastCostPrice].ToString());
            }

            if (!dr.IsNull(c_AverageCostPrice))
            {
                itemStock.AverageCostPrice = StringUtils.StringToDecimal(dr[c_AverageCostPrice].ToString());
            }

            if (!dr.IsNull(c_MinimumQuantity))
            {
                itemStock.MinimumQuantity = StringUtils.StringToDecimal(dr[c_MinimumQuantity].ToString());
            }

            if (!dr.IsNull(c_RestockQuantity))
            {
                itemStock.RestockQuantity = StringUtils.StringToDecimal(dr[c_RestockQuantity].ToString());
            }

            if (!dr.IsNull(c_WarehouseLocation))
            {
                itemStock.WarehouseLocation = dr[c_WarehouseLocation].ToString();
            }

            if (!dr.IsNull(c_AttributeCode))
            {
                itemStock.AttributeCode = dr[c_AttributeCode].ToString();
            }

            // Uses whatever WarehouseId ended up set above, the property default if neither id
            // column was present. When no warehouse matches, WarehouseDescription is left
            // untouched.
            WarehouseBE tWarehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == itemStock.WarehouseId);

            if (tWarehouse != null)
                itemStock.WarehouseDescription = tWarehouse.Description;

            return itemStock;
        }

        /// <summary>
        /// Runs the given SQL text as is, with no parameters, and maps each row with the chosen
        /// useId. Exceptions from the query or from mapping are not caught here.
        /// </summary>
        private List<ItemStock> GetFromDataTable(string sqlCommandText, bool useId)
        {
            List<ItemStock> itemLineEntries = new List<ItemStock>();

            DataTable dt = _currentDb.GetDataTable(sqlCommandText);

            // A null table from GetDataTable is treated like an empty result, so the method
            // returns an empty list.
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ItemStock itemLineEntry = GetFromDataRow(dr, useId);

                    itemLineEntries.Add(itemLineEntry);
                }
            }

            return itemLineEntries;
        }

        /// <summary>
        /// Deletes by ItemKeyId and WarehouseId only. AttributeCode is not in the WHERE clause, so
        /// every attribute variant of the item in that warehouse is removed together. Returns true
        /// once the command runs, even if no row matched.
        /// </summary>
        public bool Delete(ItemStock Entity)
        {
            DbParameter[] p_parms = new DbParameter[2];

            string sqlCommandText = "DELETE FROM " + _tableName +
                                   " WHERE " + c_ItemKeyId + "= @p_itemKeyId" +
                                   " AND " + c_WarehouseId + "= @p_warehouseId;";
            try
            {
                // The values are bound as parameters. Only the table and column names come from
                // the constants and are concatenated into the SQL text.
                p_parms[0] = _currentDb.CreateParameter("@p_itemKeyId", Entity.ItemKeyId);
                p_parms[1] = _currentDb.CreateParameter("@p_warehouseId", Entity.WarehouseId);

                _currentDb.ExecuteCommand(sqlCommandText, p_parms);

                return true;
            }
            catch (Exception ex)
            {
                // The whole exception is logged and turned into a false result instead of being
                // rethrown, so callers learn about a failure only from the return value.
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Picks one of three statements. An INSERT of fourteen columns runs when isNew is true. An
        /// UPDATE of just minimum quantity, restock quantity and warehouse location runs when
        /// updateOnlyItemFormFields is true. Otherwise a full UPDATE runs. The isNew argument, not
        /// Entity.IsNew, chooses the branch. Both updates match on ItemKeyId, WarehouseId and
        /// AttributeCode, so changing any of these on the entity points the update at another row
        /// or at none.
        /// </summary>
        public bool Save(ItemStock Entity, bool isNew, bool updateOnlyItemFormFields = false)
        {
            try
            {
                if (isNew)
                {
                    // The array length must equal the number of placeholders in VALUES. Indexes 0
                    // to 13 are filled below in the same order as the column list.
                    DbParameter[] p_parms = new DbParameter[14];
                    string sqlCommandText = "INSERT INTO " + _tableName +
                                                          "(" + c_ItemKeyId + ", " +
                                                                c_WarehouseId + ", " +
                                                                c_AvailableQuantity + ", " +
                                                                c_CustomerOrderQuantity + ", " +
                                                                c_CustomerConsignmentQuantity + ", " +
                                                                c_SupplierOrderQuantity + ", " +
                                                                c_SupplierConsignmentQuantity + ", " +
                                                                c_LastEntrance + ", " +
                                                                c_LastExit + ", " +
                                                                c_LastCostPrice + ", " +
                                                                c_MinimumQuantity + ", " +
                                                                c_RestockQuantity + ", " +
                                                                c_WarehouseLocation + ", " +
                                                                c_AttributeCode + ") " +
                                                   "VALUES (@p_itemKeyId, @p_warehouseId, @p_availableQuantity, @p_customerOrderQuantity, @p_customerConsignmentQuantity, @p_supplierOrderQuantity, @p_supplierConsigmentQuantity, @p_lastEntrance, @p_lastExit, @p_lastCostPrice, @p_minimumQuantity, @p_restockQuantity, @p_warehouseLocation, @p_attributeCode)";
                    p_parms[0] = _currentDb.CreateParameter("@p_itemKeyId", Entity.ItemKeyId);
                    p_parms[1] = _currentDb.CreateParameter("@p_warehouseId", Entity.WarehouseId);
                    p_parms[2] = _currentDb.CreateParameter("@p_availableQuantity", Entity.AvailableQuantity);
                    p_parms[3] = _currentDb.CreateParameter("@p_customerOrderQuantity", Entity.CustomerOrderQuantity);
                    p_parms[4] = _currentDb.CreateParameter("@p_customerConsignmentQuantity", Entity.CustomerConsignmentQuantity);
                    p_parms[5] = _currentDb.CreateParameter("@p_supplierOrderQuantity", Entity.SupplierOrderQuantity);
                    p_parms[6] = _currentDb.CreateParameter("@p_supplierConsigmentQuantity", Entity.SupplierConsignmentQuantity);
                    p_parms[7] = _currentDb.CreateParameter("@p_lastEntrance", Entity.LastEntrance);
                    p_parms[8] = _currentDb.CreateParameter("@p_lastExit", Entity.LastExit);
                    p_parms[9] = _currentDb.CreateParameter("@p_lastCostPrice", Entity.LastCostPrice);
                    p_parms[10] = _currentDb.CreateParameter("@p_minimumQuantity", Entity.MinimumQuantity);
                    p_parms[11] = _currentDb.CreateParameter("@p_restockQuantity", Entity.RestockQuantity);
                    p_parms[12] = _currentDb.CreateParameter("@p_warehouseLocation", Entity.WarehouseLocation);
                    p_parms[13] = _currentDb.CreateParameter("@p_attributeCode", Entity.AttributeCode);
                    _currentDb.ExecuteCommand(sqlCommandText, p_parms);
                }
                else
                {
                    if (updateOnlyItemFormFields)
                    {
                        // Six parameters: the three values to set plus the three key columns used
                        // in the WHERE clause.
                        DbParameter[] p_parms = new DbParameter[6];
                        string sqlCommandText = "UPDATE " + _tableName +
                                                       " SET " + c_MinimumQuantity + " = @p_minimumQuantity" +
                                                       ", " + c_RestockQuantity + " = @p_restockQuantity" +
                                                       ", " + c_WarehouseLocation + " = @p_warehouseLocation" +
                                                   " WHERE " + c_ItemKeyId + " = @p_itemKeyId" +
                                                   " AND " + c_WarehouseId + " = @p_warehouseId" +
                                                   " AND " + c_AttributeCode + " = @p_attributeCode";
                        p_parms[0] = _currentDb.CreateParameter("@p_itemKeyId", Entity.ItemKeyId);
                        p_parms[1] = _currentDb.CreateParameter("@p_warehouseId", Entity.WarehouseId);
                        p_parms[2] = _currentDb.CreateParameter("@p_minimumQuantity", Entity.MinimumQuantity);
                        p_parms[3] = _currentDb.CreateParameter("@p_restockQuantity", Entity.RestockQuantity);
                        p_parms[4] = _currentDb.CreateParameter("@p_warehouseLocation", Entity.WarehouseLocation);
                        p_parms[5] = _currentDb.CreateParameter("@p_attributeCode", Entity.AttributeCode);

                        _currentDb.ExecuteCommand(sqlCommandText, p_parms);
                    }
                    else
                    {
                        // Fourteen parameters: eleven SET values plus the three WHERE keys. The
                        // key columns themselves are never rewritten by either update.
                        DbParameter[] p_parms = new DbParameter[14];
                        string sqlCommandText = "UPDATE " + _tableName +
                                                       " SET " + c_AvailableQuantity + " = @p_availableQuantity" +
                                                       ", " + c_CustomerOrderQuantity + " = @p_customerOrderQuantity" +
                                                       ", " + c_CustomerConsignmentQuantity + " = @p_customerConsignmentQuantity" +
                                                       ", " + c_SupplierOrderQuantity + " = @p_supplierOrderQuantity" +
                                                       ", " + c_SupplierConsignmentQuantity + " = @p_supplierConsigmentQuantity" +
                                                       ", " + c_LastEntrance + " = @p_lastEntrance" +
                                                       ", " + c_LastExit + " = @p_lastExit" +
                                                       ", " + c_LastCostPrice + " = @p_lastCostPrice" +
                                                       ", " + c_MinimumQuantity + " = @p_minimumQuantity" +
                                                       ", " + c_RestockQuantity + " = @p_restockQuantity" +
                                                       ", " + c_WarehouseLocation + " = @p_warehouseLocation" +
                                                   " WHERE " + c_ItemKeyId + " = @p_itemKeyId" +
                                                   " AND " + c_WarehouseId + " = @p_warehouseId" +
                                                   " AND " + c_AttributeCode + " = @p_attributeCode";

                        p_parms[0] = _currentDb.CreateParameter("@p_itemKeyId", Entity.ItemKeyId);
                        p_parms[1] = _currentDb.CreateParameter("@p_warehouseId", Entity.WarehouseId);
                        p_parms[2] = _currentDb.CreateParameter("@p_availableQuantity", Entity.AvailableQuantity);
                        p_parms[3] = _currentDb.CreateParameter("@p_customerOrderQuantity", Entity.CustomerOrderQuantity);
                        p_parms[4] = _currentDb.CreateParameter("@p_customerConsignmentQuantity", Entity.CustomerConsignmentQuantity);
                        p_parms[5] = _currentDb.CreateParameter("@p_supplierOrderQuantity", Entity.SupplierOrderQuantity);
                        p_parms[6] = _currentDb.CreateParameter("@p_supplierConsigmentQuantity", Entity.SupplierConsignmentQuantity);
                        p_parms[7] = _currentDb.CreateParameter("@p_lastEntrance", Entity.LastEntrance);
                        p_parms[8] = _currentDb.CreateParameter("@p_lastExit", Entity.LastExit);
                        p_parms[9] = _currentDb.CreateParameter("@p_lastCostPrice", Entity.LastCostPrice);
                        p_parms[10] = _currentDb.CreateParameter("@p_minimumQuantity", Entity.MinimumQuantity);
                        p_parms[11] = _currentDb.CreateParameter("@p_restockQuantity", Entity.RestockQuantity);
                        p_parms[12] = _currentDb.CreateParameter("@p_warehouseLocation", Entity.WarehouseLocation);
                        p_parms[13] = _currentDb.CreateParameter("@p_attributeCode", Entity.AttributeCode);

                        _currentDb.ExecuteCommand(sqlCommandText, p_parms);
                    }
                }


                // Reached in all three branches once ExecuteCommand returns without throwing,
                // whether or not any row was affected.
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns one entry per warehouse row in the join. Filtering by item inside the subquery,
        /// instead of in an outer WHERE, keeps warehouses that have no stock row for the item, and
        /// their stock columns come back null. For example, three warehouses with stock only in
        /// warehouse 2 give three entries, two of them IsNew with default quantities. A warehouse
        /// holding several attribute codes for the item appears once per code.
        /// </summary>
        public List<ItemStock> GetAllForItem(string itemKeyId)
        {
            List<ItemStock> stocks = new List<ItemStock>();

            try
            {
                string sqlCommandText = @"SELECT 
                                    xconfigwarehouses.Id, T1.*
                               FROM 
                                    xconfigwarehouses
                               LEFT JOIN 
                                    (SELECT 
                                        ItemStock.* 
                                     FROM 
                                        ItemStock 
                                    WHERE ItemStock.ItemKeyId = @p_itemKeyId) AS T1
                                 ON T1.WarehouseId = xconfigwarehouses.Id;";


                DbParameter[] parms = new DbParameter[1];
                parms[0] = _currentDb.CreateParameter("@p_itemKeyId", itemKeyId);

                DataTable dt = _currentDb.GetDataTable(sqlCommandText, parms);

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // useId is true because the warehouse table's Id is filled on every row,
                        // while T1.WarehouseId is null on rows with no stock record.
                        ItemStock itemStock = GetFromDataRow(dr, true);
                        //Caso o registo nao exista na base de dados
                        //Preencher algumas das propriedrades uteis para o seu registo
                        if (String.IsNullOrEmpty(itemStock.ItemKeyId))
                        {
                            // The item key is restored from the argument because the null side of
                            // the join left it empty. WarehouseId was already filled from the
                            // warehouse Id.
                            itemStock.ItemKeyId = itemKeyId;
                            itemStock.IsNew = true;
                        }
                        stocks.Add(itemStock);


                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The caller gets whatever rows were added before the
                // failure, or an empty list if the query itself failed.
                Log.Write(ex.Message);
            }

            return stocks;
        }

        /// <summary>
        /// Parses the attribute key string into elements and delegates. The other overload
        /// serializes them back with GetKey, so a match relies on FromKey and GetKey reproducing
        /// the stored code.
        /// </summary>
        public List<ItemStock> GetAll(string itemKeyId, string attributes)
        {
            var attributesElements=ItemAttributeElement.FromKey(attributes);

            return GetAll(itemKeyId, attributesElements);
        }

        /// <summary>
        /// Returns stock rows for the item with exactly this attribute combination. The WHERE
        /// clause tests T1's columns, so warehouses without a matching row drop out. Unlike
        /// GetAllForItem this yields no placeholder entries, and IsNew stays false.
        /// </summary>
        public List<ItemStock> GetAll(string itemKeyId, List<ItemAttributeElement> attributes)
        {
            List<ItemStock> stocks = new List<ItemStock>();

            try
            {
                string sqlCommandText = @"SELECT 
                                    xconfigwarehouses.Id, T1.*
                               FROM 
                                    xconfigwarehouses
                               LEFT JOIN 
                                    ItemStock AS T1 ON T1.WarehouseId = xconfigwarehouses.Id
                               WHERE T1.ItemKeyId = @p_itemKeyId AND AttributeCode = @p_attributeCode;";


                DbParameter[] parms = new DbParameter[2];
                parms[0] = _currentDb.CreateParameter("@p_itemKeyId", itemKeyId);

                // AttributeCode is compared for exact equality with GetKey's output for the whole
                // list, not by substring as in the condition-group search.
                parms[1] = _currentDb.CreateParameter("@p_attributeCode",ItemAttributeElement.GetKey(attributes));

                DataTable dt = _currentDb.GetDataTable(sqlCommandText, parms);

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        ItemStock itemStock = GetFromDataRow(dr, true);
                        stocks.Add(itemStock);


                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }

            return stocks;
        }

        /// <summary>
        /// A null item key makes the overload below skip the ItemKeyId condition, so the search
        /// runs across all items.
        /// </summary>
        public List<ItemStock> GetAll(List<ItemAttributeConditionGroup> attributesElements)
        {
            return GetAll(null, attributesElements);
        }

        /// <summary>
        /// Builds the WHERE clause from parts. An optional ItemKeyId match comes first, then one
        /// bracketed OR of LIKE tests on AttributeCode per condition group, with groups joined by
        /// AND, and AvailableQuantity &gt; 0 always at the end. For example, attribute 1 with
        /// values 5 and 6 plus attribute 2 with value 9 gives ( LIKE key(1,5) OR LIKE key(1,6) )
        /// AND ( LIKE key(2,9) ). There is no try block, so database errors reach the caller.
        /// </summary>
        public List<ItemStock> GetAll(string itemKeyId, List<ItemAttributeConditionGroup> attributesElements)
        {
            // r holds the joined conditions and stays empty when there is neither an item key nor
            // any group.
            string r = string.Empty;
            var conditions = new List<string>();
            var parms = new List<IDbDataParameter>();

            if (!string.IsNullOrWhiteSpace(itemKeyId))
            {
                conditions.Add("ItemKeyId = @p_itemKeyId");
                parms.Add(_currentDb.CreateParameter("@p_itemKeyId", itemKeyId));
            }

            if (attributesElements != null)
            {
                foreach (var item in attributesElements)
                {
                    // Each value becomes a substring test on the key GetKey builds for its
                    // attribute id and value id pair. These keys are written into the SQL text,
                    // while the item key is bound as a parameter.
                    var oredConditions = item.Values.Select(x => $"AttributeCode LIKE '%{ItemAttributeElement.GetKey(new Tuple<int, int>(item.AttributeId, x.Id))}%'").ToArray();
                    conditions.Add("( " + string.Join(" OR ", oredConditions) + " )");
                }
            }

            r = string.Join(" AND ", conditions);

            // When r is empty the WHERE clause holds only the quantity test, so the query returns
            // every stock row with positive AvailableQuantity. Only the stock table is selected,
            // which is why rows are mapped with useId false.
            var query = $@"SELECT {_tableName}.* 
                              FROM {_tableName}
                              WHERE {(!string.IsNullOrEmpty(r) ? r + " AND " : "")} ItemStock.AvailableQuantity > 0;";

            var dt = _currentDb.GetDataTable(query, parms.ToArray());

            var stocks = new List<ItemStock>();

            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    stocks.Add(GetFromDataRow(dr, false));
                }
            }

            return stocks;
        }

        /// <summary>
        /// Runs the same warehouse left join as GetAllForItem, with the table name written in
        /// different casing and no trailing semicolon. It fills in the rows that have no stock
        /// record in the same way.
        /// </summary>
        public List<ItemStock> GetAllForWareHouseAndAttributes(string itemKeyId)
        {
            List<ItemStock> stocks = new List<ItemStock>();

            try
            {
                string sqlCommandText = @"SELECT 
                                    XConfigWarehouses.Id, T1.*
                               FROM 
                                    XConfigWarehouses
                               LEFT JOIN 
                                    (SELECT 
                                        ItemStock.* 
                                     FROM 
                                        ItemStock 
                                    WHERE ItemStock.ItemKeyId = @p_itemKeyId) AS T1
                                 ON T1.WarehouseId = XConfigWarehouses.Id";


                DbParameter[] parms = new DbParameter[1];
                parms[0] = _currentDb.CreateParameter("@p_itemKeyId", itemKeyId);

                DataTable dt = _currentDb.GetDataTable(sqlCommandText, parms);

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        ItemStock itemStock = GetFromDataRow(dr, true);
                        //Caso o registo nao exista na base de dados
                        //Preencher algumas das propriedrades uteis para o seu registo
                        if (String.IsNullOrEmpty(itemStock.ItemKeyId))
                        {
                            itemStock.ItemKeyId = itemKeyId;
                            itemStock.IsNew = true;
                        }
                        stocks.Add(itemStock);


                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }

            return stocks;
        }

        /// <summary>
        /// Lists the attribute combinations of an item whose AvailableQuantity, summed across all
        /// warehouses, is above zero. For example, +5 in one warehouse and -5 in another sum to 0,
        /// so that combination is left out. Null codes and codes that FromKey returns null for are
        /// skipped.
        /// </summary>
        public List<List<ItemAttributeElement>> GetAllStockAttributes(string itemKeyId)
        {
            List<List<ItemAttributeElement>> listItemAttributeElements = new List<List<ItemAttributeElement>>();

            try
            {
                string sqlCommandText = @"SELECT 
                                   Attributecode
                               FROM
                                   itemstock
                               WHERE
                                   itemkeyid = @p_itemKeyId
                               GROUP BY itemkeyid, attributecode
                               HAVING SUM(AvailableQuantity) > 0";

                DbParameter[] parms = new DbParameter[1];
                parms[0] = _currentDb.CreateParameter("@p_itemKeyId", itemKeyId);

                DataTable dt = _currentDb.GetDataTable(sqlCommandText, parms);

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!dr.IsNull("Attributecode"))
                        {
                            List<ItemAttributeElement> itemAttributeElements = ItemAttributeElement.FromKey(dr["Attributecode"].ToString());

                            if (itemAttributeElements != null)
                            {
                                listItemAttributeElements.Add(itemAttributeElements);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }

            return listItemAttributeElements;
        }

        public void ApplyStockOrders(List<StockOperation> stockOrders, bool isSpecialStockCalc, bool validateStock = false)
        {
            // Orders are merged first so that each group is applied once. The original list is
            // still used below to record each order on its own.
            var groupedStockOrders = GroupStockOrders(stockOrders);

            // The caller can request validation, but it is switched off while GlobalVars.IsOffline
            // is set. This line can only turn it off, never on.
            if (validateStock)
                validateStock = !GlobalVars.IsOffline;

            for (int i = 0; i < groupedStockOrders.Count; i++)
            {
                StockOperation stockOrder = groupedStockOrders[i];

                // Groups with StockFlow.Null carry no movement, so they are neither applied
                // nor reported through OnUpdate.
                if(stockOrder.StockFlow == StockFlow.Null)
                    continue;

                // Each group is applied and then reported through DataOperationsManager.OnUpdate,
                // one group at a time in list order.
                ApplyStockOrder(stockOrder, isSpecialStockCalc, 0, validateStock);
                Framework.DataOperationsManager.OnUpdate(stockOrder);
            }

            // Records every original, ungrouped order after all groups are applied. Orders with
            // StockFlow.Null and undo operations are not recorded, although undo orders were still
            // part of the groups applied above.
            for (int i = 0; i < stockOrders.Count; i++)
            {
                StockOperation stockOrder = stockOrders[i];
                if (stockOrder.StockFlow != StockFlow.Null && !stockOrder.IsUndoOperation)
                    InsertItemStockOrder(stockOrder);
            }
        }
    }
}
