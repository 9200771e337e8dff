/*
 * Rebuilds stock movements and warehouse stock totals from a tax-point date onward. SQLite
 * databases go to a separate routine. The method first zeroes cached item stock. It then runs SQL
 * batches that delete ItemStockOrders rows, recompute ItemStock totals from the rows that remain,
 * create missing ItemStock rows and roll the totals up into Items. Next it replays every row
 * returned by GetRebuildStockQuery, computing last and weighted-average costs, writing movements
 * through InsertItemStockOrder and ApplyStockOrder and storing the costs on DocumentsBodys.
 * Finally it rolls the totals up again and, for a single item, reloads that item's cached copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using System.Data.Common;
using System.Data;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class ItemStockProvider
    {
        /// <summary>
        /// TaxPointDate is where the rebuild starts. An empty or null ItemKeyId rebuilds every
        /// item, and a non-empty one limits each SQL batch to that item. seriesIds limits the
        /// delete to the listed document series. afterInventory switches the delete and the
        /// recompute to rules based on each item's last inventory. UseDetailDefinition is used only
        /// to build the replay query.
        /// </summary>
        public void RebuildItemStockOrders( DateTime TaxPointDate, string ItemKeyId,bool UseDetailDefinition = false , List<int> seriesIds = null, bool afterInventory = false)
        {
            //Zeroing the time to second portion
            TaxPointDate = new DateTime(TaxPointDate.Year, TaxPointDate.Month, TaxPointDate.Day, TaxPointDate.Hour, TaxPointDate.Minute, TaxPointDate.Second);
            // The SQLite path receives only the date, so the item, series and inventory filters
            // have no effect there.
            if (IniFile.DbType == (int)IniFile.DatabaseType.SQLite) //SQLITE
            {
                RebuildItemStockOrdersSQLITE(TaxPointDate);
                return;
            }
            // A single-item rebuild zeroes only that cached item, and only if it is cached. An
            // empty key zeroes every cached item. A key that is not cached leaves the cache
            // untouched.
            if (!string.IsNullOrEmpty(ItemKeyId) && GlobalVars.GlobalDictionaryItems.ContainsKey(ItemKeyId))
                GlobalVars.GlobalDictionaryItems[ItemKeyId].CurrentStock = 0;
            else
                if (string.IsNullOrEmpty(ItemKeyId) && GlobalVars.GlobalDictionaryItems != null && GlobalVars.GlobalDictionaryItems.Count > 0)
                foreach (ItemBE item in GlobalVars.GlobalDictionaryItems.Values)
                    item.CurrentStock = 0;

            // One parameter set is shared by every SQL batch below. A null key is sent as an empty
            // string, but the SQL tests @p_itemKeyId only when a key was given.
            var parms = new[] {
                _currentDb.CreateParameter("@p_taxpointdate",TaxPointDate),
                _currentDb.CreateParameter("@p_itemKeyId",ItemKeyId??string.Empty),
            };

            DataTable dt = null;

            //List of documents
            Dictionary<Guid, List<StockOperation>> DictionaryDocumentsAndItems = new Dictionary<Guid, List<StockOperation>>();

            // Holds DetailGuid text followed by ItemKeyId, compared case-insensitively. A
            // detail/item pair gets its main movement replayed only once, even when the query
            // returns it more than once.
            HashSet<string> hash = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);//Keep track of what documents are generating items to stocks, duplicate when rebuilding orders. 
            // The rows are read by column position below: 0 item, 1 warehouse, 2 quantity, 3 flow,
            // 4 behaviour, 5 date, 7 document, 8 detail, 9 linked detail, 11 document type, 12
            // destination warehouse, 13 Debit, 15 linked quantity. AttributeCode, Discount and
            // NetPrice are read by name, so the query must keep these positions.
            string query = GetRebuildStockQuery(ItemKeyId, UseDetailDefinition, seriesIds, afterInventory);
            string deleteQuery, joinAddition = string.Empty, leftjoinAddition = string.Empty, whereAddition = string.Empty;

            if (afterInventory)
            {
                // The full-date delete has no DocumentsBodys join of its own, so this one adds it
                // for the DestinationWarehouse test. LastInventory is left-joined so that items
                // never inventoried still match.
                joinAddition = @" INNER JOIN DocumentsBodys AS db ON iso.DetailGuid = db.Guid LEFT JOIN LastInventory ON iso.ItemKeyId = LastInventory.ItemKeyID AND iso.WarehouseId = LastInventory.WarehouseId ";
                // The series delete already inner-joins DocumentsBodys as db, so only
                // LastInventory is added here.
                leftjoinAddition = @" LEFT JOIN LastInventory ON iso.ItemKeyId = LastInventory.ItemKeyID AND iso.WarehouseId = LastInventory.WarehouseId ";
                // A row is deleted only if it is dated on or after its item and warehouse's last
                // inventory, has no inventory at all, or belongs to a body with a non-zero
                // destination warehouse.
                whereAddition = @" AND (iso.TaxPointDate >= LastInventory.TaxPointDate OR LastInventory.TaxPointDate IS NULL OR db.DestinationWarehouse <> 0) ";
            }
            // Series ids are joined into the SQL text as integers. For example, [3, 5] gives
            // "db.SerieId IN (3,5)". Both forms delete rows dated on or after @p_taxpointdate,
            // narrowed by item when a key is given.
            if (seriesIds == null)
                deleteQuery = @"DELETE iso.* FROM ItemStockOrders AS iso " + joinAddition + @" Where iso.TaxPointDate >= @p_taxpointdate " + whereAddition + (string.IsNullOrEmpty(ItemKeyId) ? string.Empty : " AND iso.ItemKeyId=@p_itemKeyId") + ";";
            else
                deleteQuery = @"DELETE iso.* FROM ItemStockOrders AS iso INNER JOIN DocumentsBodys AS db ON iso.DetailGuid = db.Guid " + leftjoinAddition + @" WHERE db.SerieId IN (" + string.Join(",", seriesIds) + ") AND iso.TaxPointDate >= @p_taxpointdate " + whereAddition + (string.IsNullOrEmpty(ItemKeyId) ? string.Empty : " AND iso.ItemKeyId=@p_itemKeyId") + ";";

            // Zeroes stock and deletes ItemStock rows for items without stock control, then zeroes
            // the ItemStock totals. It then rebuilds the totals from the movements that are kept.
            // In normal mode those are rows dated before the date, plus rows from other series
            // when seriesIds is set. In afterInventory mode it counts every remaining row. Flow 1
            // adds and flow 2 subtracts, so in 10 and out 4 gives 6. Rows are grouped by item,
            // warehouse and attribute code.
            string clearItemsQuery = String.Format(@"
                        UPDATE items SET CurrentStock=0 WHERE StockControl = 0{0};
                        DELETE itemStock.* FROM ItemStock INNER JOIN Items ON ItemStock.ItemKeyId = Items.KeyId WHERE Items.StockControl = 0{0};
						UPDATE ItemStock Set AvailableQuantity=0, CustomerOrderQuantity=0, CustomerConsignmentQuantity=0, SupplierOrderQuantity=0, SupplierConsignmentQuantity=0, AverageCostPrice=0, LastCostPrice=0, LastEntrance=null, LastExit=null{1};
						UPDATE ItemStock
							INNER JOIN
						(Select 
							ISO.ItemKeyId,
							ISO.WarehouseId,
                            ifnull(attribs.StockAttributeCode,'') AS AttributeCode,
							sum(case
								when ISO.StockFlow = 1 THEN ISO.Quantity
								when ISO.stockFlow = 2 then - ISO.Quantity
								else 0.00
							end) as AvailableQuantity,
							sum(case
								when ISO.StockFlow = 1 THEN ISO.CustomerOrderQuantity
								when ISO.stockFlow = 2 then - ISO.CustomerOrderQuantity
								else 0.00
							end) as CustomerOrderQuantity,
							sum(case
								when ISO.StockFlow = 1 THEN ISO.CustomerConsignmentQuantity
								when ISO.stockFlow = 2 then - ISO.CustomerConsignmentQuantity
								else 0.00
							end) as CustomerConsignmentQuantity,
							sum(case
								when ISO.StockFlow = 1 THEN ISO.SupplierOrderQuantity
								when ISO.stockFlow = 2 then - ISO.SupplierOrderQuantity
								else 0.00
							end) as SupplierOrderQuantity,
							sum(case
								when ISO.StockFlow = 1 THEN ISO.SupplierConsignmentQuantity
								when ISO.stockFlow = 2 then - ISO.SupplierConsignmentQuantity
								else 0.00
							end) as SupplierConsignmentQuantity,
							max(case
								when ISO.StockFlow = 1 THEN ISO.TaxPointDate
								else null
							end) as LastEntrance,
							max(case
								when ISO.StockFlow = 2 THEN ISO.TaxPointDate
								else null
							end) as LastExit,
							DB.LastCostPrice,
							DB.AverageCostPrice
						from
							itemstockorders as ISO 
                                INNER JOIN documentsbodys AS DB On ISO.DetailGuid = DB.Guid
                            LEFT JOIN
                                ItemAttributeDetails AS attribs ON ISO.documentguid = attribs.documentguid and ISO.detailguid = attribs.detailguid
						WHERE ({4} {2}){3}
						Group By ItemKeyId, WarehouseId, attribs.StockAttributeCode) AS T1 ON ItemStock.ItemKeyId = T1.ItemKeyId
							AND ItemStock.WarehouseId = T1.WarehouseId 
                            AND ItemStock.AttributeCode = T1.AttributeCode
					SET 
						ItemStock.AvailableQuantity = T1.AvailableQuantity,
						ItemStock.CustomerOrderQuantity = T1.CustomerOrderQuantity,
						ItemStock.CustomerConsignmentQuantity = T1.CustomerConsignmentQuantity,
						ItemStock.SupplierOrderQuantity = T1.SupplierOrderQuantity,
						ItemStock.SupplierConsignmentQuantity = T1.SupplierConsignmentQuantity,
						ItemStock.LastEntrance = T1.LastEntrance,
						ItemStock.LastExit = T1.LastExit,
						ItemStock.LastCostPrice = T1.LastCostPrice,
						ItemStock.AverageCostPrice = T1.AverageCostPrice,
                        ItemStock.AttributeCode = ifnull(T1.AttributeCode,'');", string.IsNullOrEmpty(ItemKeyId) ? string.Empty : " AND Items.KeyId=@p_itemKeyId", string.IsNullOrEmpty(ItemKeyId) ? string.Empty : " WHERE ItemKeyId = @p_itemKeyId", seriesIds == null ? string.Empty : " OR DB.SerieId NOT IN (" + string.Join(",", seriesIds) + ")", string.IsNullOrEmpty(ItemKeyId) ? string.Empty : " AND iso.ItemKeyId = @p_itemKeyId", afterInventory ? " 1 = 1 " : " ISO.TaxPointDate < @p_taxpointdate ");

            // Rolls warehouse rows up per item. Quantities are summed, and the average cost is
            // weighted by quantity and falls back to 0 when the total is not positive. For
            // example, 4 units at 10 plus 6 units at 5 gives a stock of 10 at (40 + 30) / 10 = 7.
            // Items with no ItemStock row are not matched by the inner join.
            string updatecurrentStock = String.Format(@"
						Update Items
								inner join
							(Select 
								ItemKeyId,
									case
                                        
										when Sum(AvailableQuantity) > 0 then Sum(AvailableQuantity * AverageCostPrice) / Sum(AvailableQuantity)
										else 0
									end as AverageCostPrice,
									Sum(AvailableQuantity) as CurrentStock
							from
								itemstock
							group by ItemKeyId) as T1 ON Items.KeyId = T1.ItemKeyId 
						set 
							Items.AverageCostPrice = T1.AverageCostPrice,
							Items.CurrentStock = T1.CurrentStock{0};", string.IsNullOrEmpty(ItemKeyId) ? string.Empty : " WHERE Items.KeyId=@p_itemKeyId");

            // Cross-joins stock-controlled items, except item type 12, with every configured
            // warehouse to add zero rows. INSERT IGNORE skips any pair that would duplicate an
            // existing key.
            string insertNewRows = String.Format(@"insert ignore into ItemStock(ItemKeyId, WarehouseId) Select items.KeyId, xconfigWarehouses.Id from Items, xconfigWarehouses Where Items.StockControl=1 and items.ItemType<>12{0};", string.IsNullOrEmpty(ItemKeyId) ? string.Empty : " AND Items.KeyId=@p_itemKeyId");

            // The parameter array below is reused for every execution of this statement. Each
            // write replaces entries 0 to 4 by position, so the indexes must keep this order: last
            // cost, average cost, guid, flow, behaviour.
            string updateItemDocumentLastCAndAverageCPrice = "update DocumentsBodys set lastcostprice=@p_lastcostprice, averagecostPrice=@p_averagecostPrice, StockFlow=@p_stockFlow, StockBehavior=@p_stockBehavior where guid=@guid;";



            try
            {
                var updateItemDocumentLastCAndAverageCPriceParms = new[] {
                    _currentDb.CreateParameter("@p_lastcostprice",0.00m),
                    _currentDb.CreateParameter("@p_averagecostPrice",0.00m),
                    _currentDb.CreateParameter("@guid",Guid.Empty),
                    _currentDb.CreateParameter("@p_stockFlow",0),
                    _currentDb.CreateParameter("@p_stockBehavior",0),
                };

                var paramsStockFlowOnly = new[] {
                    _currentDb.CreateParameter("@guid",Guid.Empty),
                    _currentDb.CreateParameter("@p_stockFlow",0),
                    _currentDb.CreateParameter("@p_stockBehavior",0),
                };

                int progressMaxValue = 0;
                // The replay rows are read before any delete runs, so the movements about to be
                // removed are still available for replay.
                dt = _currentDb.GetDataTable(query, parms);
                progressMaxValue = dt.Rows.Count;

                // In afterInventory mode the recompute counts every remaining row, so the delete
                // must run first. In normal mode the recompute filters by date, so deleted rows
                // are not counted even though the delete runs later.
                if (afterInventory)
                {
                    _currentDb.ExecuteCommand(deleteQuery, parms);
                    _currentDb.ExecuteCommand(clearItemsQuery, parms);
                    _currentDb.ExecuteCommand(insertNewRows, parms);
                    _currentDb.ExecuteCommand(updatecurrentStock, parms);
                }
                else
                {
                    _currentDb.ExecuteCommand(clearItemsQuery, parms);
                    _currentDb.ExecuteCommand(insertNewRows, parms);
                    _currentDb.ExecuteCommand(deleteQuery, parms);
                    _currentDb.ExecuteCommand(updatecurrentStock, parms);
                }

                // When nothing needs replaying, the totals written just above are already final. A
                // single-item rebuild still goes on to refresh its cached item below.
                if (dt.Rows.Count == 0 && string.IsNullOrEmpty(ItemKeyId))
                    return;

                int progress = 0;

                // Each row is a stored movement that is replayed against the stock state built up
                // so far.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    StockOperation ItemStockOrder = new StockOperation();
                    int destinationWarehouseId = 0;
                    decimal discount;
                    discount = 0;

                    // Each value goes through ToString before conversion, so these columns must be
                    // non-null and parseable.
                    ItemStockOrder.ItemKeyId = dt.Rows[i][0].ToString();
                    ItemStockOrder.WarehouseId = Convert.ToInt32(dt.Rows[i][1].ToString());
                    ItemStockOrder.Quantity = Convert.ToDecimal(dt.Rows[i][2].ToString());
                    ItemStockOrder.StockFlow = (StockFlow)Convert.ToInt32(dt.Rows[i][3].ToString());
                    ItemStockOrder.StockBehaviour = (StockBehaviour)Convert.ToInt32(dt.Rows[i][4].ToString());
                    ItemStockOrder.OperationDate = Convert.ToDateTime(dt.Rows[i][5].ToString());
                    ItemStockOrder.DocumentGuid = Guid.Parse(dt.Rows[i][7].ToString());
                    ItemStockOrder.DetailGuid = Guid.Parse(dt.Rows[i][8].ToString());
                    // A null attribute code becomes an empty string, which keys the stock lookups
                    // below.
                    ItemStockOrder.AttributeCode = dt.Rows[i].IsNull("AttributeCode") ? string.Empty : (string)dt.Rows[i]["AttributeCode"];
                    destinationWarehouseId = Convert.ToInt32(dt.Rows[i][12].ToString());
                    int typeId = Convert.ToInt32(dt.Rows[i][11]);
                    decimal Debit = Convert.ToDecimal(dt.Rows[i][13]);
                    if (!dt.Rows[i].IsNull("Discount"))
                    {
                        discount = Convert.ToDecimal(dt.Rows[i]["Discount"]);
                    }
                    decimal LastCostPriceToUse = 0;
                    // Built here so that both the flow branch and the inventory branch can
                    // deduplicate on it.
                    string keyRecord = ItemStockOrder.DetailGuid.ToString() + ItemStockOrder.ItemKeyId;
                    bool isPurchase = false;
                    // When no document type matches, LastCostPrice keeps its default,
                    // LastCostPriceToUse stays 0 and DestinationWarehouseId is not set. The local
                    // destinationWarehouseId is still used further down.
                    var documentData = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == typeId);
                    if (documentData != null)
                    {
                        // Reads current stock for the item, warehouse and attribute code, which
                        // provides the stored last cost used as a fallback.
                        var s = Get( ItemStockOrder.ItemKeyId, ItemStockOrder.WarehouseId, ItemStockOrder.AttributeCode);
                        // Sales lines take the stored last cost when fully discounted. Ingoing
                        // sales lines with a positive quantity take the unit debit instead, so a
                        // Debit of 50 over 5 units gives 10. Other sales lines also use the stored
                        // cost.
                        if (documentData.DocumentType == (int)EDocumentType.SalesDocument)
                        {
                            ItemStockOrder.EntityType = 1;
                            if (discount == 100)
                            {
                                ItemStockOrder.LastCostPrice = s.LastCostPrice;
                            }
                            else if (documentData.StockFlow == (int)StockFlow.ingoing)
                            {
                                if(ItemStockOrder.Quantity > 0)
                                {
                                    ItemStockOrder.LastCostPrice = Debit / ItemStockOrder.Quantity;
                                    
                                }
                                else
                                {
                                    ItemStockOrder.LastCostPrice = (s == null ? 0 : s.LastCostPrice);
                                }
                            }
                            else
                            {
                                ItemStockOrder.LastCostPrice = (s == null ? 0 : s.LastCostPrice);
                            }
                        }
                        else if (documentData.DocumentType == (int)EDocumentType.PurchaseDocument)
                        {
                            // Purchase lines start from the stored last cost. Only a plain ingoing
                            // line (behaviour 0) with positive quantity and Debit replaces it, so
                            // a Debit of 120 over 10 units gives 12.
                            isPurchase = true;
                            ItemStockOrder.LastCostPrice = (s == null ? 0 : s.LastCostPrice);
                            if(ItemStockOrder.StockFlow == StockFlow.ingoing && (int)ItemStockOrder.StockBehaviour == 0 && ItemStockOrder.Quantity > 0 && Debit > 0)
                            {
                                ItemStockOrder.LastCostPrice = Debit / ItemStockOrder.Quantity;
                            }
                        }
                        else
                        {
                            ItemStockOrder.LastCostPrice = (s == null ? 0 : s.LastCostPrice);
                        }
                        LastCostPriceToUse = ItemStockOrder.LastCostPrice;
                        ItemStockOrder.DestinationWarehouseId = destinationWarehouseId;
                    }
                    // Only the first movement seen for a detail is stored here. Later rows whose
                    // column 9 names that detail reverse every movement in its list.
                    if (!DictionaryDocumentsAndItems.ContainsKey(ItemStockOrder.DetailGuid))
                    {
                        DictionaryDocumentsAndItems.Add(ItemStockOrder.DetailGuid, new List<StockOperation>() {ItemStockOrder});
                    }
                    // Reported for every row, including rows later skipped as duplicates, so the
                    // count reaches the row total.
                    if (ItemStockProgress != null)
                    {
                        ItemStockProgress(this, new ProgressInfoEvent()
                        {
                            CurrentValue = ++progress,
                            MaxValue = progressMaxValue
                        });
                    }

                    if (ItemStockOrder.StockFlow == StockFlow.ingoing || ItemStockOrder.StockFlow == StockFlow.outgoing || (int)ItemStockOrder.StockFlow == 0)
                    {
                        if ((int)ItemStockOrder.StockFlow == 0) { Console.Write("no stock"); }
                        // Column 9 links this row to an earlier detail. If that detail has already
                        // been replayed in this run, each of its movements is cloned with column
                        // 15's quantity, given the opposite flow and dated on this row. For
                        // example, an earlier in of 10 with column 15 = 4 becomes an out of 4 on
                        // this row's date.
                        if (dt.Rows[i][9] != DBNull.Value)
                        {
                            Guid originalItemStockDocumentId = Guid.Parse(dt.Rows[i][9].ToString());
                            if (DictionaryDocumentsAndItems.ContainsKey(originalItemStockDocumentId))
                            {
                                var temp = DictionaryDocumentsAndItems[originalItemStockDocumentId];
                                StockOperation tempStockOperation = null;
                                foreach (var tempItemStockOrder in temp)
                                {
                                    tempStockOperation = tempItemStockOrder.Clone();
                                    tempStockOperation.Quantity = Convert.ToDecimal(dt.Rows[i][15].ToString());

                                    if (tempStockOperation.StockFlow == StockFlow.ingoing)
                                    {
                                        tempStockOperation.StockFlow = StockFlow.outgoing;
                                    }
                                    else if (tempStockOperation.StockFlow == StockFlow.outgoing)
                                    {
                                        tempStockOperation.StockFlow = StockFlow.ingoing;
                                    }
                                    else
                                    {
                                        tempStockOperation.StockFlow = StockFlow.none;
                                    }
                                    
                                    DateTime oldDate = tempStockOperation.OperationDate;
                                    
                                    tempStockOperation.OperationDate = ItemStockOrder.OperationDate;
                                    if (tempStockOperation.StockFlow != StockFlow.none)
                                    {
                                        // When this row is outgoing from a different warehouse and
                                        // the reversal carries no destination, the reversal is
                                        // booked to this row's document, detail and warehouse
                                        // instead.
                                        if (ItemStockOrder.WarehouseId != tempStockOperation.WarehouseId && tempStockOperation.DestinationWarehouseId == 0 && ItemStockOrder.StockFlow == StockFlow.outgoing)
                                        {
                                            tempStockOperation.DocumentGuid = ItemStockOrder.DocumentGuid;
                                            tempStockOperation.DetailGuid = ItemStockOrder.DetailGuid;
                                            tempStockOperation.WarehouseId = ItemStockOrder.WarehouseId;
                                        }
                                        ApplyStockOrder(tempStockOperation);
                                        InsertItemStockOrder(tempStockOperation);

                                    }
                                    tempStockOperation.OperationDate = oldDate;

                                }
                            }
                        }
                        // The duplicate check comes after the reversals, so a repeated row still
                        // reverses its linked detail but does not apply its own movement again.
                        if (hash.Contains(keyRecord))
                        {
                            Console.WriteLine(keyRecord);
                            continue;
                        }
                        else
                        {
                            hash.Add(keyRecord);
                        }

                        if (ItemStockOrder.StockFlow == StockFlow.ingoing || ItemStockOrder.StockFlow == StockFlow.outgoing)
                        {
                            var ItemStock = Get(ItemStockOrder.ItemKeyId, ItemStockOrder.WarehouseId, ItemAttributeElement.FromKey(ItemStockOrder.AttributeCode));
                            // The starting value is the stored average, and it carries through
                            // unchanged when no case below changes it. That includes an ingoing
                            // line that leaves stock at exactly 0, and an outgoing line that does
                            // not push stock below 0.
                            decimal cump = ItemStock.AverageCostPrice;

                            if (ItemStockOrder.StockFlow == StockFlow.ingoing)
                            {
                                // If stock ends negative the average is 0. If stock goes from
                                // negative to positive, the line's last cost is used. Otherwise
                                // the average is weighted: 4 units at 10 plus 6 units at 5 gives
                                // (40 + 30) / 10 = 7.
                                if (ItemStock.AvailableQuantity + ItemStockOrder.Quantity < 0)
                                    cump = 0;
                                else if (ItemStock.AvailableQuantity < 0 && ItemStock.AvailableQuantity + ItemStockOrder.Quantity > 0)
                                {
                                    cump = LastCostPriceToUse;
                                }
                                else if (ItemStock.AvailableQuantity + ItemStockOrder.Quantity > 0)
                                {
                                    // A fully discounted line values the existing units at 0. Four
                                    // units on hand plus 6 incoming at 5 gives 30 / 10 = 3.
                                    if (discount == 100)
                                    {
                                        cump = (ItemStock.AvailableQuantity * 0.00m
                                                                            + ItemStockOrder.LastCostPrice * ItemStockOrder.Quantity)
                                                                        / (ItemStock.AvailableQuantity + ItemStockOrder.Quantity);
                                    }
                                    else
                                    {
                                        cump = (ItemStock.AvailableQuantity * cump
                                                                            + ItemStockOrder.LastCostPrice * ItemStockOrder.Quantity)
                                                                        / (ItemStock.AvailableQuantity + ItemStockOrder.Quantity);
                                    }
                                }
                            }
                            else
                                if (ItemStock.AvailableQuantity - ItemStockOrder.Quantity < 0)
                                cump = 0;

                            bool executeUpdate = false;
                            // Only purchase receipts ask ApplyStockOrder to store the new average.
                            // If the stock already had a positive last cost, that stored value
                            // replaces the line's own value here and on the body.
                            if (isPurchase && ItemStockOrder.StockFlow == StockFlow.ingoing)
                            {
                                executeUpdate = true;
                                ItemStockOrder.AverageCostPrice = cump;
                                if (ItemStock.LastCostPrice > 0 )
                                {
                                    ItemStockOrder.LastCostPrice = ItemStock.LastCostPrice;
                                    LastCostPriceToUse = ItemStock.LastCostPrice;
                                }
                            }

                            ApplyStockOrder(ItemStockOrder,executeUpdate, discount , false);
                            InsertItemStockOrder(ItemStockOrder);

                            // The cost parameters are prepared now but executed only after any
                            // destination-warehouse mirror is written.
                            updateItemDocumentLastCAndAverageCPriceParms[0] = _currentDb.CreateParameter("@p_lastcostprice", LastCostPriceToUse);
                            updateItemDocumentLastCAndAverageCPriceParms[1] = _currentDb.CreateParameter("@p_averagecostPrice", cump);
                            updateItemDocumentLastCAndAverageCPriceParms[2] = _currentDb.CreateParameter("@guid", ItemStockOrder.DetailGuid);
                            updateItemDocumentLastCAndAverageCPriceParms[3] = _currentDb.CreateParameter("@p_stockFlow", (int)ItemStockOrder.StockFlow);
                            updateItemDocumentLastCAndAverageCPriceParms[4] = _currentDb.CreateParameter("@p_stockBehavior", (int)ItemStockOrder.StockBehaviour);

                            // A non-transfer line with a different destination warehouse gets a
                            // mirror movement there with the opposite flow. Its detail is already
                            // a dictionary key, so the mirror is appended, and a later linked row
                            // reverses both movements.
                            if (destinationWarehouseId != 0 && destinationWarehouseId != ItemStockOrder.WarehouseId)
                            {
                                StockOperation tt = ItemStockOrder.Clone();
                                tt.WarehouseId = destinationWarehouseId;
                                if (tt.StockFlow == StockFlow.ingoing)
                                {
                                    tt.StockFlow = StockFlow.outgoing;
                                }
                                else if (tt.StockFlow == StockFlow.outgoing)
                                {
                                    tt.StockFlow = StockFlow.ingoing;
                                }
                                InsertItemStockOrder(tt);
                                
                                ApplyStockOrder(tt);
                                if (!DictionaryDocumentsAndItems.ContainsKey(tt.DetailGuid))
                                {
                                    DictionaryDocumentsAndItems.Add(tt.DetailGuid, new List<StockOperation>() { tt });
                                }
                                else
                                {
                                    DictionaryDocumentsAndItems[tt.DetailGuid].Add(tt);
                                }

                            }
                            // Writes the last cost, the computed average, the flow and the
                            // behaviour back to the document line.
                            _currentDb.ExecuteCommand(updateItemDocumentLastCAndAverageCPrice, updateItemDocumentLastCAndAverageCPriceParms);

                        }
                        else
                            if (ItemStockOrder.StockFlow == StockFlow.none)
                        {
                            // Lines with no stock flow get no movement. Only their flow and
                            // behaviour are written back to the document line.
                            paramsStockFlowOnly[0] = _currentDb.CreateParameter("@guid", ItemStockOrder.DetailGuid);
                            paramsStockFlowOnly[1] = _currentDb.CreateParameter("@p_stockFlow", (int)ItemStockOrder.StockFlow);
                            paramsStockFlowOnly[2] = _currentDb.CreateParameter("@p_stockBehavior", (int)ItemStockOrder.StockBehaviour);
                            _currentDb.ExecuteCommand("update DocumentsBodys set StockFlow = @p_stockFlow, StockBehavior=@p_stockBehavior where guid=@guid;", paramsStockFlowOnly);
                        }
                    }
                    else if (ItemStockOrder.StockFlow == StockFlow.transfer)//Transferencias
                    {
                        // When the transfer is linked to another detail, column 15 gives the
                        // quantity to move.
                        if (dt.Rows[i][9] != DBNull.Value && dt.Rows[i][15] != DBNull.Value)
                        {
                            ItemStockOrder.Quantity = Convert.ToDecimal(dt.Rows[i][15].ToString());
                        }
                        // A single clone is used for both legs. It is first an out from the source
                        // warehouse, then it is changed into an in at destinationWarehouseId.
                        StockOperation tt = ItemStockOrder.Clone();
                        tt.StockFlow = StockFlow.outgoing;
                        InsertItemStockOrder(tt);
                        ApplyStockOrder(tt);

                        tt.StockFlow = StockFlow.ingoing;
                        tt.WarehouseId = destinationWarehouseId;
                        tt.IsTransfer = true;


                        // This stock lookup also passes the operation date and the document guid.
                        var ItemStock = Get(tt.ItemKeyId, tt.WarehouseId, tt.OperationDate, ItemAttributeElement.FromKey(ItemStockOrder.AttributeCode), ItemStockOrder.DocumentGuid);
                        // The line's last cost is kept unless the destination has a non-zero
                        // stored last cost.
                        if (ItemStock.LastCostPrice != 0)
                        {
                            tt.LastCostPrice = ItemStock.LastCostPrice;
                        }

                        // Same cases as the flow branch: stock ending negative gives an average of
                        // 0, and stock crossing from negative to positive takes the last cost.
                        if (ItemStock.AvailableQuantity + tt.Quantity < 0)
                        {
                            tt.AverageCostPrice = 0;
                        }
                        else if (ItemStock.AvailableQuantity < 0 && ItemStock.AvailableQuantity + tt.Quantity > 0)
                        {
                            tt.AverageCostPrice = tt.LastCostPrice;
                        }
                        else if (ItemStock.AvailableQuantity + tt.Quantity > 0)
                        {
                            // Debit, the line's net amount, is the value of the incoming units
                            // in the weighted average. For example, 4 units at 10 plus 6 units
                            // with a Debit of 30 gives (40 + 30) / 10 = 7.
                            tt.AverageCostPrice = (ItemStock.AvailableQuantity * ItemStock.AverageCostPrice
                                                                            + Debit)
                                                                        / (ItemStock.AvailableQuantity + tt.Quantity);
                        }

                        // The document line is recorded as a transfer, not as the ingoing leg it
                        // was applied as.
                        updateItemDocumentLastCAndAverageCPriceParms[0] = _currentDb.CreateParameter("@p_lastcostprice", tt.LastCostPrice);
                        updateItemDocumentLastCAndAverageCPriceParms[1] = _currentDb.CreateParameter("@p_averagecostPrice", tt.AverageCostPrice);
                        updateItemDocumentLastCAndAverageCPriceParms[2] = _currentDb.CreateParameter("@guid", tt.DetailGuid);
                        updateItemDocumentLastCAndAverageCPriceParms[3] = _currentDb.CreateParameter("@p_stockFlow", (int)StockFlow.transfer);
                        updateItemDocumentLastCAndAverageCPriceParms[4] = _currentDb.CreateParameter("@p_stockBehavior", (int)tt.StockBehaviour);

                        InsertItemStockOrder(tt);
                        ApplyStockOrder(tt);
                        _currentDb.ExecuteCommand(updateItemDocumentLastCAndAverageCPrice, updateItemDocumentLastCAndAverageCPriceParms);

                    }
                    else if (ItemStockOrder.StockFlow == StockFlow.inventory)
                    {
                        // Inventory lines are deduplicated on the same detail/item key as ordinary
                        // lines.
                        if (hash.Contains(keyRecord))
                        {
                            Console.WriteLine(keyRecord);
                            continue;
                        }
                        else
                        {
                            hash.Add(keyRecord);
                        }
                        
                        #region Inventory logic
                        // The counted quantity is treated as a target. One clone becomes the
                        // movement that brings stock to that target, and the other keeps the
                        // counted quantity for afterInventory use.
                        StockOperation ItemStockOrderNormalFlow = ItemStockOrder.Clone();
                        StockOperation ItemStockOrderNormalFlowAfterInventory = ItemStockOrder.Clone();
                        var ItemStock = Get(ItemStockOrder.ItemKeyId, ItemStockOrder.WarehouseId, ItemStockOrder.OperationDate, ItemAttributeElement.FromKey(ItemStockOrder.AttributeCode), ItemStockOrder.DocumentGuid);
                        // A count of 8 against a stock of 10 gives an out of 2. A count of 12
                        // gives an in of 2. A count equal to stock gives an in of 0, so the
                        // quantity is never negative.
                        if (ItemStockOrderNormalFlow.Quantity < ItemStock.AvailableQuantity)
                        {
                            ItemStockOrderNormalFlow.StockFlow = StockFlow.outgoing;
                            ItemStockOrderNormalFlow.Quantity = ItemStock.AvailableQuantity - ItemStockOrderNormalFlow.Quantity;
                        }
                        else
                        {
                            ItemStockOrderNormalFlow.StockFlow = StockFlow.ingoing;
                            ItemStockOrderNormalFlow.Quantity -= ItemStock.AvailableQuantity;

                        }
                        // This is the unit cost implied by the count, so a Debit of 80 for 8 units
                        // gives 10. A count of 0 leaves it at 0.
                        decimal desiredWACPrice = 0;
                        if (ItemStockOrder.Quantity > 0)
                        {
                            desiredWACPrice = Debit / ItemStockOrder.Quantity;
                        }
                        // An ingoing adjustment without a last cost takes the implied unit cost,
                        // but only when both the quantity and the Debit are positive.
                        if (ItemStockOrderNormalFlow.StockFlow == StockFlow.ingoing && ItemStockOrder.LastCostPrice == 0  && (ItemStockOrderNormalFlow.Quantity > 0 && Debit > 0))
                        {
                            ItemStockOrderNormalFlow.LastCostPrice = desiredWACPrice;
                        }
                        // The adjustment is stored whenever there is a quantity to move, or when
                        // only the average must change. In that case a zero-quantity movement
                        // resets the average to the implied cost.
                        if (ItemStockOrderNormalFlow.Quantity > 0 || ItemStock.AverageCostPrice != desiredWACPrice)
                        {
                            ItemStockOrderNormalFlow.AverageCostPrice = desiredWACPrice;
                            InsertItemStockOrder(ItemStockOrderNormalFlow);
                            ApplyStockOrder(ItemStockOrderNormalFlow, true);

                            updateItemDocumentLastCAndAverageCPriceParms[0] = _currentDb.CreateParameter("@p_lastcostprice", ItemStockOrderNormalFlow.LastCostPrice);
                            updateItemDocumentLastCAndAverageCPriceParms[1] = _currentDb.CreateParameter("@p_averagecostPrice", ItemStockOrderNormalFlow.AverageCostPrice);
                            updateItemDocumentLastCAndAverageCPriceParms[2] = _currentDb.CreateParameter("@guid", ItemStockOrderNormalFlow.DetailGuid);
                            updateItemDocumentLastCAndAverageCPriceParms[3] = _currentDb.CreateParameter("@p_stockFlow", (int)StockFlow.inventory);
                            updateItemDocumentLastCAndAverageCPriceParms[4] = _currentDb.CreateParameter("@p_stockBehavior", (int)StockBehaviour.inAndSell);
                            _currentDb.ExecuteCommand(updateItemDocumentLastCAndAverageCPrice, updateItemDocumentLastCAndAverageCPriceParms);
                        }
                        else if (ItemStockOrderNormalFlow.Quantity == 0 && ItemStock.AvailableQuantity > 0)
                        {
                            // Reached only when the count equals a positive stock and the average
                            // already matches. Normal mode then takes NetPrice as the cost, and
                            // afterInventory mode uses 0.
                            if(afterInventory == false)
                            {
                                ItemStockOrderNormalFlow.AverageCostPrice = Convert.ToDecimal(dt.Rows[i]["NetPrice"]);
                            }
                            else
                            {
                                ItemStockOrderNormalFlow.AverageCostPrice = 0;
                            }
                            ItemStockOrderNormalFlow.LastCostPrice = ItemStockOrderNormalFlow.AverageCostPrice;
                            // In afterInventory mode the clone with the counted quantity is
                            // applied. Otherwise the zero-quantity adjustment is applied.
                            if (afterInventory)
                            {
                                ItemStockOrderNormalFlowAfterInventory.AverageCostPrice = ItemStockOrderNormalFlow.AverageCostPrice;
                                ItemStockOrderNormalFlowAfterInventory.LastCostPrice = ItemStockOrderNormalFlow.LastCostPrice;
                                ApplyStockOrder(ItemStockOrderNormalFlowAfterInventory, true);
                            }
                            else
                            {
                                ApplyStockOrder(ItemStockOrderNormalFlow, true);
                            }
                            // A movement row is inserted only for cached items that have a batch
                            // type or serial number type. Other items get only the apply and the
                            // document write.
                            if (GlobalVars.GlobalDictionaryItems.ContainsKey(ItemStockOrderNormalFlow.ItemKeyId))
                            {
                                ItemBE item = GlobalVars.GlobalDictionaryItems[ItemStockOrderNormalFlow.ItemKeyId];
                                if (item.BatchType != null && item.BatchType.Id != 0)
                                {
                                    InsertItemStockOrder(ItemStockOrderNormalFlow);
                                }
                                else
                                        if (item.SerialNumberType != null && item.SerialNumberType.Id != 0)
                                {
                                    InsertItemStockOrder(ItemStockOrderNormalFlow);
                                }
                            }
                            // The document line is recorded as inventory with in-and-sell
                            // behaviour, whatever direction the adjustment took.
                            updateItemDocumentLastCAndAverageCPriceParms[0] = _currentDb.CreateParameter("@p_lastcostprice", ItemStockOrderNormalFlow.LastCostPrice);
                            updateItemDocumentLastCAndAverageCPriceParms[1] = _currentDb.CreateParameter("@p_averagecostPrice", ItemStockOrderNormalFlow.AverageCostPrice);
                            updateItemDocumentLastCAndAverageCPriceParms[2] = _currentDb.CreateParameter("@guid", ItemStockOrderNormalFlow.DetailGuid);
                            updateItemDocumentLastCAndAverageCPriceParms[3] = _currentDb.CreateParameter("@p_stockFlow", (int)StockFlow.inventory);
                            updateItemDocumentLastCAndAverageCPriceParms[4] = _currentDb.CreateParameter("@p_stockBehavior", (int)StockBehaviour.inAndSell);
                            _currentDb.ExecuteCommand(updateItemDocumentLastCAndAverageCPrice, updateItemDocumentLastCAndAverageCPriceParms);
                        }
                        #endregion
                    }
                }
                // The totals are rolled up into Items again, now including the movements replayed
                // above.
                _currentDb.ExecuteCommand(updatecurrentStock, parms);
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown, so the cache refresh below does not run after a
                // failure.
                Log.Write(ex);
                throw ex;
            }
            

            // For a single-item rebuild, the item is reloaded from the database. The reloaded copy
            // replaces the dictionary entry and the list entry with the same Id, and is then
            // passed to DataOperationsManager.OnUpdate.
            if (!string.IsNullOrEmpty(ItemKeyId) && GlobalVars.GlobalDictionaryItems.ContainsKey(ItemKeyId))
            {
                ItemProvider iProv = new ItemProvider(_currentDb);
                try
                {
                    var updatedItem = iProv.Get(ItemKeyId);
                    if (updatedItem != null)
                    {
                        GlobalVars.GlobalDictionaryItems[ItemKeyId] = updatedItem;
                        var index = GlobalVars.GlobalListItemBE.FindIndex(x => x.Id == updatedItem.Id);
                        if (index >= 0)
                        {
                            GlobalVars.GlobalListItemBE[index] = updatedItem;
                        }
                        DataOperationsManager.OnUpdate(updatedItem);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    throw ex;
                }
            }
            
        }
    }
}
