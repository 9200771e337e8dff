/*
 * Turns the item issues of sales document lines into stock movements, applies them to issue stock
 * per warehouse, and keeps them so a document can be undone. GenerateItemIssueOrders and
 * GenerateItemIssueOrder build movements in memory: the flow comes from the line or its document
 * type, and SetConsignment fills the consignment columns. ApplyStockOrders passes each movement to
 * ApplyStockOrder, which reads the ItemIssueStock row for the issue and warehouse, computes the
 * new quantities, and updates or inserts that row. The movement is then stored unless it is an
 * undo. GetStockOperations reads stored movements back, turned round on request, and the two
 * delete methods remove stored movements.
 */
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
    /// The issue movements of document lines (table ItemIssueStockOrders) and the stock per issue
    /// and warehouse they give (table ItemIssueStock). A movement's quantity goes to the
    /// available quantity for stock and to the consignment quantity for consignment (customer
    /// side when going out, supplier side when coming in); orders move no issue.
    /// </summary>
    public class ItemIssueStockOrdersProvider
    {
        /// <summary>
        /// A constructor sets this once; the parameterless constructor takes Db.CurrentDatabase at
        /// construction.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public ItemIssueStockOrdersProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemIssueStockOrdersProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The issue movements of the lines (and, with includeComponents, of the components of
        /// composite lines). With reverse each movement undoes the line's.
        /// </summary>
        public List<ItemIssueStockOrders> GenerateItemIssueOrders(List<SalesDocumentDetail> details, XConfigDocumentsTypesBE documentType, bool reverse, bool includeComponents)
        {
            // Each line goes through GenerateItemIssueOrder, and with includeComponents so do its
            // components as StockOrderLines yields them. forceZero is false, so zero-quantity
            // issues give no movement. The results are flattened into one list.
            return StockOrderLines.LinesAndComponents(details, includeComponents)
                .SelectMany(line => GenerateItemIssueOrder(line, documentType, reverse, false)).ToList();
        }

        /// <summary>
        /// One movement per issue of the line, in the line's warehouse and at its tax point date;
        /// none for a line without issues or stock flow, or of a type that moves orders. With
        /// reverse the flow is turned round (a transfer's warehouses swap) and the movement is
        /// marked as an undo. With forceZero issues of no quantity still give a movement.
        /// </summary>
        public List<ItemIssueStockOrders> GenerateItemIssueOrder(SalesDocumentDetail detail, XConfigDocumentsTypesBE documentType, bool reverse, bool forceZero)
        {
            var result = new List<ItemIssueStockOrders>();
            // A null line, or one without issues, yields an empty list, never null.
            if (detail == null || detail.ItemIssues == null || detail.ItemIssues.Count == 0)
                return result;

            // The line's own flow wins. Only a line with StockFlow.none takes the document type's
            // flow, and without a document type the value 0 is cast to StockFlow.
            var flow = detail.StockFlow != StockFlow.none ? detail.StockFlow : (StockFlow)(documentType?.StockFlow ?? 0);
            // Without a document type the behaviour is Available.
            var behaviour = documentType != null ? (StockBehaviour)documentType.StockBehaviour : StockBehaviour.Available;
            // A final flow of none or an Order behaviour ends here with no movements.
            if (flow == StockFlow.none || behaviour == StockBehaviour.Order)
                return result;

            // Null entries in ItemIssues are skipped.
            foreach (var issue in detail.ItemIssues.Where(x => x != null))
            {
                // A zero-quantity issue is skipped unless forceZero is set.
                if (issue.Quantity == 0 && !forceZero)
                    continue;

                // ItemKeyId falls back to the line's key when the issue has none. IsInventory is
                // true for both inventory and count flows. Both warehouses come from the line
                // before any reversal.
                var order = new ItemIssueStockOrders
                {
                    ItemIssueGuid = issue.Guid,
                    ItemIssueId = issue.IssueId,
                    ItemKeyId = issue.ItemKeyId ?? detail.ItemKeyId,
                    WarehouseId = detail.OriginWarehouse,
                    DestinationWarehouseId = detail.DestinationWarehouse,
                    DocumentGuid = detail.DocumentGuid,
                    DetailGuid = detail.Guid,
                    Quantity = issue.Quantity,
                    StockFlow = flow,
                    StockBehaviour = behaviour,
                    EntityType = documentType?.EntityType ?? 0,
                    TaxPointDate = detail.TaxPointDate,
                    IsTransfer = flow == StockFlow.transfer,
                    IsInventory = flow == StockFlow.inventory || flow == StockFlow.count
                };
                // Reversal swaps ingoing and outgoing. A transfer keeps its flow but exchanges its
                // warehouses: origin 1 and destination 2 become origin 2 and destination 1.
                // Inventory and count flows are left as they are and only marked as undo.
                if (reverse)
                {
                    order.IsUndoOperation = true;
                    if (flow == StockFlow.ingoing)
                        order.StockFlow = StockFlow.outgoing;
                    else if (flow == StockFlow.outgoing)
                        order.StockFlow = StockFlow.ingoing;
                    else if (flow == StockFlow.transfer)
                    {
                        order.WarehouseId = detail.DestinationWarehouse;
                        order.DestinationWarehouseId = detail.OriginWarehouse;
                    }
                }
                // The consignment columns are set after the reversal, so they follow the final
                // flow. Example: a consignment entry of 5, reversed, becomes an exit with
                // CustomerConsignmentQuantity 5 and SupplierConsignmentQuantity 0.
                SetConsignment(order);
                result.Add(order);
            }
            return result;
        }

        /// <summary>
        /// The movements stored for a document; with asUndo turned round and marked as undo so
        /// that applying them undoes the document.
        /// </summary>
        public List<ItemIssueStockOrders> GetStockOperations(Guid documentGuid, bool asUndo)
        {
            var result = new List<ItemIssueStockOrders>();
            // Ordering by Id returns the movements in the order they were stored.
            var table = _currentDb.GetDataTable("SELECT * FROM ItemIssueStockOrders WHERE DocumentGuid = @p_documentGuid ORDER BY Id;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
            // A null table gives an empty list.
            if (table == null)
                return result;
            foreach (DataRow row in table.Rows)
            {
                // ItemIssueGuid and DetailGuid must hold valid Guid text, because Guid.Parse
                // throws otherwise. Other NULL columns fall back to 0, null, none, Available,
                // DateTime.MinValue or false. DocumentGuid comes from the argument, and
                // IsUndoOperation is not read from the row.
                var order = new ItemIssueStockOrders
                {
                    ItemIssueGuid = Guid.Parse(row["ItemIssueGuid"].ToString()),
                    ItemIssueId = row.IsNull("ItemIssueId") ? null : row["ItemIssueId"].ToString(),
                    ItemKeyId = row.IsNull("ItemKeyId") ? null : row["ItemKeyId"].ToString(),
                    WarehouseId = row.IsNull("WarehouseId") ? 0 : Convert.ToInt32(row["WarehouseId"]),
                    DestinationWarehouseId = row.IsNull("DestinationWarehouseId") ? 0 : Convert.ToInt32(row["DestinationWarehouseId"]),
                    DocumentGuid = documentGuid,
                    DetailGuid = Guid.Parse(row["DetailGuid"].ToString()),
                    Quantity = row.IsNull("Quantity") ? 0m : Convert.ToDecimal(row["Quantity"]),
                    CustomerConsignmentQuantity = row.IsNull("CustomerConsignmentQuantity") ? 0m : Convert.ToDecimal(row["CustomerConsignmentQuantity"]),
                    SupplierConsignmentQuantity = row.IsNull("SupplierConsignmentQuantity") ? 0m : Convert.ToDecimal(row["SupplierConsignmentQuantity"]),
                    StockFlow = row.IsNull("StockFlow") ? StockFlow.none : (StockFlow)Convert.ToInt32(row["StockFlow"]),
                    StockBehaviour = row.IsNull("StockBehaviour") ? StockBehaviour.Available : (StockBehaviour)Convert.ToInt32(row["StockBehaviour"]),
                    EntityType = row.IsNull("EntityType") ? 0 : Convert.ToInt32(row["EntityType"]),
                    TaxPointDate = row.IsNull("TaxPointDate") ? DateTime.MinValue : Convert.ToDateTime(row["TaxPointDate"]),
                    IsTransfer = !row.IsNull("IsTransfer") && Convert.ToBoolean(row["IsTransfer"]),
                    IsInventory = !row.IsNull("IsInventory") && Convert.ToBoolean(row["IsInventory"])
                };
                // This is the same turnaround as GenerateItemIssueOrder with reverse. Consignment
                // columns are recomputed only here, so movements that are not undos keep the
                // stored values.
                if (asUndo)
                {
                    order.IsUndoOperation = true;
                    if (order.StockFlow == StockFlow.ingoing)
                        order.StockFlow = StockFlow.outgoing;
                    else if (order.StockFlow == StockFlow.outgoing)
                        order.StockFlow = StockFlow.ingoing;
                    else if (order.StockFlow == StockFlow.transfer)
                    {
                        int warehouseId = order.WarehouseId;
                        order.WarehouseId = order.DestinationWarehouseId;
                        order.DestinationWarehouseId = warehouseId;
                    }
                    SetConsignment(order);
                }
                result.Add(order);
            }
            return result;
        }

        /// <summary>
        /// Removes the stored movements of these lines (same document, line and issue).
        /// </summary>
        public void DeleteStockOrders(List<ItemIssueStockOrders> stockOrders)
        {
            // A null list does nothing.
            if (stockOrders == null)
                return;
            foreach (var order in stockOrders)
            {
                // Each movement runs its own DELETE. Every stored row matching the document, line
                // and issue is removed at once, so a later entry with the same key deletes nothing
                // more.
                _currentDb.ExecuteCommand("DELETE FROM ItemIssueStockOrders WHERE DocumentGuid = @p_documentGuid AND DetailGuid = @p_detailGuid AND ItemIssueGuid = @p_issueGuid;",
                    _currentDb.CreateParameter("@p_documentGuid", order.DocumentGuid.ToString()),
                    _currentDb.CreateParameter("@p_detailGuid", order.DetailGuid.ToString()),
                    _currentDb.CreateParameter("@p_issueGuid", order.ItemIssueGuid.ToString()));
            }
        }

        /// <summary>
        /// Removes every issue movement stored for the document.
        /// </summary>
        public void DeleteItemIssueStockOrders(Guid documentGuid)
        {
            // Only the stored movements go; ItemIssueStock quantities stay as they are.
            _currentDb.ExecuteCommand("DELETE FROM ItemIssueStockOrders WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
        }

        /// <summary>
        /// Applies the movements to the issue stock (a transfer as an exit and an entry) and
        /// stores every movement that is not an undo. With validateStock (dropped while offline)
        /// an exit that leaves an issue below zero in a warehouse that does not allow negative
        /// stock is refused.
        /// </summary>
        public void ApplyStockOrders(List<ItemIssueStockOrders> stockOrders, bool validateStock)
        {
            // A null list does nothing.
            if (stockOrders == null)
                return;
            // While GlobalVars.IsOffline is set, no movement is checked against negative stock,
            // even when the caller asked for the check.
            if (validateStock)
                validateStock = !GlobalVars.IsOffline;

            foreach (var order in stockOrders)
            {
                // A movement with no flow is neither applied nor stored.
                if (order.StockFlow == StockFlow.none)
                    continue;

                // A transfer leaves the origin, with the negative-stock check, and enters the
                // destination unchecked. With a destination of 0, only the exit happens. Example:
                // a stock transfer of 4 from warehouse 1 to 2 takes 4 from warehouse 1's available
                // quantity and adds 4 to warehouse 2's.
                if (order.StockFlow == StockFlow.transfer)
                {
                    ApplyStockOrder(order, order.WarehouseId, StockFlow.outgoing, validateStock);
                    if (order.DestinationWarehouseId != 0)
                        ApplyStockOrder(order, order.DestinationWarehouseId, StockFlow.ingoing, false);
                }
                else
                    ApplyStockOrder(order, order.WarehouseId, order.StockFlow, validateStock);

                // Undo movements are applied but not stored, so undoing a document adds no rows.
                // The stored rows of the original movements stay until DeleteStockOrders or
                // DeleteItemIssueStockOrders removes them.
                if (!order.IsUndoOperation)
                    InsertItemIssueStockOrder(order);
            }
        }

        /// <summary>
        /// Computes one issue's new quantities in one warehouse from its current row and the
        /// movement. It then updates that row, or inserts one when there is none.
        /// </summary>
        private void ApplyStockOrder(ItemIssueStockOrders order, int warehouseId, StockFlow flow, bool validateStock)
        {
            // Each command gets parameters of its own.
            Func<IDbDataParameter[]> key = () => new IDbDataParameter[]
            {
                _currentDb.CreateParameter("@p_issueGuid", order.ItemIssueGuid.ToString()),
                _currentDb.CreateParameter("@p_warehouseId", warehouseId)
            };
            var row = _currentDb.GetDataRow(@"SELECT AvailableQuantity, CustomerConsignmentQuantity, SupplierConsignmentQuantity FROM ItemIssueStock
                WHERE ItemIssueGuid = @p_issueGuid AND WarehouseId = @p_warehouseId;", key());
            // A missing row or a NULL column counts as 0, so the first movement for an issue and
            // warehouse starts from zero stock.
            decimal available = row == null || row.IsNull("AvailableQuantity") ? 0m : Convert.ToDecimal(row["AvailableQuantity"]);
            decimal customerConsignment = row == null || row.IsNull("CustomerConsignmentQuantity") ? 0m : Convert.ToDecimal(row["CustomerConsignmentQuantity"]);
            decimal supplierConsignment = row == null || row.IsNull("SupplierConsignmentQuantity") ? 0m : Convert.ToDecimal(row["SupplierConsignmentQuantity"]);

            decimal quantity = order.Quantity;
            // For entries and exits, a consignment movement adds its quantity as a positive
            // amount: to the supplier side on entry and to the customer side on exit. It leaves
            // the available quantity alone. Any other behaviour adds the quantity to, or subtracts
            // it from, the available quantity. Every other flow, such as inventory or count, sets
            // the available quantity to the movement's quantity outright: available 3 and an
            // inventory of 7 gives 7.
            if (flow == StockFlow.ingoing || flow == StockFlow.outgoing)
            {
                decimal sign = flow == StockFlow.ingoing ? 1m : -1m;
                if (order.StockBehaviour == StockBehaviour.Consignment)
                {
                    if (flow == StockFlow.ingoing)
                        supplierConsignment += quantity;
                    else
                        customerConsignment += quantity;
                }
                else
                    available += sign * quantity;

                // Only a non-consignment exit can fail. Example: available 3 and an exit of 5
                // gives -2, and the exception is thrown before this call writes anything.
                // Movements earlier in the same ApplyStockOrders list have already been written by
                // then.
                if (validateStock && flow == StockFlow.outgoing && order.StockBehaviour != StockBehaviour.Consignment && available < 0 && !NegativeStockAllowed(warehouseId))
                    throw new InvalidOperationException(string.Format("Stock of issue {0} of item {1} in warehouse {2} would become negative ({3}).",
                        order.ItemIssueId, order.ItemKeyId, warehouseId, available));
            }
            else
                available = quantity;

            // The key parameters come first, then the three computed quantities. The update uses
            // this array as it is, and the insert uses it extended.
            var parameters = key().Concat(new IDbDataParameter[]
            {
                _currentDb.CreateParameter("@p_available", available),
                _currentDb.CreateParameter("@p_customerConsignment", customerConsignment),
                _currentDb.CreateParameter("@p_supplierConsignment", supplierConsignment)
            }).ToArray();
            // On an existing row only the three quantity columns change; its descriptions and
            // return week keep the values they were first written with.
            if (row != null)
            {
                _currentDb.ExecuteCommand(@"UPDATE ItemIssueStock SET AvailableQuantity = @p_available, CustomerConsignmentQuantity = @p_customerConsignment,
                    SupplierConsignmentQuantity = @p_supplierConsignment WHERE ItemIssueGuid = @p_issueGuid AND WarehouseId = @p_warehouseId;", parameters);
                return;
            }

            // A new row copies what the issue and the warehouse say about themselves.
            var issue = _currentDb.GetDataRow("SELECT IssueId, ItemKeyId, ReturnWeek, ReturnYear FROM ItemIssue WHERE Guid = @p_issueGuid;",
                _currentDb.CreateParameter("@p_issueGuid", order.ItemIssueGuid.ToString()));
            // The item key comes from the ItemIssue row, or from the movement when that row or its
            // value is missing.
            string itemKeyId = issue != null && !issue.IsNull("ItemKeyId") ? issue["ItemKeyId"].ToString() : order.ItemKeyId;
            // The item description is looked up in GlobalVars.GlobalDictionaryItems, and the
            // warehouse description in GlobalListWarehouses. Each is null when its global is null
            // or has no entry.
            var item = itemKeyId != null && GlobalVars.GlobalDictionaryItems != null && GlobalVars.GlobalDictionaryItems.ContainsKey(itemKeyId) ? GlobalVars.GlobalDictionaryItems[itemKeyId] : null;
            var warehouse = GlobalVars.GlobalListWarehouses?.FirstOrDefault(x => x.Id == warehouseId);
            // IssueId also prefers the ItemIssue row. ReturnWeek and ReturnYear are 0 when the
            // issue row or its values are missing.
            parameters = parameters.Concat(new IDbDataParameter[]
            {
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId),
                _currentDb.CreateParameter("@p_itemDescription", item != null ? item.Description : null),
                _currentDb.CreateParameter("@p_issueId", issue != null && !issue.IsNull("IssueId") ? issue["IssueId"].ToString() : order.ItemIssueId),
                _currentDb.CreateParameter("@p_warehouseDescription", warehouse != null ? warehouse.Description : null),
                _currentDb.CreateParameter("@p_returnWeek", issue != null && !issue.IsNull("ReturnWeek") ? Convert.ToInt32(issue["ReturnWeek"]) : 0),
                _currentDb.CreateParameter("@p_returnYear", issue != null && !issue.IsNull("ReturnYear") ? Convert.ToInt32(issue["ReturnYear"]) : 0)
            }).ToArray();
            // The issue Guid fills both ItemIssueGuid and IssueGuid.
            _currentDb.ExecuteCommand(@"INSERT INTO ItemIssueStock (ItemIssueGuid, IssueGuid, ItemKeyId, ItemDescription, IssueId, WarehouseId, WarehouseDescription,
                    AvailableQuantity, CustomerConsignmentQuantity, SupplierConsignmentQuantity, ReturnWeek, ReturnYear)
                VALUES (@p_issueGuid, @p_issueGuid, @p_itemKeyId, @p_itemDescription, @p_issueId, @p_warehouseId, @p_warehouseDescription,
                    @p_available, @p_customerConsignment, @p_supplierConsignment, @p_returnWeek, @p_returnYear);", parameters);
        }

        /// <summary>
        /// Writes every field of the movement. ApplyStockOrders calls this only for movements that
        /// are not undos, so IsUndoOperation is stored as false from there.
        /// </summary>
        private void InsertItemIssueStockOrder(ItemIssueStockOrders order)
        {
            _currentDb.ExecuteCommand(@"INSERT INTO ItemIssueStockOrders (ItemIssueGuid, ItemIssueId, ItemKeyId, WarehouseId, DestinationWarehouseId, DocumentGuid,
                    DetailGuid, Quantity, CustomerConsignmentQuantity, SupplierConsignmentQuantity, StockFlow, StockBehaviour, EntityType, TaxPointDate,
                    IsTransfer, IsUndoOperation, IsInventory)
                VALUES (@p_issueGuid, @p_issueId, @p_itemKeyId, @p_warehouseId, @p_destinationWarehouseId, @p_documentGuid,
                    @p_detailGuid, @p_quantity, @p_customerConsignment, @p_supplierConsignment, @p_stockFlow, @p_stockBehaviour, @p_entityType, @p_taxPointDate,
                    @p_isTransfer, @p_isUndo, @p_isInventory);",
                _currentDb.CreateParameter("@p_issueGuid", order.ItemIssueGuid.ToString()),
                _currentDb.CreateParameter("@p_issueId", order.ItemIssueId),
                _currentDb.CreateParameter("@p_itemKeyId", order.ItemKeyId),
                _currentDb.CreateParameter("@p_warehouseId", order.WarehouseId),
                _currentDb.CreateParameter("@p_destinationWarehouseId", order.DestinationWarehouseId),
                _currentDb.CreateParameter("@p_documentGuid", order.DocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_detailGuid", order.DetailGuid.ToString()),
                _currentDb.CreateParameter("@p_quantity", order.Quantity),
                _currentDb.CreateParameter("@p_customerConsignment", order.CustomerConsignmentQuantity),
                _currentDb.CreateParameter("@p_supplierConsignment", order.SupplierConsignmentQuantity),
                _currentDb.CreateParameter("@p_stockFlow", (int)order.StockFlow),
                _currentDb.CreateParameter("@p_stockBehaviour", (int)order.StockBehaviour),
                _currentDb.CreateParameter("@p_entityType", order.EntityType),
                _currentDb.CreateParameter("@p_taxPointDate", order.TaxPointDate),
                _currentDb.CreateParameter("@p_isTransfer", order.IsTransfer),
                _currentDb.CreateParameter("@p_isUndo", order.IsUndoOperation),
                _currentDb.CreateParameter("@p_isInventory", order.IsInventory));
        }

        /// <summary>
        /// The consignment columns of a movement follow its flow: customer side going out,
        /// supplier side coming in.
        /// </summary>
        private static void SetConsignment(ItemIssueStockOrders order)
        {
            // Example: a consignment exit of 3 gives customer 3 and supplier 0. A transfer,
            // inventory or count movement, or any non-consignment movement, gives 0 on both sides.
            bool consignment = order.StockBehaviour == StockBehaviour.Consignment;
            order.CustomerConsignmentQuantity = consignment && order.StockFlow == StockFlow.outgoing ? order.Quantity : 0m;
            order.SupplierConsignmentQuantity = consignment && order.StockFlow == StockFlow.ingoing ? order.Quantity : 0m;
        }

        private static bool NegativeStockAllowed(int warehouseId)
        {
            // A null warehouse list, or a warehouse missing from it, counts as allowing negative
            // stock, so the check in ApplyStockOrder lets the exit pass.
            var warehouse = GlobalVars.GlobalListWarehouses?.FirstOrDefault(x => x.Id == warehouseId);
            return warehouse == null || warehouse.AllowNegativeStock;
        }
    }
}
