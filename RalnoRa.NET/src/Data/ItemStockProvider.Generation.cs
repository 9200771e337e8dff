using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The stock movements of document lines: generating them from the lines, reading back the
    /// ones stored for a document and removing them.
    /// </summary>
    public partial class ItemStockProvider
    {
        /// <summary>
        /// The movements of the document's lines (and, with includeComponents, of the components of
        /// composite lines). With reverse each movement undoes the line's: the flow is turned round
        /// and the movement is marked as an undo.
        /// </summary>
        public List<StockOperation> GenerateStockOrders(Guid documentGuid, List<SalesDocumentDetail> details, bool reverse, XConfigDocumentsTypesBE documentType, bool includeComponents)
        {
            var result = new List<StockOperation>();
            if (details == null)
                return result;
            foreach (var detail in details)
            {
                result.AddRange(GenerateStockOrder(documentGuid, detail, reverse, documentType, false, null));
                if (includeComponents && detail.Components != null)
                {
                    foreach (var component in detail.Components)
                        result.AddRange(GenerateStockOrder(documentGuid, component, reverse, documentType, false, null));
                }
            }
            return result;
        }

        /// <summary>
        /// The movement of one line: none for lines without an item that controls stock or without
        /// a stock flow. A transfer gives the exit from the origin warehouse and the entry in the
        /// destination one. When needsCostChange is given (the save of a document), an entry of a
        /// type that can change cost prices takes the line's net price as its cost, and the item
        /// key joins needsCostChange: the items whose cost this save changes. The movement is
        /// dated at the line's tax point date; originalOperationDate, when given, is the date the
        /// line had before it was moved.
        /// </summary>
        public List<StockOperation> GenerateStockOrder(Guid documentGuid, SalesDocumentDetail detail, bool reverse, XConfigDocumentsTypesBE documentType,
            bool forceZero, HashSet<string> needsCostChange, DateTime? originalOperationDate = null)
        {
            var result = new List<StockOperation>();
            if (detail == null || string.IsNullOrEmpty(detail.ItemKeyId))
                return result;
            var item = detail.Item ?? GlobalVars.GlobalListItemBE?.FirstOrDefault(x => x.KeyId == detail.ItemKeyId);
            if (item != null && !item.StockControl)
                return result;

            var flow = detail.StockFlow != StockFlow.none ? detail.StockFlow : (StockFlow)(documentType?.StockFlow ?? 0);
            if (flow == StockFlow.none || (detail.Quantity == 0 && !forceZero))
                return result;

            bool costChange = needsCostChange != null && !reverse && flow == StockFlow.ingoing && documentType != null && documentType.CanChangeCostPrice();
            if (costChange)
                needsCostChange.Add(detail.ItemKeyId);

            var operation = new StockOperation
            {
                ItemKeyId = detail.ItemKeyId,
                WarehouseId = detail.OriginWarehouse,
                DestinationWarehouseId = detail.DestinationWarehouse,
                EntityType = documentType?.EntityType ?? 0,
                StockFlow = flow,
                StockBehaviour = documentType != null ? (StockBehaviour)documentType.StockBehaviour : StockBehaviour.Available,
                Quantity = detail.Quantity,
                OperationDate = detail.TaxPointDate,
                DocumentGuid = documentGuid,
                DetailGuid = detail.Guid,
                AttributeCode = detail.AttributesInfo != null ? ItemAttributeElement.GetKey(detail.AttributesInfo.Attributes) : string.Empty,
                LastCostPrice = costChange ? detail.NetPrice() : detail.LastCostPrice,
                AverageCostPrice = detail.AverageCostPrice,
                IsTransfer = flow == StockFlow.transfer,
                ForceSaveZero = forceZero
            };
            if (originalOperationDate.HasValue)
                operation.OriginalOperationDate = originalOperationDate.Value;

            if (reverse)
            {
                operation.IsUndoOperation = true;
                if (flow == StockFlow.ingoing)
                    operation.StockFlow = StockFlow.outgoing;
                else if (flow == StockFlow.outgoing)
                    operation.StockFlow = StockFlow.ingoing;
                else if (flow == StockFlow.transfer)
                {
                    operation.WarehouseId = detail.DestinationWarehouse;
                    operation.DestinationWarehouseId = detail.OriginWarehouse;
                }
            }
            result.Add(operation);
            return result;
        }

        /// <summary>
        /// The movements stored for a document; with asUndo turned round so that applying them
        /// undoes the document.
        /// </summary>
        public List<StockOperation> GetStockOperations(Guid documentGuid, bool asUndo)
        {
            var result = new List<StockOperation>();
            var table = _currentDb.GetDataTable("SELECT * FROM ItemStockOrders WHERE DocumentGuid = @p_documentGuid;", _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
            foreach (DataRow row in table.Rows)
            {
                var operation = new StockOperation
                {
                    ItemKeyId = row["ItemKeyId"].ToString(),
                    WarehouseId = Convert.ToInt32(row["WarehouseId"]),
                    DocumentGuid = documentGuid,
                    DetailGuid = Guid.Parse(row["DetailGuid"].ToString()),
                    StockFlow = (StockFlow)Convert.ToInt32(row["StockFlow"]),
                    OperationDate = row.IsNull("TaxPointDate") ? DateTime.MinValue : Convert.ToDateTime(row["TaxPointDate"]),
                    AttributeCode = row.Table.Columns.Contains(c_AttributeCode) && !row.IsNull(c_AttributeCode) ? row[c_AttributeCode].ToString() : string.Empty
                };
                decimal quantity = Convert.ToDecimal(row["Quantity"]);
                decimal orders = Convert.ToDecimal(row[c_CustomerOrderQuantity]) + Convert.ToDecimal(row[c_SupplierOrderQuantity]);
                decimal consignment = Convert.ToDecimal(row[c_CustomerConsignmentQuantity]) + Convert.ToDecimal(row[c_SupplierConsignmentQuantity]);
                if (orders != 0)
                {
                    operation.StockBehaviour = StockBehaviour.Order;
                    operation.Quantity = orders;
                }
                else if (consignment != 0)
                {
                    operation.StockBehaviour = StockBehaviour.Consignment;
                    operation.Quantity = consignment;
                }
                else
                {
                    operation.StockBehaviour = StockBehaviour.Available;
                    operation.Quantity = quantity;
                }
                if (asUndo)
                {
                    operation.IsUndoOperation = true;
                    if (operation.StockFlow == StockFlow.ingoing)
                        operation.StockFlow = StockFlow.outgoing;
                    else if (operation.StockFlow == StockFlow.outgoing)
                        operation.StockFlow = StockFlow.ingoing;
                }
                result.Add(operation);
            }
            return result;
        }

        /// <summary>
        /// Removes every movement stored for the document.
        /// </summary>
        public void DeleteStockOrders(Guid documentGuid)
        {
            _currentDb.ExecuteCommand("DELETE FROM ItemStockOrders WHERE DocumentGuid = @p_documentGuid;", _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
        }

        /// <summary>
        /// Removes the stored movements of these lines (same document, line and item).
        /// </summary>
        public void DeleteStockOrders(List<StockOperation> stockOrders)
        {
            if (stockOrders == null)
                return;
            foreach (var order in stockOrders)
            {
                _currentDb.ExecuteCommand("DELETE FROM ItemStockOrders WHERE DocumentGuid = @p_documentGuid AND DetailGuid = @p_detailGuid AND ItemKeyId = @p_itemKeyId;",
                    _currentDb.CreateParameter("@p_documentGuid", order.DocumentGuid.ToString()),
                    _currentDb.CreateParameter("@p_detailGuid", order.DetailGuid.ToString()),
                    _currentDb.CreateParameter("@p_itemKeyId", order.ItemKeyId));
            }
        }
    }
}
