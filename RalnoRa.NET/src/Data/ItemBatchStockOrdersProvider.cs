using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Entities.Items;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The batch movements of document lines (table ItemBatchStockOrders) and the stock per batch
    /// and warehouse they give (table ItemBatchStock). As in ItemStockOrders, a movement's
    /// quantity is stored in Quantity for stock and in the consignment columns for consignment
    /// (customer side when going out, supplier side when coming in); orders move no batch.
    /// </summary>
    public class ItemBatchStockOrdersProvider
    {
        private readonly DbUniversal _currentDb;

        /// <summary>
        /// The movements this provider made to undo others (reversed or read back as undo): they
        /// are applied to the stock but never stored, as the entity has no mark for it.
        /// </summary>
        private readonly HashSet<ItemBatchStockOrders> _undoOrders = new HashSet<ItemBatchStockOrders>();

        public ItemBatchStockOrdersProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemBatchStockOrdersProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The batch movements of the lines (and, with includeComponents, of the components of
        /// composite lines). With reverse each movement undoes the line's.
        /// </summary>
        public List<ItemBatchStockOrders> GenerateBatchOrders(List<SalesDocumentDetail> details, XConfigDocumentsTypesBE documentType, bool reverse, bool includeComponents)
        {
            return StockOrderLines.LinesAndComponents(details, includeComponents)
                .SelectMany(line => GenerateBatchOrder(line, documentType, reverse, false)).ToList();
        }

        /// <summary>
        /// One movement per batch of the line, in the line's warehouse and at its tax point date;
        /// none for a line without batches or stock flow, or of a type that moves orders. A
        /// transfer leaves the origin warehouse and enters the destination one. With forceZero
        /// batches of no quantity still give a movement.
        /// </summary>
        public List<ItemBatchStockOrders> GenerateBatchOrder(SalesDocumentDetail detail, XConfigDocumentsTypesBE documentType, bool reverse, bool forceZero)
        {
            var result = new List<ItemBatchStockOrders>();
            if (detail == null || detail.Batches == null || detail.Batches.Count == 0)
                return result;

            var flow = detail.StockFlow != StockFlow.none ? detail.StockFlow : (StockFlow)(documentType?.StockFlow ?? 0);
            var behaviour = documentType != null ? (StockBehaviour)documentType.StockBehaviour : StockBehaviour.Available;
            if (flow == StockFlow.none || behaviour == StockBehaviour.Order)
                return result;

            foreach (var batch in detail.Batches.Where(x => x != null && !string.IsNullOrEmpty(x.KeyId)))
            {
                if (batch.Quantity == 0 && !forceZero)
                    continue;

                Guid batchGuid = batch.Guid != Guid.Empty ? batch.Guid : FindBatchGuid(batch.KeyId, batch.ItemKeyId ?? detail.ItemKeyId);
                if (batchGuid == Guid.Empty)
                    continue;

                if (flow == StockFlow.transfer)
                {
                    int from = reverse ? detail.DestinationWarehouse : detail.OriginWarehouse;
                    int to = reverse ? detail.OriginWarehouse : detail.DestinationWarehouse;
                    result.Add(NewOrder(detail, batchGuid, batch.Quantity, from, StockFlow.outgoing, behaviour));
                    if (to != 0)
                        result.Add(NewOrder(detail, batchGuid, batch.Quantity, to, StockFlow.ingoing, behaviour));
                    continue;
                }

                var orderFlow = flow;
                if (reverse && flow == StockFlow.ingoing)
                    orderFlow = StockFlow.outgoing;
                else if (reverse && flow == StockFlow.outgoing)
                    orderFlow = StockFlow.ingoing;
                result.Add(NewOrder(detail, batchGuid, batch.Quantity, detail.OriginWarehouse, orderFlow, behaviour));
            }
            if (reverse)
                _undoOrders.UnionWith(result);
            return result;
        }

        /// <summary>
        /// The movements stored for a document; with asUndo turned round so that applying them
        /// undoes the document.
        /// </summary>
        public List<ItemBatchStockOrders> GetStockOperations(Guid documentGuid, bool asUndo)
        {
            var result = new List<ItemBatchStockOrders>();
            var table = _currentDb.GetDataTable("SELECT * FROM ItemBatchStockOrders WHERE DocumentGuid = @p_documentGuid ORDER BY Id;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
            if (table == null)
                return result;
            foreach (DataRow row in table.Rows)
            {
                var order = new ItemBatchStockOrders
                {
                    Id = Convert.ToInt32(row["Id"]),
                    BatchGuid = Guid.Parse(row["BatchGuid"].ToString()),
                    DocumentGuid = documentGuid,
                    DetailGuid = Guid.Parse(row["DetailGuid"].ToString()),
                    WarehouseId = row.IsNull("WarehouseId") ? 0 : Convert.ToInt32(row["WarehouseId"]),
                    Quantity = row.IsNull("Quantity") ? 0m : Convert.ToDecimal(row["Quantity"]),
                    CustomerConsignmentQuantity = row.IsNull("CustomerConsignmentQuantity") ? 0m : Convert.ToDecimal(row["CustomerConsignmentQuantity"]),
                    SupplierConsignmentQuantity = row.IsNull("SupplierConsignmentQuantity") ? 0m : Convert.ToDecimal(row["SupplierConsignmentQuantity"]),
                    StockFlow = row.IsNull("StockFlow") ? StockFlow.none : (StockFlow)Convert.ToInt32(row["StockFlow"]),
                    TaxPointDate = row.IsNull("TaxPointDate") ? DateTime.MinValue : Convert.ToDateTime(row["TaxPointDate"])
                };
                if (asUndo)
                {
                    _undoOrders.Add(order);
                    if (order.StockFlow == StockFlow.ingoing)
                        order.StockFlow = StockFlow.outgoing;
                    else if (order.StockFlow == StockFlow.outgoing)
                        order.StockFlow = StockFlow.ingoing;
                }
                result.Add(order);
            }
            return result;
        }

        /// <summary>
        /// Removes the stored movements of these lines (same document, line and batch).
        /// </summary>
        public void DeleteStockOrders(List<ItemBatchStockOrders> stockOrders)
        {
            if (stockOrders == null)
                return;
            foreach (var order in stockOrders)
            {
                _currentDb.ExecuteCommand("DELETE FROM ItemBatchStockOrders WHERE DocumentGuid = @p_documentGuid AND DetailGuid = @p_detailGuid AND BatchGuid = @p_batchGuid;",
                    _currentDb.CreateParameter("@p_documentGuid", order.DocumentGuid.ToString()),
                    _currentDb.CreateParameter("@p_detailGuid", order.DetailGuid.ToString()),
                    _currentDb.CreateParameter("@p_batchGuid", order.BatchGuid.ToString()));
            }
        }

        /// <summary>
        /// Removes every batch movement stored for the document.
        /// </summary>
        public void DeleteBatchStockOrders(Guid documentGuid)
        {
            _currentDb.ExecuteCommand("DELETE FROM ItemBatchStockOrders WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
        }

        /// <summary>
        /// Applies the movements to the batch stock and stores every movement that is not an undo.
        /// With validateStock (dropped while
        /// offline) an exit that leaves a batch below zero in a warehouse that does not allow
        /// negative stock is refused.
        /// </summary>
        public void ApplyStockOrders(List<ItemBatchStockOrders> stockOrders, bool validateStock)
        {
            if (stockOrders == null)
                return;
            if (validateStock)
                validateStock = !GlobalVars.IsOffline;

            foreach (var order in stockOrders)
            {
                if (order.StockFlow == StockFlow.none)
                    continue;

                decimal quantity = order.Quantity + order.CustomerConsignmentQuantity + order.SupplierConsignmentQuantity;
                var row = _currentDb.GetDataRow("SELECT AvailableQuantity, FirstEntryDate, LastEntryDate, LastExitDate FROM ItemBatchStock WHERE Guid = @p_guid AND WarehouseId = @p_warehouseId;",
                    _currentDb.CreateParameter("@p_guid", order.BatchGuid.ToString()),
                    _currentDb.CreateParameter("@p_warehouseId", order.WarehouseId));
                decimal available = row == null || row.IsNull("AvailableQuantity") ? 0m : Convert.ToDecimal(row["AvailableQuantity"]);
                DateTime? firstEntry = row == null || row.IsNull("FirstEntryDate") ? (DateTime?)null : Convert.ToDateTime(row["FirstEntryDate"]);
                DateTime? lastEntry = row == null || row.IsNull("LastEntryDate") ? (DateTime?)null : Convert.ToDateTime(row["LastEntryDate"]);
                DateTime? lastExit = row == null || row.IsNull("LastExitDate") ? (DateTime?)null : Convert.ToDateTime(row["LastExitDate"]);
                DateTime date = order.TaxPointDate;
                switch (order.StockFlow)
                {
                    case StockFlow.outgoing:
                        available -= quantity;
                        if (validateStock && available < 0 && !NegativeStockAllowed(order.WarehouseId))
                            throw new InvalidOperationException(string.Format("Stock of batch {0} in warehouse {1} would become negative ({2}).",
                                order.BatchGuid, order.WarehouseId, available));
                        if (!lastExit.HasValue || lastExit.Value < date)
                            lastExit = date;
                        break;
                    default:
                        // An entry adds; a count or an inventory sets the quantity.
                        available = order.StockFlow == StockFlow.ingoing ? available + quantity : quantity;
                        if (!lastEntry.HasValue || lastEntry.Value < date)
                            lastEntry = date;
                        if (!firstEntry.HasValue || firstEntry.Value > date)
                            firstEntry = date;
                        break;
                }

                _currentDb.ExecuteCommand(row == null
                        ? @"INSERT INTO ItemBatchStock (Guid, WarehouseId, AvailableQuantity, FirstEntryDate, LastEntryDate, LastExitDate)
                            VALUES (@p_guid, @p_warehouseId, @p_quantity, @p_firstEntry, @p_lastEntry, @p_lastExit);"
                        : @"UPDATE ItemBatchStock SET AvailableQuantity = @p_quantity, FirstEntryDate = @p_firstEntry, LastEntryDate = @p_lastEntry, LastExitDate = @p_lastExit
                            WHERE Guid = @p_guid AND WarehouseId = @p_warehouseId;",
                    _currentDb.CreateParameter("@p_guid", order.BatchGuid.ToString()),
                    _currentDb.CreateParameter("@p_warehouseId", order.WarehouseId),
                    _currentDb.CreateParameter("@p_quantity", available),
                    _currentDb.CreateParameter("@p_firstEntry", firstEntry.HasValue ? (object)firstEntry.Value : DBNull.Value),
                    _currentDb.CreateParameter("@p_lastEntry", lastEntry.HasValue ? (object)lastEntry.Value : DBNull.Value),
                    _currentDb.CreateParameter("@p_lastExit", lastExit.HasValue ? (object)lastExit.Value : DBNull.Value));

                if (!_undoOrders.Contains(order))
                    InsertBatchStockOrder(order);
            }
        }

        /// <summary>
        /// The first entry, last entry and last exit of each batch and warehouse moved, read again
        /// from the stored movements (after a document's movements were removed and written
        /// again the kept dates may be ones that no longer exist).
        /// </summary>
        public void RecalcItemBatchStockDates(List<ItemBatchStockOrders> stockOrders)
        {
            if (stockOrders == null)
                return;
            foreach (var key in stockOrders.Select(x => new { x.BatchGuid, x.WarehouseId }).Distinct())
            {
                _currentDb.ExecuteCommand(@"UPDATE ItemBatchStock SET
                        FirstEntryDate = (SELECT MIN(TaxPointDate) FROM ItemBatchStockOrders WHERE BatchGuid = @p_guid AND WarehouseId = @p_warehouseId AND StockFlow = 1),
                        LastEntryDate = (SELECT MAX(TaxPointDate) FROM ItemBatchStockOrders WHERE BatchGuid = @p_guid AND WarehouseId = @p_warehouseId AND StockFlow = 1),
                        LastExitDate = (SELECT MAX(TaxPointDate) FROM ItemBatchStockOrders WHERE BatchGuid = @p_guid AND WarehouseId = @p_warehouseId AND StockFlow = 2)
                    WHERE Guid = @p_guid AND WarehouseId = @p_warehouseId;",
                    _currentDb.CreateParameter("@p_guid", key.BatchGuid.ToString()),
                    _currentDb.CreateParameter("@p_warehouseId", key.WarehouseId));
            }
        }

        private ItemBatchStockOrders NewOrder(SalesDocumentDetail detail, Guid batchGuid, decimal quantity, int warehouseId, StockFlow flow, StockBehaviour behaviour)
        {
            bool consignment = behaviour == StockBehaviour.Consignment;
            return new ItemBatchStockOrders
            {
                BatchGuid = batchGuid,
                DocumentGuid = detail.DocumentGuid,
                DetailGuid = detail.Guid,
                WarehouseId = warehouseId,
                Quantity = consignment ? 0m : quantity,
                CustomerConsignmentQuantity = consignment && flow == StockFlow.outgoing ? quantity : 0m,
                SupplierConsignmentQuantity = consignment && flow == StockFlow.ingoing ? quantity : 0m,
                StockFlow = flow,
                TaxPointDate = detail.TaxPointDate
            };
        }

        private void InsertBatchStockOrder(ItemBatchStockOrders order)
        {
            _currentDb.ExecuteCommand(@"INSERT INTO ItemBatchStockOrders (BatchGuid, DocumentGuid, DetailGuid, WarehouseId, Quantity, CustomerConsignmentQuantity,
                    SupplierConsignmentQuantity, StockFlow, TaxPointDate)
                VALUES (@p_batchGuid, @p_documentGuid, @p_detailGuid, @p_warehouseId, @p_quantity, @p_customerConsignmentQuantity,
                    @p_supplierConsignmentQuantity, @p_stockFlow, @p_taxPointDate);",
                _currentDb.CreateParameter("@p_batchGuid", order.BatchGuid.ToString()),
                _currentDb.CreateParameter("@p_documentGuid", order.DocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_detailGuid", order.DetailGuid.ToString()),
                _currentDb.CreateParameter("@p_warehouseId", order.WarehouseId),
                _currentDb.CreateParameter("@p_quantity", order.Quantity),
                _currentDb.CreateParameter("@p_customerConsignmentQuantity", order.CustomerConsignmentQuantity),
                _currentDb.CreateParameter("@p_supplierConsignmentQuantity", order.SupplierConsignmentQuantity),
                _currentDb.CreateParameter("@p_stockFlow", (int)order.StockFlow),
                _currentDb.CreateParameter("@p_taxPointDate", order.TaxPointDate));
        }

        private Guid FindBatchGuid(string batchKeyId, string itemKeyId)
        {
            var row = _currentDb.GetDataRow("SELECT Guid FROM ItemBatch WHERE KeyId = @p_keyId AND ItemKeyId = @p_itemKeyId;",
                _currentDb.CreateParameter("@p_keyId", batchKeyId),
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId ?? string.Empty));
            Guid guid;
            return row != null && Guid.TryParse(row["Guid"].ToString(), out guid) ? guid : Guid.Empty;
        }

        private static bool NegativeStockAllowed(int warehouseId)
        {
            var warehouse = GlobalVars.GlobalListWarehouses?.FirstOrDefault(x => x.Id == warehouseId);
            return warehouse == null || warehouse.AllowNegativeStock;
        }
    }
}
