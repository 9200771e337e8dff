/*
 * Rebuilds stock history in SQLite from a tax point date onward and offers related stock-order
 * queries. ItemStock totals are first reset to what stock orders dated before that date imply, and
 * later stock orders are deleted. Then every matching document line, plus the component lines of
 * composed items, is replayed in date order through ApplyStockOrder and InsertItemStockOrder. The
 * other methods look up inventory stock orders on or after a date, the latest such date, and stock
 * movements of other documents dated after a given document's lines. One of them inserts stock
 * orders for a single document. All SQL goes through the shared _currentDb, and document-type
 * settings come from GlobalVars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using System.Data;
using System.Data.Common;
using RalnoRa.Utils;

namespace RalnoRa.Data
{

    /// <summary>
    /// Class providing all methods of data base access to deal with <code>ItemStock</code>
    /// </summary>
    public partial class ItemStockProvider
    {
        /// <summary>
        /// Recomputes stock from TaxPointDate onward. It returns early, changing nothing, when no
        /// document line qualifies. Otherwise it runs resets in a fixed order, then walks the lines
        /// oldest first: each stock order is applied and recorded, and the cost prices that result
        /// are written back onto the body line. Any exception is logged and rethrown.
        /// </summary>
        private void RebuildItemStockOrdersSQLITE(DateTime TaxPointDate)
        {

            // Only the date part is bound, so every line from midnight of that day onward is
            // rebuilt, whatever time TaxPointDate carries.
            DbParameter[] myArgs = {
                _currentDb.CreateParameter("@p_taxpointdate", TaxPointDate.Date),
                };
            DataTable dtOpinventory = null;
            // Holds the replayed operations keyed by body Guid. A later line whose reference
            // points to an earlier body can then find that earlier operation and reverse it.
            Dictionary<Guid, StockOperation> dOpInventory = new Dictionary<Guid, StockOperation>();
            // The first branch takes top-level body lines of stock-controlled items. The
            // ParentGuid test accepts the three ways an unset parent is stored. The second branch
            // adds one row per component of a composed item, with quantity equal to component
            // quantity times line quantity (2 per unit × 3 units = 6). The ORDER BY replays lines
            // chronologically, with Id breaking ties, which the running costs and the reference
            // lookups depend on.
            string query = @"

	                    select
	                        ItemKeyId,
	                        OriginWarehouse,
	                        Quantity,
	                        StockFlow, 
	                        StockBehaviour,
	                        TaxPointDate,
	                        CloseDate,
	                        DocumentGuid,
	                        Guid,
	                        OriginBodyGuid,
	                        RelationType,
	                        DocumentTypeId,
	                        DestinationWarehouse,
	                        TotalNetAmount,
	                        Id
	                    from
	                    (
	                    SELECT 
	                        DocumentsBodys.ItemKeyId as ItemKeyId,
	                        DocumentsBodys.OriginWarehouse as OriginWareHouse,
	                        DocumentsBodys.Quantity as Quantity,
	                        xconfigdocumentstypes.StockFlow as StockFlow,
	                        xconfigdocumentstypes.StockBehaviour as StockBehaviour,
	                        DocumentsBodys.TaxPointDate as TaxPointDate,
	                        DocumentsBodys.closeDate as CloseDate,
	                        DocumentsBodys.DocumentGuid as DocumentGuid,
	                        DocumentsBodys.Guid as Guid,
	                        documentsreferences.OriginBodyGuid as OriginBodyGuid,
	                        documentsreferences.RelationType as RelationType,
	                        DocumentsBodys.DocumentTypeId as DocumentTypeId,
	                        DocumentsBodys.destinationWarehouse as DestinationWareHouse,
	                        DocumentsBodys.TotalNetAmount as TotalNetAmount,
	                        DocumentsBodys.Id as Id
	                    FROM
	                        DocumentsBodys 
	                            INNER JOIN Items ON DocumentsBodys.ItemKeyId=Items.KeyId
								INNER JOIN xconfigdocumentstypes ON DocumentsBodys.DocumentTypeId = xconfigdocumentstypes.Id
	                            LEFT JOIN documentsreferences ON documentsbodys.Guid = documentsreferences.DestinationBodyGuid
	                    WHERE
	                        Items.StockControl=1 and items.ItemType<>12 and DocumentsBodys.TaxPointDate>=@p_taxpointdate and (DocumentsBodys.ParentGuid is null or DocumentsBodys.ParentGuid = '' or DocumentsBodys.ParentGuid='00000000-0000-0000-0000-000000000000')
	                    UNION ALL
	                    SELECT
	                        ic.CompositionKeyId as ItemKeyId,
	                        db.OriginWarehouse as OriginWarehouse,
	                        ic.Quantity * db.Quantity as Quantity,
	                        xconfigdocumentstypes.StockFlow as StockFlow,
	                        xconfigdocumentstypes.stockbehaviour as StockBehaviour,
	                        db.TaxPointDate as TaxPointDate,
	                        db.CloseDate as CloseDate,
	                        db.DocumentGuid as DocumentGuid,
	                        db.Guid as Guid,
	                        documentsreferences.OriginBodyGuid as OriginBodyGuid,
	                        documentsreferences.RelationType as RelationType,
	                        db.documenttypeid as DocumentTypeId,
	                        db.destinationWarehouse as DestinationWarehouse,
	                        db.TotalNetAmount as TotalNetAmount,
	                        db.Id as Id
	                    from ItemsComposition ic
	                    inner join DocumentsBodys db on
	                        ic.ItemKeyId = db.ItemKeyId
	                    inner join XConfigDocumentsTypes on
	                        db.DocumentTypeId = XConfigDocumentsTypes.Id
	                    left join DocumentsReferences on    
	                        db.Guid = documentsreferences.DestinationBodyGuid
	                    where
	                        XconfigDocumentsTypes.StockFlow <> 0 and
	                        XconfigDocumentsTypes.DocumentType =  0 and
	                        db.TaxPointDate >= @p_taxpointdate
	                    ) tabx
	                    ORDER BY TaxPointDate, closeDate, Id;";

            // Removes stock orders from the rebuild date on; the loop below re-inserts them.
            string cleanItemStockOrdersQuery = "DELETE FROM ItemStockOrders Where TaxPointDate>=@p_taxpointdate;";
            // Resets each ItemStock row from stock orders dated strictly before the rebuild date.
            // StockFlow 1 adds and 2 subtracts, per quantity bucket, with 0 when nothing matches.
            // Last entry and exit dates are taken from those orders. Last and average cost come
            // from the body line of the latest such order, which is why the loop writes those
            // prices back onto body lines.
            string resetItemStockQuery = @"
	                    update itemstock	
							SET 
							    AvailableQuantity = ifnull((select 
							    	sum(case when ISO.StockFlow = 1 THEN ISO.Quantity else
							    	case when ISO.stockFlow = 2 THEN -1 * ISO.Quantity else 0.00 END END) 
							    	from itemstockorders as ISO Inner Join documentsbodys AS DB On ISO.DetailGuid=DB.Guid where ISO.TaxPointDate < @p_taxpointdate and ISO.ItemKeyId = itemstock.ItemKeyId and ISO.WarehouseId = itemstock.WarehouseId),0),
							    CustomerOrderQuantity = ifnull((select 
							    	sum(case when ISO.StockFlow = 1 THEN ISO.CustomerOrderQuantity else
							    	case when ISO.stockFlow = 2 THEN -1 * ISO.CustomerOrderQuantity else 0.00 END END) 
							    	from itemstockorders as ISO Inner Join documentsbodys AS DB On ISO.DetailGuid=DB.Guid where ISO.TaxPointDate < @p_taxpointdate and ISO.ItemKeyId = itemstock.ItemKeyId and ISO.WarehouseId = itemstock.WarehouseId),0),
							    CustomerConsignmentQuantity = ifnull((select 
							    	sum(case when ISO.StockFlow = 1 THEN ISO.CustomerConsignmentQuantity else
							    	case when ISO.stockFlow = 2 THEN -1 * ISO.CustomerConsignmentQuantity else 0.00 END END) 
							    	from itemstockorders as ISO Inner Join documentsbodys AS DB On ISO.DetailGuid=DB.Guid where ISO.TaxPointDate < @p_taxpointdate and ISO.ItemKeyId = itemstock.ItemKeyId and ISO.WarehouseId = itemstock.WarehouseId),0), 
							    SupplierOrderQuantity = ifnull((select 
							    	sum(case when ISO.StockFlow = 1 THEN ISO.SupplierOrderQuantity else
							    	case when ISO.stockFlow = 2 THEN -1 * ISO.SupplierOrderQuantity else 0.00 END END) 
							    	from itemstockorders as ISO Inner Join documentsbodys AS DB On ISO.DetailGuid=DB.Guid where ISO.TaxPointDate < @p_taxpointdate and ISO.ItemKeyId = itemstock.ItemKeyId and ISO.WarehouseId = itemstock.WarehouseId),0), 
							    SupplierConsignmentQuantity = ifnull((select 
							    	sum(case when ISO.StockFlow = 1 THEN ISO.SupplierConsignmentQuantity else
							    	case when ISO.stockFlow = 2 THEN -1 * ISO.SupplierConsignmentQuantity else 0.00 END END) 
							    	from itemstockorders as ISO Inner Join documentsbodys AS DB On ISO.DetailGuid=DB.Guid where ISO.TaxPointDate < @p_taxpointdate and ISO.ItemKeyId = itemstock.ItemKeyId and ISO.WarehouseId = itemstock.WarehouseId),0),
							    LastEntrance = (select max(TaxPointDate) from itemstockorders where StockFlow = 1 and TaxPointDate < @p_taxpointdate and ItemKeyId = itemstock.ItemKeyId and WarehouseId = itemstock.WarehouseId),
							    LastExit = (select max(TaxPointDate) from itemstockorders where StockFlow =2 and TaxPointDate < @p_taxpointdate and ItemKeyId = itemstock.ItemKeyId and WarehouseId = itemstock.WarehouseId),
							    LastCostPrice = ifnull((select lastcostprice from documentsbodys inner join itemstockorders on documentsbodys.guid = itemstockorders.detailguid where itemstockorders.detailguid = documentsbodys.guid and itemstockorders.TaxPointDate < @p_taxpointdate and itemstockorders.ItemKeyId = itemstock.ItemKeyId and itemstockorders.WarehouseId = itemstock.WarehouseId order by itemstockorders.TaxPointDate desc limit 1),0),
							    AverageCostPrice = ifnull((select averagecostprice from documentsbodys inner join itemstockorders on documentsbodys.guid = itemstockorders.detailguid where itemstockorders.detailguid = documentsbodys.guid and itemstockorders.TaxPointDate < @p_taxpointdate and itemstockorders.ItemKeyId = itemstock.ItemKeyId and itemstockorders.WarehouseId = itemstock.WarehouseId order by itemstockorders.TaxPointDate desc limit 1),0)";
            // Rolls ItemStock up into Items. The average cost is weighted by available quantity:
            // 10 units at 4 and 30 at 6 give (40+180)/40 = 5.5. When total quantity is not
            // positive, the average is 0.
            string resetItemStockQuery2 = @"
	                    update items
						set
							AverageCostPrice = (select case when sum(availablequantity) > 0 then sum(availablequantity * averagecostprice) / Sum(AvailableQuantity) else 0 end from itemstock where itemstock.itemkeyid = items.keyid),
							CurrentStock = (select sum(availablequantity) from itemstock where itemstock.itemkeyid = items.keyid)";
            // Makes sure an ItemStock row exists for every item and warehouse pair. Existing pairs
            // are skipped by "insert or ignore", so calling Get inside the loop can find a row for
            // any warehouse.
            string createItemStockQuery = "insert or ignore into ItemStock(ItemKeyId, WarehouseId) Select items.KeyId, xconfigWarehouses.Id from Items, xconfigWarehouses;";
            // Stores the costs in force after a line is applied onto that body line, for later
            // rebuilds to read back.
            string updateLastPriceQuery = @"update DocumentsBodys set lastcostprice=@p_lastcostprice, averagecostPrice=@p_averagecostPrice where guid=@guid;";

            try
            {
                // Placeholders only; each slot is replaced with a new parameter before every
                // write-back.
                DbParameter[] myArgs2 = {
                    _currentDb.CreateParameter("@p_lastcostprice",decimal.Zero),
                    _currentDb.CreateParameter("@p_averagecostPrice",decimal.Zero),
                    _currentDb.CreateParameter("@guid",Guid.Empty)
                    };


                // Counts the replay rows by wrapping the main query as a subquery. The trailing
                // semicolon is cut off first, since it would break the wrapper. The count also
                // becomes the progress maximum.
                DataRow rowCount = _currentDb.GetDataRow("SELECT COUNT(ItemKeyId)  as RowCount FROM (" + query.Remove(query.LastIndexOf(';')) + ") as ABC;", myArgs);


                int totalCount = 0;
                if (rowCount != null && !rowCount.IsNull("RowCount"))
                {
                    totalCount = Convert.ToInt32(rowCount["RowCount"]);
                }

                // With nothing to replay, stock tables are left untouched, including orders dated
                // on or after the rebuild date.
                if (totalCount == 0)
                {
                    return;
                }

                // Order matters: the ItemStock reset reads older orders, missing rows are created,
                // later orders are deleted, and Items are rolled up from the reset ItemStock
                // before replay starts.
                _currentDb.ExecuteCommand(resetItemStockQuery, myArgs);
                _currentDb.ExecuteCommand(createItemStockQuery);
                _currentDb.ExecuteCommand(cleanItemStockOrdersQuery, myArgs);
                _currentDb.ExecuteCommand(resetItemStockQuery2);
                dtOpinventory = _currentDb.GetDataTable(query, myArgs);

                int processedRecords = 0;
                // Columns are read by position, so the indices below must follow the select list
                // of the query: 0 item, 1 origin warehouse, 2 quantity, 3 flow, 4 behaviour, 5 tax
                // point date, 7 document, 8 body Guid, 9 origin body Guid, 11 type id, 12
                // destination warehouse, 13 net amount.
                for (int i = 0; i < dtOpinventory.Rows.Count; i++)
                {
                    StockOperation stockOrder = new StockOperation();
                    int warehouseDestino = 0;

                    stockOrder.ItemKeyId = dtOpinventory.Rows[i][0].ToString();
                    stockOrder.WarehouseId = Convert.ToInt32(dtOpinventory.Rows[i][1].ToString());
                    stockOrder.Quantity = Convert.ToDecimal(dtOpinventory.Rows[i][2].ToString());
                    stockOrder.StockFlow = (StockFlow)Convert.ToInt32(dtOpinventory.Rows[i][3].ToString());
                    stockOrder.StockBehaviour = (StockBehaviour)Convert.ToInt32(dtOpinventory.Rows[i][4].ToString());
                    stockOrder.OperationDate = Convert.ToDateTime(dtOpinventory.Rows[i][5].ToString());
                    stockOrder.DocumentGuid = Guid.Parse(dtOpinventory.Rows[i][7].ToString());
                    stockOrder.DetailGuid = Guid.Parse(dtOpinventory.Rows[i][8].ToString());

                    warehouseDestino = Convert.ToInt32(dtOpinventory.Rows[i][12].ToString());
                    int typeId = Convert.ToInt32(dtOpinventory.Rows[i][11]);
                    decimal bodyValue = Convert.ToDecimal(dtOpinventory.Rows[i][13]);
                    decimal lastCostPrice = 0;
                    // When the line's document type is absent from the global list, lastCostPrice
                    // stays 0 and the operation's own LastCostPrice is left unset.
                    var xConfigDocument = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == typeId);
                    if (xConfigDocument != null)
                    {
                        ItemStock itemStock = Get(stockOrder.ItemKeyId, stockOrder.WarehouseId);
                        // For DocumentType 1 with one of the listed invoice types, the unit cost
                        // comes from the line itself. Every other case keeps the item's current
                        // last cost in that warehouse, or 0 when no ItemStock row is found.
                        if (xConfigDocument.DocumentType == 1)
                        {
                            stockOrder.EntityType = 1;
                            if (xConfigDocument.InvoiceType == "FTF" || xConfigDocument.InvoiceType == "FSF" || xConfigDocument.InvoiceType == "FRF" || xConfigDocument.InvoiceType == "VDF")
                            {
                                // Net amount divided by quantity, e.g. 150 / 10 = 15. A zero or
                                // negative amount or quantity falls back to the stored cost, which
                                // also avoids dividing by zero.
                                if (stockOrder.Quantity > decimal.Zero && bodyValue > decimal.Zero)
                                {
                                    stockOrder.LastCostPrice = bodyValue / stockOrder.Quantity;
                                }
                                else
                                {
                                    stockOrder.LastCostPrice = itemStock == null ? 0 : itemStock.LastCostPrice;
                                }
                            }
                            else
                            {
                                stockOrder.LastCostPrice = itemStock == null ? 0 : itemStock.LastCostPrice;
                            }
                        }
                        else
                        {
                            stockOrder.LastCostPrice = itemStock == null ? 0 : itemStock.LastCostPrice;
                        }
                        lastCostPrice = stockOrder.LastCostPrice;
                    }

                    // Component rows repeat their parent line's body Guid, so only the first row
                    // seen for a Guid is kept for reference lookups.
                    if (!dOpInventory.ContainsKey(stockOrder.DetailGuid))
                    {
                        dOpInventory.Add(stockOrder.DetailGuid, stockOrder);
                    }

                    // CurrentValue counts every row read, whatever its flow, so it reaches
                    // MaxValue when the last row is processed.
                    if (ItemStockProgress != null)
                    {
                        ItemStockProgress(this, new ProgressInfoEvent { MaxValue = totalCount, CurrentValue = ++processedRecords });
                    }

                    if ((stockOrder.StockFlow == StockFlow.ingoing || stockOrder.StockFlow == StockFlow.outgoing))
                    {
                        // A line derived from an earlier line undoes that line's effect first. The
                        // earlier operation is cloned with this line's quantity and document and
                        // its direction flipped, then applied and recorded. Example: an earlier
                        // ingoing line of 10 followed by a derived line of 4 first books an
                        // outgoing 4. Flows other than ingoing and outgoing are kept as they are
                        // and still applied, unless nottospecified.
                        if (dtOpinventory.Rows[i][9] != DBNull.Value)
                        {
                            Guid detailguid = Guid.Parse(dtOpinventory.Rows[i][9].ToString());
                            // References to lines dated before the rebuild date are not in the
                            // dictionary, so nothing is reversed for them here.
                            if (dOpInventory.ContainsKey(detailguid))
                            {
                                StockOperation stockorderclone = dOpInventory[detailguid].Clone();
                                stockorderclone.Quantity = stockOrder.Quantity;
                                stockorderclone.DocumentGuid = stockOrder.DocumentGuid;
                                if (stockorderclone.StockFlow == StockFlow.ingoing)
                                {
                                    stockorderclone.StockFlow = StockFlow.outgoing;
                                }
                                else if (stockorderclone.StockFlow == StockFlow.outgoing)
                                {
                                    stockorderclone.StockFlow = StockFlow.ingoing;
                                }
                                if (stockorderclone.StockFlow != StockFlow.nottospecified)
                                {
                                    ApplyStockOrder(stockorderclone, false, 0.0m);
                                    InsertItemStockOrder(stockorderclone);
                                }
                            }
                        }
                        // The line's own movement is applied and recorded after any reversal, so
                        // the reversal reaches stock first.
                        ApplyStockOrder(stockOrder, false, 0.0m);
                        InsertItemStockOrder(stockOrder);
                        // Reads the stock row again after applying, so the average cost written
                        // back includes this movement.
                        ItemStock acItem = Get(stockOrder.ItemKeyId, stockOrder.WarehouseId);

                        myArgs2[0] = _currentDb.CreateParameter("@p_lastcostprice", lastCostPrice);
                        myArgs2[1] = _currentDb.CreateParameter("@p_averagecostPrice", acItem.AverageCostPrice);
                        myArgs2[2] = _currentDb.CreateParameter("@guid", stockOrder.DetailGuid);
                        _currentDb.ExecuteCommand(updateLastPriceQuery, myArgs2);
                    }
                    else if (stockOrder.StockFlow == StockFlow.transfer)
                    {
                        // A transfer becomes two movements on one clone: outgoing from the origin
                        // warehouse, then the same object is switched to ingoing at the
                        // destination warehouse. Each is inserted before it is applied. No cost is
                        // written back for transfers.
                        StockOperation stockorderclone = stockOrder.Clone();
                        stockorderclone.StockFlow = StockFlow.outgoing;
                        InsertItemStockOrder(stockorderclone);
                        ApplyStockOrder(stockorderclone, false, 0.0m);
                        stockorderclone.StockFlow = StockFlow.ingoing;
                        stockorderclone.WarehouseId = warehouseDestino;
                        InsertItemStockOrder(stockorderclone);
                        ApplyStockOrder(stockorderclone, false, 0.0m);
                    }
                    else if (stockOrder.StockFlow == StockFlow.inventory)
                    {
                        StockOperation stockorderclone = stockOrder.Clone();
                        // Gets the stock as of the operation date. The counted quantity is turned
                        // into the difference from it: counted 8 against 10 available books
                        // outgoing 2, and counted 12 books ingoing 2.
                        ItemStock prevItem = Get(stockOrder.ItemKeyId, stockOrder.WarehouseId, stockOrder.OperationDate);
                        if (stockorderclone.Quantity < prevItem.AvailableQuantity)
                        {
                            stockorderclone.StockFlow = StockFlow.outgoing;
                            stockorderclone.Quantity = prevItem.AvailableQuantity - stockorderclone.Quantity;
                        }
                        else
                        {
                            stockorderclone.StockFlow = StockFlow.ingoing;
                            stockorderclone.Quantity = stockorderclone.Quantity - prevItem.AvailableQuantity;
                        }
                        // Equal counts give a zero difference, and nothing is booked. This also
                        // keeps the division below away from zero.
                        if (stockorderclone.Quantity > 0)
                        {
                            // The line's net amount is spread over the difference only: an amount
                            // of 30 for a difference of 2 gives a unit cost of 15, used as both
                            // last and average cost. Unlike other flows, this is applied with the
                            // flag set to true.
                            stockorderclone.LastCostPrice = bodyValue / stockorderclone.Quantity;
                            stockorderclone.AverageCostPrice = stockorderclone.LastCostPrice;
                            InsertItemStockOrder(stockorderclone);
                            ApplyStockOrder(stockorderclone, true, 0m);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs before rethrowing, so the caller still sees the failure.
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// True when at least one stock order dated on or after TaxPointDate belongs to a document
        /// whose type has DocumentType 3 and StockFlow 5. The full DateTime is bound here, so its
        /// time of day counts in the comparison.
        /// </summary>
        public bool HasPosteriorInventories(DateTime TaxPointDate)
        {
            string query = @"SELECT 
                            COUNT(*)
                        FROM
                            ItemStockOrders AS ISO
                                INNER JOIN
                            DocumentsHeaders AS DH ON ISO.DocumentGuid = DH.Guid
                                INNER JOIN
                            xconfigdocumentstypes AS DOCS ON DH.DocumentTypeId = DOCS.Id
                        WHERE DOCS.DocumentType=3 AND DOCS.StockFlow=5 and ISO.TaxPointDate>=@p_taxpointdate;";
            DbParameter[] myArgs = {
                _currentDb.CreateParameter("@p_taxpointdate",TaxPointDate),
                };
            object result = _currentDb.ExecuteScalarCommand(query, myArgs);
            int rowCount = 0;
            // A null or DBNull scalar counts as zero rows, so the method returns false rather than
            // throwing.
            if (result is DBNull)
            {
                rowCount = 0;
            }
            else if (result == null)
            {
                rowCount = 0;
            }
            else
            {
                rowCount = Convert.ToInt32(result);
            }
            return rowCount > 0;
        }

        /// <summary>
        /// Returns the latest tax point date among stock orders of documents with DocumentType 3
        /// and StockFlow 5. When there are none, MAX yields NULL and DateTime.MinValue is returned,
        /// so callers can compare against it without a null check.
        /// </summary>
        public DateTime GetLastInventoryDate()
        {
            string query = @"SELECT 
                            Max(ISO.TaxPointDate)
                        FROM
                            ItemStockOrders AS ISO
                                INNER JOIN
                            DocumentsHeaders AS DH ON ISO.DocumentGuid = DH.Guid
                                INNER JOIN
                            xconfigdocumentstypes AS DOCS ON DH.DocumentTypeId = DOCS.Id
                        WHERE DOCS.DocumentType=3 AND DOCS.StockFlow=5;";
            object result = _currentDb.ExecuteScalarCommand(query);

            if (result is DBNull)
            {
                return DateTime.MinValue;
            }
            else if (result == null)
            {
                return DateTime.MinValue;
            }
            else
                return (DateTime)result;
        }

        /// <summary>
        /// Lists item, warehouse and date combinations where another document moved stock strictly
        /// after this document's earliest line for that item and origin warehouse. An equal
        /// timestamp does not count.
        /// </summary>
        public List<StockOperation> GetItemsWithPosteriorTransactions(Guid documentGuid)
        {
            List<StockOperation> operations = new List<StockOperation>();
            // The inner query takes, per item, origin warehouse and attribute code of the
            // document, the earliest tax point date. The join matches on item and warehouse only,
            // so the attribute code is carried into each result row rather than filtered on.
            // DISTINCT collapses repeated stock orders that share an item, warehouse, date and
            // code.
            string query = @"SELECT DISTINCT
                            iso.ItemKeyId, iso.WarehouseId, iso.taxPointDate, items.attributeCode
                        FROM
                            itemStockOrders AS iso
                                INNER JOIN
                            (SELECT 
                                db.itemKeyId,
                                    MIN(taxpointDate) AS taxPointDate,
                                    db.Originwarehouse,
                                    ifnull(iad.StockAttributeCode, '') as attributeCode
                            FROM
                                documentsBodys AS db
	                        LEFT JOIN
		                        itemattributedetails as iad ON db.guid = iad.detailguid
                            WHERE
                                db.documentGuid = @p_documentGuid
                            GROUP BY db.ItemKeyId, db.Originwarehouse, iad.StockAttributeCode) AS items ON iso.ItemKeyId = items.ItemKeyId
                                AND iso.warehouseId = items.OriginWarehouse
                        WHERE
                            (DATE(iso.TaxPointDate) > DATE(items.TaxPointDate)
                             OR (DATE(iso.TaxPointDate) = DATE(items.TaxPointDate) AND TIME(iso.TaxPointDate) > TIME(items.TaxPointDate)))
                             AND iso.documentGuid <> @p_documentGuid;";
            // The Guid is bound as text, matching how it is compared with the stored documentGuid
            // columns.
            DbParameter[] myArgs = { _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()) };
            using (DataTable dt = _currentDb.GetDataTable(query, myArgs))
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Field<int> and Field<DateTime> need the provider to return those exact
                    // column types, or the cast throws.
                    StockOperation so = new StockOperation { ItemKeyId = dt.Rows[i][0].ToString(), WarehouseId = dt.Rows[i].Field<int>(1), OperationDate = dt.Rows[i].Field<DateTime>(2), AttributeCode = dt.Rows[i][3].ToString() };
                    operations.Add(so);
                }
            }
            return operations;
        }

        /// <summary>
        /// Inserts stock orders for one document's lines and for the components of its composed
        /// items. Optionally, it then recalculates composed items' average cost from their
        /// components.
        /// </summary>
        public void InsertStockOrdersForDocument(Guid documentGuid)
        {
            DbParameter[] myArgs = { _currentDb.CreateParameter("@p_guid", documentGuid.ToString()) };
            // Quantity goes into one bucket chosen by StockBehavior: 0 is on-hand quantity, 1 is
            // customer order and 2 is customer consignment. The supplier buckets are always 0.
            // Body rows take StockFlow from the body line, while component rows take it from the
            // document type. Components are included only when the component item has StockControl
            // 1; their quantity is component quantity times line quantity.
            string queryItemStockOrders = @"insert into itemstockorders
	                            (ItemKeyId,
	                            WarehouseId,
	                            DocumentGuid,
	                            DetailGuid,
	                            Quantity,
	                            CustomerOrderQuantity,
	                            CustomerConsignmentQuantity,
	                            SupplierOrderQuantity,
	                            SupplierConsignmentQuantity,
	                            StockFlow,
	                            TaxPointDate)
                            Select 
                                ItemKeyId,
                                originWarehouse,
                                DocumentGuid,
                                Guid,
	                            Case When StockBehavior=0 then Quantity else 0 end as quantity,
                                Case When StockBehavior=1 then Quantity else 0 end as CustomerOrderQuantity,
                                Case When StockBehavior=2 then Quantity else 0 end as CustomerConsignmentQuantity,
                                0 as SupplierOrderQuantity,
                                0 as SupplierConsignmentQuantity,
                                Stockflow,
                                TaxPointDate
                            from DocumentsBodys 
							where 
								StockFlow <> 0 and 
								DocumentGuid=@p_guid
							union all
							select
								ic.CompositionKeyId as ItemKeyId,
								db.originWarehouse as originWarehouse,
								db.DocumentGuid as DocumentGuid,
								db.Guid as Guid,
							    Case When db.StockBehavior=0 then ic.Quantity * db.Quantity else 0 end as quantity,
							    Case When db.StockBehavior=1 then ic.Quantity * db.Quantity else 0 end as CustomerOrderQuantity,
							    Case When db.StockBehavior=2 then ic.Quantity * db.Quantity else 0 end as CustomerConsignmentQuantity,
							    0 as SupplierOrderQuantity,
							    0 as SupplierConsignmentQuantity,
							    dt.Stockflow as StockFlow,
							    db.TaxPointDate	as TaxPointDate
								from ItemsComposition ic
								inner join DocumentsBodys db on
									ic.ItemKeyId = db.ItemKeyId
								left join Items on
									items.KeyId = ic.CompositionKeyId
								left join XConfigDocumentsTypes dt on
									db.DocumentTypeId = dt.Id
								where
									items.StockControl = 1 and
									dt.StockFlow <> 0 and
									db.DocumentGuid = @p_guid;";
            _currentDb.ExecuteCommand(queryItemStockOrders, myArgs);
            // The average-cost recalculation runs only when the configuration flag is on and the
            // database type is MySQL; otherwise only the stock orders are inserted.
            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.CalculateItemAveragePriceByComposition)
            {
                if (IniFile.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    // Sets each composed item's average cost to the sum, over its components, of
                    // component quantity times the component item's average cost. For example, 2 ×
                    // 3 + 1 × 4 = 10. Only items on this document with a stock-moving type are
                    // updated.
                    string queryitemaverageprice = @"
							update items iu
							inner join (
							select
								guid,
								itemKeyId,
								Quantity,
								sum(Cost) as Cost
								from 
								(
								select
									db.Guid as Guid,
									db.Quantity as Quantity,
									ic.CompositionKeyId as CItemKeyId,
									ic.Quantity as CQuantity,
									i2.AverageCostPrice as CAverage,
									db.originWarehouse as originWarehouse,
									db.ItemKeyId as ItemKeyId,
									ic.Quantity * i2.AverageCostPrice as Cost
									from ItemsComposition ic
									left join DocumentsBodys db on
										ic.ItemKeyId = db.ItemKeyId
									left join Items on
										items.KeyId = ic.CompositionKeyId
									left join XConfigDocumentsTypes dt on
										db.DocumentTypeId = dt.Id
									left join itemscomplements ic2 on
										ic2.ItemKeyid = db.ItemKeyId
									left join items i2 on
										ic.CompositionKeyId = i2.KeyId
									where
										dt.StockFlow <> 0 and
										db.DocumentGuid = @p_guid
									) tabx
									group by guid, itemkeyid, Quantity
								) tabY
								on
									taby.ItemKeyId = iu.KeyId
								set
									iu.AverageCostPrice = Cost;";
                    // A new parameter object is built for this second command instead of passing
                    // the one already bound to the first.
                    myArgs[0] = _currentDb.CreateParameter("@p_guid", documentGuid.ToString());
                    _currentDb.ExecuteCommand(queryitemaverageprice, myArgs);
                }
            }
        }

    }
}
