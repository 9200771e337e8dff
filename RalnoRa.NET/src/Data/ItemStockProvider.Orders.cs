/*
 * Applies stock movements to the per-item, per-warehouse, per-attribute stock rows, records
 * movements as rows of ItemStockOrders, and merges like movements into one. ApplyStockOrder splits
 * a transfer into an outgoing and an incoming movement. It then reads the row through Get, adjusts
 * one quantity column through AddQuantity and writes the row back through Save. When asked, it
 * also rewrites the row's cost prices with a direct UPDATE. InsertItemStockOrder stores a
 * movement's quantity in the one column chosen by its behaviour and direction.
 * NegativeStockAllowed reads the shared GlobalVars warehouse list.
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
    /// <summary>
    /// Progress of a long stock operation: CurrentValue of MaxValue records done.
    /// </summary>
    public class ProgressInfoEvent : EventArgs
    {
        public int MaxValue { get; set; }
        public int CurrentValue { get; set; }
    }

    /// <summary>
    /// The stock levels per item, warehouse and attribute combination (table ItemStock) and the
    /// movements that change them (table ItemStockOrders). A movement's quantity goes to the column
    /// of its stock behaviour: stock, orders or consignment; for orders and consignment an outgoing
    /// movement counts on the customer side and an incoming one on the supplier side.
    /// </summary>
    public partial class ItemStockProvider
    {
        private const string _tableName = "ItemStock";
        /// <summary>
        /// These column names are joined into the UPDATE text of ApplyStockOrder, so renaming one
        /// changes the SQL it runs.
        /// </summary>
        private const string c_Id = "Id";
        private const string c_ItemKeyId = "ItemKeyId";
        private const string c_WarehouseId = "WarehouseId";
        private const string c_AvailableQuantity = "AvailableQuantity";
        private const string c_CustomerOrderQuantity = "CustomerOrderQuantity";
        private const string c_CustomerConsignmentQuantity = "CustomerConsignmentQuantity";
        private const string c_SupplierOrderQuantity = "SupplierOrderQuantity";
        private const string c_SupplierConsignmentQuantity = "SupplierConsignmentQuantity";
        private const string c_LastEntrance = "LastEntrance";
        private const string c_LastExit = "LastExit";
        private const string c_LastCostPrice = "LastCostPrice";
        private const string c_AverageCostPrice = "AverageCostPrice";
        private const string c_MinimumQuantity = "MinimumQuantity";
        private const string c_RestockQuantity = "RestockQuantity";
        private const string c_WarehouseLocation = "WarehouseLocation";
        private const string c_AttributeCode = "AttributeCode";

        public event EventHandler<ProgressInfoEvent> ItemStockProgress;

        /// <summary>
        /// Applies one movement to the stock row, creating the row when missing. With
        /// updateCostPrices the movement's last and average cost prices are written to the row (a
        /// fully discounted entry, discount 100, leaves the last cost price). With validateStock an
        /// outgoing movement that would leave negative stock in a warehouse that does not allow it
        /// is refused.
        /// </summary>
        public void ApplyStockOrder(StockOperation stockOrder, bool updateCostPrices = false, decimal discount = 0m, bool validateStock = false)
        {
            // A transfer is cloned so the caller's object keeps its flow. The exit is taken from
            // the source warehouse, with validation as requested. The entry is added to the
            // destination without validation, and is skipped when the destination warehouse is 0.
            if (stockOrder.StockFlow == StockFlow.transfer)
            {
                var exit = stockOrder.Clone();
                exit.StockFlow = StockFlow.outgoing;
                ApplyStockOrder(exit, updateCostPrices, discount, validateStock);
                if (stockOrder.DestinationWarehouseId != 0)
                {
                    var entry = stockOrder.Clone();
                    entry.StockFlow = StockFlow.ingoing;
                    entry.WarehouseId = stockOrder.DestinationWarehouseId;
                    ApplyStockOrder(entry, updateCostPrices, discount, false);
                }
                return;
            }

            // Get gives an empty ItemStock when the row does not exist yet.
            ItemStock stock = Get(stockOrder.ItemKeyId, stockOrder.WarehouseId, stockOrder.AttributeCode);
            // Get may return null or a row whose ItemKeyId is null; either counts as new, and
            // isNew is handed to Save with the row.
            bool isNew = stock == null || stock.ItemKeyId == null;
            if (isNew)
            {
                // The last entrance and exit dates start at fixed early dates until a movement
                // sets them; the attribute code and warehouse location start empty.
                stock = new ItemStock
                {
                    ItemKeyId = stockOrder.ItemKeyId,
                    WarehouseId = stockOrder.WarehouseId,
                    AttributeCode = stockOrder.AttributeCode ?? string.Empty,
                    LastEntrance = new DateTime(1900, 1, 1),
                    LastExit = new DateTime(1900, 1, 1),
                    WarehouseLocation = string.Empty
                };
            }

            decimal quantity = stockOrder.Quantity;
            switch (stockOrder.StockFlow)
            {
                case StockFlow.ingoing:
                    AddQuantity(stock, stockOrder.StockBehaviour, true, quantity);
                    stock.LastEntrance = stockOrder.OperationDate;
                    break;
                case StockFlow.outgoing:
                    // The quantity is negated because AddQuantity adds on the supplier side and
                    // subtracts on the customer side. Example: an outgoing order of 5 passes -5,
                    // so CustomerOrderQuantity -= -5 rises by 5. An outgoing available movement of
                    // 5 lowers AvailableQuantity by 5.
                    AddQuantity(stock, stockOrder.StockBehaviour, false, -quantity);
                    stock.LastExit = stockOrder.OperationDate;
                    // Only available-stock exits are checked. The check runs after the in-memory
                    // change but before Save, so a refused movement writes nothing.
                    if (validateStock && stockOrder.StockBehaviour == StockBehaviour.Available && stock.AvailableQuantity < 0 && !NegativeStockAllowed(stockOrder.WarehouseId))
                        throw new InvalidOperationException(string.Format("Stock of item {0} in warehouse {1} would become negative ({2}).",
                            stockOrder.ItemKeyId, stockOrder.WarehouseId, stock.AvailableQuantity));
                    break;
                case StockFlow.count:
                case StockFlow.inventory:
                    // A count or inventory replaces AvailableQuantity outright instead of adding
                    // to it; the order and consignment columns stay as they were.
                    stock.AvailableQuantity = quantity;
                    stock.LastEntrance = stockOrder.OperationDate;
                    break;
                // Any other flow leaves the method without saving or touching cost prices.
                default:
                    return;
            }

            Save(stock, isNew);

            // Cost prices are written after Save by a separate UPDATE. IFNULL makes a stored null
            // attribute code match the empty string used here.
            if (updateCostPrices)
            {
                var parameters = new List<DbParameter>
                {
                    _currentDb.CreateParameter("@p_averageCostPrice", stockOrder.AverageCostPrice),
                    _currentDb.CreateParameter("@p_itemKeyId", stock.ItemKeyId),
                    _currentDb.CreateParameter("@p_warehouseId", stock.WarehouseId),
                    _currentDb.CreateParameter("@p_attributeCode", stock.AttributeCode ?? string.Empty)
                };
                string lastCost = string.Empty;
                // The last cost price is set only when the discount is not 100 and the price is
                // above zero. With a discount of 100, only AverageCostPrice changes.
                if (discount != 100m && stockOrder.LastCostPrice > 0)
                {
                    lastCost = ", " + c_LastCostPrice + " = @p_lastCostPrice";
                    parameters.Add(_currentDb.CreateParameter("@p_lastCostPrice", stockOrder.LastCostPrice));
                }
                _currentDb.ExecuteCommand("UPDATE " + _tableName + " SET " + c_AverageCostPrice + " = @p_averageCostPrice" + lastCost +
                    " WHERE " + c_ItemKeyId + " = @p_itemKeyId AND " + c_WarehouseId + " = @p_warehouseId AND IFNULL(" + c_AttributeCode + ", '') = @p_attributeCode;",
                    parameters.ToArray());
            }
        }

        /// <summary>
        /// Records a movement in ItemStockOrders; its date is the tax point date.
        /// </summary>
        public void InsertItemStockOrder(StockOperation stockOrder)
        {
            decimal quantity = stockOrder.Quantity;
            // Every flow other than ingoing, including count and inventory, puts order and
            // consignment quantities in the customer columns.
            bool ingoing = stockOrder.StockFlow == StockFlow.ingoing;
            var parameters = new DbParameter[]
            {
                _currentDb.CreateParameter("@p_itemKeyId", stockOrder.ItemKeyId),
                _currentDb.CreateParameter("@p_warehouseId", stockOrder.WarehouseId),
                _currentDb.CreateParameter("@p_documentGuid", stockOrder.DocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_detailGuid", stockOrder.DetailGuid.ToString()),
                _currentDb.CreateParameter("@p_quantity", stockOrder.StockBehaviour == StockBehaviour.Available ? quantity : 0m),
                _currentDb.CreateParameter("@p_customerOrderQuantity", stockOrder.StockBehaviour == StockBehaviour.Order && !ingoing ? quantity : 0m),
                _currentDb.CreateParameter("@p_customerConsignmentQuantity", stockOrder.StockBehaviour == StockBehaviour.Consignment && !ingoing ? quantity : 0m),
                _currentDb.CreateParameter("@p_supplierOrderQuantity", stockOrder.StockBehaviour == StockBehaviour.Order && ingoing ? quantity : 0m),
                _currentDb.CreateParameter("@p_supplierConsignmentQuantity", stockOrder.StockBehaviour == StockBehaviour.Consignment && ingoing ? quantity : 0m),
                _currentDb.CreateParameter("@p_stockFlow", (int)stockOrder.StockFlow),
                _currentDb.CreateParameter("@p_taxPointDate", stockOrder.OperationDate),
                _currentDb.CreateParameter("@p_attributeCode", stockOrder.AttributeCode ?? string.Empty)
            };
            // The column is checked on every insert. Without it, AttributeCode is left out of the
            // SQL while its parameter is still passed.
            bool hasAttributeCode = _currentDb.ColumnExists("ItemStockOrders", c_AttributeCode);
            _currentDb.ExecuteCommand(@"INSERT INTO ItemStockOrders (ItemKeyId, WarehouseId, DocumentGuid, DetailGuid, Quantity, CustomerOrderQuantity,
                    CustomerConsignmentQuantity, SupplierOrderQuantity, SupplierConsignmentQuantity, StockFlow, TaxPointDate" + (hasAttributeCode ? ", AttributeCode" : "") + @")
                VALUES (@p_itemKeyId, @p_warehouseId, @p_documentGuid, @p_detailGuid, @p_quantity, @p_customerOrderQuantity,
                    @p_customerConsignmentQuantity, @p_supplierOrderQuantity, @p_supplierConsignmentQuantity, @p_stockFlow, @p_taxPointDate" + (hasAttributeCode ? ", @p_attributeCode" : "") + ");",
                parameters);
        }

        /// <summary>
        /// Movements of the same item, warehouse, attributes, flow and behaviour become one, with
        /// the quantities added; dates and costs are the last movement's.
        /// </summary>
        private List<StockOperation> GroupStockOrders(List<StockOperation> stockOrders)
        {
            var result = new List<StockOperation>();
            // A null attribute code groups with an empty one, and the destination warehouse is
            // part of the key. Example: ingoing movements of 2 and 3 for the same key become one
            // movement of 5 that carries the later one's date and costs, taken in input order.
            foreach (var group in stockOrders.GroupBy(x => new { x.ItemKeyId, x.WarehouseId, x.DestinationWarehouseId, AttributeCode = x.AttributeCode ?? string.Empty, x.StockFlow, x.StockBehaviour }))
            {
                var grouped = group.Last().Clone();
                grouped.Quantity = group.Sum(x => x.Quantity);
                result.Add(grouped);
            }
            return result;
        }

        /// <summary>
        /// The supplier side adds and the customer side subtracts the given quantity, while
        /// available stock always adds. Callers therefore pass a negative quantity for exits.
        /// </summary>
        private static void AddQuantity(ItemStock stock, StockBehaviour behaviour, bool supplierSide, decimal quantity)
        {
            switch (behaviour)
            {
                case StockBehaviour.Order:
                    if (supplierSide)
                        stock.SupplierOrderQuantity += quantity;
                    else
                        stock.CustomerOrderQuantity -= quantity;
                    break;
                case StockBehaviour.Consignment:
                    if (supplierSide)
                        stock.SupplierConsignmentQuantity += quantity;
                    else
                        stock.CustomerConsignmentQuantity -= quantity;
                    break;
                default:
                    stock.AvailableQuantity += quantity;
                    break;
            }
        }

        private static bool NegativeStockAllowed(int warehouseId)
        {
            var warehouse = GlobalVars.GlobalListWarehouses?.FirstOrDefault(x => x.Id == warehouseId);
            // A null warehouse list or an unknown warehouse Id counts as allowing negative stock,
            // so no exception is thrown.
            return warehouse == null || warehouse.AllowNegativeStock;
        }
    }
}
