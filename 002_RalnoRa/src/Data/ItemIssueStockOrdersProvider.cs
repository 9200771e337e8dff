using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Entities.Items;

namespace RalnoRa.Data
{
    /// <summary>
    /// The stock movements of the item issues (editions) of the documents' lines: they are kept in
    /// ItemIssueStockOrders and move the quantities of ItemIssueStock, one row per issue and
    /// warehouse. Mirrors the item movements of ItemStockProvider.
    /// </summary>
    public class ItemIssueStockOrdersProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemIssueStockOrdersProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The movements of the issues of the lines (and, with includeComponents, of their
        /// components); with reverse each one undoes the line's.
        /// </summary>
        public List<ItemIssueStockOrders> GenerateItemIssueOrders(List<SalesDocumentDetail> details, XConfigDocumentsTypesBE documentType, bool reverse, bool includeComponents)
        {
            var result = new List<ItemIssueStockOrders>();
            if (details == null)
                return result;
            foreach (var detail in details)
            {
                result.AddRange(GenerateItemIssueOrder(detail, documentType, reverse, false));
                if (includeComponents && detail.Components != null)
                {
                    foreach (var component in detail.Components)
                        result.AddRange(GenerateItemIssueOrder(component, documentType, reverse, false));
                }
            }
            return result;
        }

        /// <summary>
        /// One movement per issue of the line, none for a line without issues or without a stock
        /// flow (or with a zero quantity unless forceZero).
        /// </summary>
        public List<ItemIssueStockOrders> GenerateItemIssueOrder(SalesDocumentDetail detail, XConfigDocumentsTypesBE documentType, bool reverse, bool forceZero)
        {
            var result = new List<ItemIssueStockOrders>();
            if (detail == null || detail.ItemIssues == null)
                return result;

            var flow = detail.StockFlow != StockFlow.none ? detail.StockFlow : (StockFlow)(documentType?.StockFlow ?? 0);
            if (flow == StockFlow.none)
                return result;

            foreach (var issue in detail.ItemIssues)
            {
                if (issue.Quantity == 0 && !forceZero)
                    continue;

                var order = new ItemIssueStockOrders
                {
                    ItemIssueGuid = issue.Guid,
                    ItemIssueId = issue.IssueId,
                    ItemKeyId = detail.ItemKeyId,
                    WarehouseId = detail.OriginWarehouse,
                    DestinationWarehouseId = detail.DestinationWarehouse,
                    DocumentGuid = detail.DocumentGuid,
                    DetailGuid = detail.Guid,
                    Quantity = issue.Quantity,
                    StockFlow = flow,
                    StockBehaviour = documentType != null ? (StockBehaviour)documentType.StockBehaviour : StockBehaviour.Available,
                    EntityType = documentType?.EntityType ?? 0,
                    TaxPointDate = detail.TaxPointDate,
                    IsTransfer = flow == StockFlow.transfer
                };
                if (reverse)
                    Reverse(order);
                result.Add(order);
            }
            return result;
        }

        /// <summary>
        /// The movements stored for a document; with asUndo turned round so that applying them
        /// undoes the document.
        /// </summary>
        public List<ItemIssueStockOrders> GetStockOperations(Guid documentGuid, bool asUndo)
        {
            var result = new List<ItemIssueStockOrders>();
            var table = _currentDb.GetDataTable("SELECT * FROM ItemIssueStockOrders WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
            foreach (DataRow row in table.Rows)
            {
                var order = new ItemIssueStockOrders
                {
                    ItemIssueGuid = Guid.Parse(row["ItemIssueGuid"].ToString()),
                    ItemIssueId = row["ItemIssueId"].ToString(),
                    ItemKeyId = row["ItemKeyId"].ToString(),
                    WarehouseId = ToInt(row["WarehouseId"]),
                    DestinationWarehouseId = ToInt(row["DestinationWarehouseId"]),
                    DocumentGuid = documentGuid,
                    DetailGuid = Guid.Parse(row["DetailGuid"].ToString()),
                    Quantity = ToDecimal(row["Quantity"]),
                    CustomerConsignmentQuantity = ToDecimal(row["CustomerConsignmentQuantity"]),
                    SupplierConsignmentQuantity = ToDecimal(row["SupplierConsignmentQuantity"]),
                    StockFlow = (StockFlow)ToInt(row["StockFlow"]),
                    StockBehaviour = (StockBehaviour)ToInt(row["StockBehaviour"]),
                    EntityType = ToInt(row["EntityType"]),
                    TaxPointDate = row.IsNull("TaxPointDate") ? DateTime.MinValue : Convert.ToDateTime(row["TaxPointDate"]),
                    IsTransfer = !row.IsNull("IsTransfer") && Convert.ToBoolean(row["IsTransfer"]),
                    IsInventory = !row.IsNull("IsInventory") && Convert.ToBoolean(row["IsInventory"])
                };
                if (asUndo)
                    Reverse(order);
                result.Add(order);
            }
            return result;
        }

        /// <summary>Removes the stored movements of these lines (same document, line and issue).</summary>
        public void DeleteStockOrders(List<ItemIssueStockOrders> stockOrders)
        {
            if (stockOrders == null)
                return;
            foreach (var order in stockOrders)
            {
                _currentDb.ExecuteCommand("DELETE FROM ItemIssueStockOrders WHERE DocumentGuid = @p_documentGuid AND DetailGuid = @p_detailGuid AND ItemIssueGuid = @p_itemIssueGuid;",
                    _currentDb.CreateParameter("@p_documentGuid", order.DocumentGuid.ToString()),
                    _currentDb.CreateParameter("@p_detailGuid", order.DetailGuid.ToString()),
                    _currentDb.CreateParameter("@p_itemIssueGuid", order.ItemIssueGuid.ToString()));
            }
        }

        /// <summary>Removes every movement stored for the document.</summary>
        public void DeleteItemIssueStockOrders(Guid documentGuid)
        {
            _currentDb.ExecuteCommand("DELETE FROM ItemIssueStockOrders WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
        }

        /// <summary>
        /// Moves the issues' stock and records every movement that is not an undo. With
        /// validateStock an exit that would leave a negative available quantity is refused.
        /// </summary>
        public void ApplyStockOrders(List<ItemIssueStockOrders> stockOrders, bool validateStock)
        {
            if (stockOrders == null)
                return;
            foreach (var order in stockOrders)
            {
                if (order.StockFlow == StockFlow.none)
                    continue;
                if (order.StockFlow == StockFlow.transfer)
                {
                    ApplyStockOrder(order, StockFlow.outgoing, order.WarehouseId, validateStock);
                    if (order.DestinationWarehouseId != 0)
                        ApplyStockOrder(order, StockFlow.ingoing, order.DestinationWarehouseId, false);
                }
                else
                {
                    ApplyStockOrder(order, order.StockFlow, order.WarehouseId, validateStock);
                }
            }
            foreach (var order in stockOrders)
            {
                if (order.StockFlow != StockFlow.none && !order.IsUndoOperation)
                    InsertStockOrder(order);
            }
        }

        private void ApplyStockOrder(ItemIssueStockOrders order, StockFlow flow, int warehouseId, bool validateStock)
        {
            // As on the items' stock: an order moves no issue stock, a consignment is held on the
            // supplier's side when it comes in and on the customer's when it goes out.
            if (order.StockBehaviour == StockBehaviour.Order)
                return;
            string column = order.StockBehaviour == StockBehaviour.Consignment && (flow == StockFlow.ingoing || flow == StockFlow.outgoing)
                ? (flow == StockFlow.ingoing ? "SupplierConsignmentQuantity" : "CustomerConsignmentQuantity")
                : "AvailableQuantity";
            DataRow stock = _currentDb.GetDataRow("SELECT Id, " + column + " FROM ItemIssueStock WHERE ItemIssueGuid = @p_itemIssueGuid AND WarehouseId = @p_warehouseId;",
                _currentDb.CreateParameter("@p_itemIssueGuid", order.ItemIssueGuid.ToString()),
                _currentDb.CreateParameter("@p_warehouseId", warehouseId));
            decimal current = stock == null ? 0 : ToDecimal(stock[column]);
            decimal quantity;
            switch (flow)
            {
                case StockFlow.ingoing:
                    quantity = current + order.Quantity;
                    break;
                case StockFlow.outgoing:
                    quantity = column == "CustomerConsignmentQuantity" ? current + order.Quantity : current - order.Quantity;
                    if (validateStock && column == "AvailableQuantity" && quantity < 0)
                        throw new InvalidOperationException(string.Format("Stock of issue {0} of item {1} in warehouse {2} would become negative ({3}).",
                            order.ItemIssueId, order.ItemKeyId, warehouseId, quantity));
                    break;
                case StockFlow.count:
                case StockFlow.inventory:
                    quantity = order.Quantity;
                    break;
                default:
                    return;
            }

            if (stock == null)
            {
                _currentDb.ExecuteCommand(
                    @"INSERT INTO ItemIssueStock (ItemIssueGuid, ItemKeyId, IssueId, WarehouseId, AvailableQuantity, CustomerConsignmentQuantity, SupplierConsignmentQuantity, ReturnWeek, ReturnYear)
                      SELECT @p_itemIssueGuid, @p_itemKeyId, @p_issueId, @p_warehouseId, 0, 0, 0, ii.ReturnWeek, ii.ReturnYear
                      FROM (SELECT 1 AS One) AS x LEFT JOIN ItemIssue AS ii ON ii.Guid = @p_itemIssueGuid;",
                    _currentDb.CreateParameter("@p_itemIssueGuid", order.ItemIssueGuid.ToString()),
                    _currentDb.CreateParameter("@p_itemKeyId", order.ItemKeyId),
                    _currentDb.CreateParameter("@p_issueId", order.ItemIssueId),
                    _currentDb.CreateParameter("@p_warehouseId", warehouseId));
            }
            _currentDb.ExecuteCommand("UPDATE ItemIssueStock SET " + column + " = @p_quantity WHERE ItemIssueGuid = @p_itemIssueGuid AND WarehouseId = @p_warehouseId;",
                _currentDb.CreateParameter("@p_quantity", quantity),
                _currentDb.CreateParameter("@p_itemIssueGuid", order.ItemIssueGuid.ToString()),
                _currentDb.CreateParameter("@p_warehouseId", warehouseId));
        }

        private void InsertStockOrder(ItemIssueStockOrders order)
        {
            bool consignment = order.StockBehaviour == StockBehaviour.Consignment;
            bool supplier = order.StockFlow == StockFlow.ingoing;
            _currentDb.ExecuteCommand(
                @"INSERT INTO ItemIssueStockOrders (ItemIssueGuid, ItemIssueId, ItemKeyId, WarehouseId, DestinationWarehouseId, DocumentGuid, DetailGuid, Quantity,
                        CustomerConsignmentQuantity, SupplierConsignmentQuantity, StockFlow, StockBehaviour, EntityType, TaxPointDate, IsTransfer, IsUndoOperation, IsInventory)
                  VALUES (@p_itemIssueGuid, @p_itemIssueId, @p_itemKeyId, @p_warehouseId, @p_destinationWarehouseId, @p_documentGuid, @p_detailGuid, @p_quantity,
                        @p_customerConsignment, @p_supplierConsignment, @p_stockFlow, @p_stockBehaviour, @p_entityType, @p_taxPointDate, @p_isTransfer, 0, @p_isInventory);",
                _currentDb.CreateParameter("@p_itemIssueGuid", order.ItemIssueGuid.ToString()),
                _currentDb.CreateParameter("@p_itemIssueId", order.ItemIssueId),
                _currentDb.CreateParameter("@p_itemKeyId", order.ItemKeyId),
                _currentDb.CreateParameter("@p_warehouseId", order.WarehouseId),
                _currentDb.CreateParameter("@p_destinationWarehouseId", order.DestinationWarehouseId),
                _currentDb.CreateParameter("@p_documentGuid", order.DocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_detailGuid", order.DetailGuid.ToString()),
                _currentDb.CreateParameter("@p_quantity", consignment ? 0 : order.Quantity),
                _currentDb.CreateParameter("@p_customerConsignment", consignment && !supplier ? order.Quantity : 0),
                _currentDb.CreateParameter("@p_supplierConsignment", consignment && supplier ? order.Quantity : 0),
                _currentDb.CreateParameter("@p_stockFlow", (int)order.StockFlow),
                _currentDb.CreateParameter("@p_stockBehaviour", (int)order.StockBehaviour),
                _currentDb.CreateParameter("@p_entityType", order.EntityType),
                _currentDb.CreateParameter("@p_taxPointDate", order.TaxPointDate),
                _currentDb.CreateParameter("@p_isTransfer", order.IsTransfer),
                _currentDb.CreateParameter("@p_isInventory", order.IsInventory || order.StockFlow == StockFlow.inventory));
        }

        private static void Reverse(ItemIssueStockOrders order)
        {
            order.IsUndoOperation = true;
            if (order.StockFlow == StockFlow.ingoing)
                order.StockFlow = StockFlow.outgoing;
            else if (order.StockFlow == StockFlow.outgoing)
                order.StockFlow = StockFlow.ingoing;
            else if (order.StockFlow == StockFlow.transfer)
            {
                int origin = order.WarehouseId;
                order.WarehouseId = order.DestinationWarehouseId;
                order.DestinationWarehouseId = origin;
            }
        }

        private static int ToInt(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        private static decimal ToDecimal(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToDecimal(value);
        }
    }
}
