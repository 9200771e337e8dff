using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Entities.Items;

namespace RalnoRa.Data
{
    /// <summary>
    /// The stock movements of the batches of the documents' lines: they are kept in
    /// ItemBatchStockOrders and move the quantities of ItemBatchStock, one row per batch and
    /// warehouse, with the dates of its first and last entry and last exit. Mirrors the item
    /// movements of ItemStockProvider; a transfer is kept as its exit and its entry.
    /// </summary>
    public class ItemBatchStockOrdersProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemBatchStockOrdersProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The movements of the batches of the lines (and, with includeComponents, of their
        /// components); with reverse each one undoes the line's.
        /// </summary>
        public List<ItemBatchStockOrders> GenerateBatchOrders(List<SalesDocumentDetail> details, XConfigDocumentsTypesBE documentType, bool reverse, bool includeComponents)
        {
            var result = new List<ItemBatchStockOrders>();
            if (details == null)
                return result;
            foreach (var detail in details)
            {
                result.AddRange(GenerateBatchOrder(detail, documentType, reverse, false));
                if (includeComponents && detail.Components != null)
                {
                    foreach (var component in detail.Components)
                        result.AddRange(GenerateBatchOrder(component, documentType, reverse, false));
                }
            }
            return result;
        }

        /// <summary>
        /// The movements of the batches of one line, none for a line without batches or without a
        /// stock flow (or with a zero quantity unless forceZero).
        /// </summary>
        public List<ItemBatchStockOrders> GenerateBatchOrder(SalesDocumentDetail detail, XConfigDocumentsTypesBE documentType, bool reverse, bool forceZero)
        {
            var result = new List<ItemBatchStockOrders>();
            if (detail == null || detail.Batches == null)
                return result;

            var flow = detail.StockFlow != StockFlow.none ? detail.StockFlow : (StockFlow)(documentType?.StockFlow ?? 0);
            if (flow == StockFlow.none)
                return result;

            foreach (var batch in detail.Batches)
            {
                if (batch.Quantity == 0 && !forceZero)
                    continue;

                var order = new ItemBatchStockOrders
                {
                    BatchGuid = batch.Guid,
                    DocumentGuid = detail.DocumentGuid,
                    DetailGuid = detail.Guid,
                    WarehouseId = detail.OriginWarehouse,
                    Quantity = batch.Quantity,
                    StockFlow = flow,
                    TaxPointDate = detail.TaxPointDate
                };
                if (documentType != null && (StockBehaviour)documentType.StockBehaviour == StockBehaviour.Consignment && (flow == StockFlow.ingoing || flow == StockFlow.outgoing))
                {
                    if (flow == StockFlow.ingoing)
                        order.SupplierConsignmentQuantity = batch.Quantity;
                    else
                        order.CustomerConsignmentQuantity = batch.Quantity;
                    order.Quantity = 0;
                }

                if (flow == StockFlow.transfer)
                {
                    var exit = order.Clone();
                    exit.StockFlow = StockFlow.outgoing;
                    var entry = order.Clone();
                    entry.StockFlow = StockFlow.ingoing;
                    entry.WarehouseId = detail.DestinationWarehouse;
                    result.Add(reverse ? Reverse(exit) : exit);
                    result.Add(reverse ? Reverse(entry) : entry);
                }
                else
                {
                    result.Add(reverse ? Reverse(order) : order);
                }
            }
            return result;
        }

        /// <summary>
        /// The movements stored for a document; with asUndo turned round so that applying them
        /// undoes the document.
        /// </summary>
        public List<ItemBatchStockOrders> GetStockOperations(Guid documentGuid, bool asUndo)
        {
            var result = new List<ItemBatchStockOrders>();
            var table = _currentDb.GetDataTable("SELECT * FROM ItemBatchStockOrders WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
            foreach (DataRow row in table.Rows)
            {
                var order = new ItemBatchStockOrders
                {
                    Id = Convert.ToInt32(row["Id"]),
                    BatchGuid = Guid.Parse(row["BatchGuid"].ToString()),
                    DocumentGuid = documentGuid,
                    DetailGuid = Guid.Parse(row["DetailGuid"].ToString()),
                    WarehouseId = row.IsNull("WarehouseId") ? 0 : Convert.ToInt32(row["WarehouseId"]),
                    Quantity = ToDecimal(row["Quantity"]),
                    CustomerConsignmentQuantity = ToDecimal(row["CustomerConsignmentQuantity"]),
                    SupplierConsignmentQuantity = ToDecimal(row["SupplierConsignmentQuantity"]),
                    StockFlow = row.IsNull("StockFlow") ? StockFlow.none : (StockFlow)Convert.ToInt32(row["StockFlow"]),
                    TaxPointDate = row.IsNull("TaxPointDate") ? DateTime.MinValue : Convert.ToDateTime(row["TaxPointDate"])
                };
                result.Add(asUndo ? Reverse(order) : order);
            }
            return result;
        }

        /// <summary>Removes the stored movements of these lines (same document, line and batch).</summary>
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

        /// <summary>Removes every movement stored for the document.</summary>
        public void DeleteBatchStockOrders(Guid documentGuid)
        {
            _currentDb.ExecuteCommand("DELETE FROM ItemBatchStockOrders WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
        }

        /// <summary>
        /// Moves the batches' stock and records the movements. With validateStock an exit that
        /// would leave a negative available quantity is refused.
        /// </summary>
        public void ApplyStockOrders(List<ItemBatchStockOrders> stockOrders, bool validateStock)
        {
            if (stockOrders == null)
                return;
            foreach (var order in stockOrders.Where(x => x.StockFlow != StockFlow.none))
            {
                DataRow stock = _currentDb.GetDataRow("SELECT AvailableQuantity, FirstEntryDate FROM ItemBatchStock WHERE Guid = @p_guid AND WarehouseId = @p_warehouseId;",
                    _currentDb.CreateParameter("@p_guid", order.BatchGuid.ToString()),
                    _currentDb.CreateParameter("@p_warehouseId", order.WarehouseId));
                decimal available = stock == null ? 0 : ToDecimal(stock["AvailableQuantity"]);
                string dates;
                switch (order.StockFlow)
                {
                    case StockFlow.ingoing:
                        available += order.Quantity;
                        dates = stock == null || stock.IsNull("FirstEntryDate") ? ", FirstEntryDate = @p_date, LastEntryDate = @p_date" : ", LastEntryDate = @p_date";
                        break;
                    case StockFlow.outgoing:
                        available -= order.Quantity;
                        if (validateStock && available < 0)
                            throw new InvalidOperationException(string.Format("Stock of batch {0} in warehouse {1} would become negative ({2}).",
                                order.BatchGuid, order.WarehouseId, available));
                        dates = ", LastExitDate = @p_date";
                        break;
                    case StockFlow.count:
                    case StockFlow.inventory:
                        available = order.Quantity;
                        dates = ", LastEntryDate = @p_date";
                        break;
                    default:
                        continue;
                }

                if (stock == null)
                {
                    _currentDb.ExecuteCommand("INSERT INTO ItemBatchStock (Guid, WarehouseId, AvailableQuantity) VALUES (@p_guid, @p_warehouseId, 0);",
                        _currentDb.CreateParameter("@p_guid", order.BatchGuid.ToString()),
                        _currentDb.CreateParameter("@p_warehouseId", order.WarehouseId));
                }
                _currentDb.ExecuteCommand("UPDATE ItemBatchStock SET AvailableQuantity = @p_available" + dates + " WHERE Guid = @p_guid AND WarehouseId = @p_warehouseId;",
                    _currentDb.CreateParameter("@p_available", available),
                    _currentDb.CreateParameter("@p_date", order.TaxPointDate),
                    _currentDb.CreateParameter("@p_guid", order.BatchGuid.ToString()),
                    _currentDb.CreateParameter("@p_warehouseId", order.WarehouseId));

                _currentDb.ExecuteCommand(
                    @"INSERT INTO ItemBatchStockOrders (BatchGuid, CustomerConsignmentQuantity, DetailGuid, DocumentGuid, Quantity, StockFlow, SupplierConsignmentQuantity, TaxPointDate, WarehouseId)
                      VALUES (@p_batchGuid, @p_customerConsignment, @p_detailGuid, @p_documentGuid, @p_quantity, @p_stockFlow, @p_supplierConsignment, @p_taxPointDate, @p_warehouseId);",
                    _currentDb.CreateParameter("@p_batchGuid", order.BatchGuid.ToString()),
                    _currentDb.CreateParameter("@p_customerConsignment", order.CustomerConsignmentQuantity),
                    _currentDb.CreateParameter("@p_detailGuid", order.DetailGuid.ToString()),
                    _currentDb.CreateParameter("@p_documentGuid", order.DocumentGuid.ToString()),
                    _currentDb.CreateParameter("@p_quantity", order.Quantity),
                    _currentDb.CreateParameter("@p_stockFlow", ((int)order.StockFlow).ToString()),
                    _currentDb.CreateParameter("@p_supplierConsignment", order.SupplierConsignmentQuantity),
                    _currentDb.CreateParameter("@p_taxPointDate", order.TaxPointDate),
                    _currentDb.CreateParameter("@p_warehouseId", order.WarehouseId));
            }
        }

        /// <summary>
        /// Sets again, from the movements stored, the first and last entry and the last exit dates
        /// of the batches these movements touch.
        /// </summary>
        public void RecalcItemBatchStockDates(List<ItemBatchStockOrders> stockOrders)
        {
            if (stockOrders == null)
                return;
            foreach (var key in stockOrders.Select(x => new { x.BatchGuid, x.WarehouseId }).Distinct())
            {
                _currentDb.ExecuteCommand(
                    @"UPDATE ItemBatchStock SET
                        FirstEntryDate = (SELECT MIN(TaxPointDate) FROM ItemBatchStockOrders WHERE BatchGuid = @p_guid AND WarehouseId = @p_warehouseId AND StockFlow = @p_in),
                        LastEntryDate = (SELECT MAX(TaxPointDate) FROM ItemBatchStockOrders WHERE BatchGuid = @p_guid AND WarehouseId = @p_warehouseId AND StockFlow = @p_in),
                        LastExitDate = (SELECT MAX(TaxPointDate) FROM ItemBatchStockOrders WHERE BatchGuid = @p_guid AND WarehouseId = @p_warehouseId AND StockFlow = @p_out)
                      WHERE Guid = @p_guid AND WarehouseId = @p_warehouseId;",
                    _currentDb.CreateParameter("@p_guid", key.BatchGuid.ToString()),
                    _currentDb.CreateParameter("@p_warehouseId", key.WarehouseId),
                    _currentDb.CreateParameter("@p_in", ((int)StockFlow.ingoing).ToString()),
                    _currentDb.CreateParameter("@p_out", ((int)StockFlow.outgoing).ToString()));
            }
        }

        private static ItemBatchStockOrders Reverse(ItemBatchStockOrders order)
        {
            if (order.StockFlow == StockFlow.ingoing)
                order.StockFlow = StockFlow.outgoing;
            else if (order.StockFlow == StockFlow.outgoing)
                order.StockFlow = StockFlow.ingoing;
            return order;
        }

        private static decimal ToDecimal(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToDecimal(value);
        }
    }
}
