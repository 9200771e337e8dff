using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class ItemStockProvider
    {
        /// <summary>
        /// Sets the average cost (PCM) and last cost of every line of the document, as the stock
        /// rebuild would: from the stock of the line's item, origin warehouse and attributes at
        /// the line's date, leaving out the document's own movements, and from the lines of the
        /// same item before it in the document. A line whose item does not control stock moves no
        /// stock and keeps the costs it has (the item's), save a purchase line's last cost.
        /// The last cost of a plain ingoing purchase line with positive quantity and amount is its
        /// unit net amount; every other line keeps the stock's last cost. An entry weighs the stock
        /// and the line: (stock * average + quantity * last cost) / (stock + quantity); stock that
        /// stays negative gives 0 and stock brought from negative above zero takes the line's last
        /// cost. An exit keeps the stock's average, or 0 when it leaves the stock negative.
        /// </summary>
        public void CalculatePCMToDocument(ItemTransactionDocument transaction)
        {
            if (transaction == null || transaction.Details == null || transaction.TypeEntity == null)
                return;

            StockFlow flow = (StockFlow)transaction.TypeEntity.StockFlow;
            bool isPurchase = transaction.TypeEntity.DocumentType == (int)EDocumentType.Purchase;
            bool plainBehaviour = transaction.TypeEntity.StockBehaviour == 0;

            // Stock as the document's earlier lines left it, per item, warehouse and attributes.
            Dictionary<string, ItemStock> stocks = new Dictionary<string, ItemStock>(StringComparer.InvariantCultureIgnoreCase);

            foreach (SalesDocumentDetail detail in transaction.Details)
            {
                if (string.IsNullOrEmpty(detail.ItemKeyId))
                    continue;

                bool purchaseLine = isPurchase && flow == StockFlow.ingoing && plainBehaviour && detail.Quantity > 0 && detail.TotalNetAmount > 0;
                if (detail.Item != null && !detail.Item.StockControl)
                {
                    if (purchaseLine)
                        detail.LastCostPrice = detail.TotalNetAmount / detail.Quantity;
                    continue;
                }

                List<ItemAttributeElement> attributes = detail.HasAttributes() ? detail.ItemAttributes : null;
                string key = detail.ItemKeyId + "|" + detail.OriginWarehouse + "|" + (attributes == null ? string.Empty : ItemAttributeElement.GetKey(attributes));

                ItemStock stock;
                if (!stocks.TryGetValue(key, out stock))
                {
                    stock = Get(detail.ItemKeyId, detail.OriginWarehouse, detail.TaxPointDate, attributes, transaction.Guid);
                    if (stock == null)
                        stock = new ItemStock();
                    stocks.Add(key, stock);
                }

                decimal quantity = detail.Quantity;
                decimal lastCost = stock.LastCostPrice;
                if (purchaseLine)
                    lastCost = detail.TotalNetAmount / quantity;

                decimal average = stock.AverageCostPrice;
                if (flow == StockFlow.ingoing)
                {
                    if (stock.AvailableQuantity + quantity < 0)
                        average = 0;
                    else if (stock.AvailableQuantity < 0 && stock.AvailableQuantity + quantity > 0)
                        average = lastCost;
                    else if (stock.AvailableQuantity + quantity > 0)
                        average = (stock.AvailableQuantity * stock.AverageCostPrice + lastCost * quantity) / (stock.AvailableQuantity + quantity);

                    stock.AvailableQuantity += quantity;
                }
                else if (flow == StockFlow.outgoing)
                {
                    if (stock.AvailableQuantity - quantity < 0)
                        average = 0;

                    stock.AvailableQuantity -= quantity;
                }

                detail.AverageCostPrice = average;
                detail.LastCostPrice = lastCost;

                stock.AverageCostPrice = average;
                stock.LastCostPrice = lastCost;
            }
        }

        /// <summary>
        /// Rebuilds the stock of the document's items from the document's date, keeping what the
        /// stock counts after that date fixed (the after-inventory rebuild), item by item from the
        /// earliest line of each item.
        /// </summary>
        public void RebuildItemStockOrdersForPosteriorInventories(ItemTransactionDocument transaction)
        {
            if (transaction == null || transaction.Details == null)
                return;

            foreach (KeyValuePair<string, DateTime> item in EarliestDates(transaction.Details, d => d.ItemKeyId, d => d.TaxPointDate))
                RebuildItemStockOrders(item.Value, item.Key, false, null, true);
        }

        /// <summary>
        /// Recomputes the last and average costs of the movements that follow the given ones: the
        /// movements of each item are replayed from its earliest given date, which writes the
        /// costs back to the stock and to the document lines.
        /// </summary>
        public void RebuildLastAndAverageCostPrice(List<StockOperation> stockOperations)
        {
            if (stockOperations == null || stockOperations.Count == 0)
                return;

            foreach (KeyValuePair<string, DateTime> item in EarliestDates(stockOperations, o => o.ItemKeyId, o => o.OperationDate))
                RebuildItemStockOrders(item.Value, item.Key);
        }

        private static Dictionary<string, DateTime> EarliestDates<T>(IEnumerable<T> source, Func<T, string> itemKeyId, Func<T, DateTime> date)
        {
            Dictionary<string, DateTime> dates = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase);
            foreach (T element in source)
            {
                string key = itemKeyId(element);
                if (string.IsNullOrEmpty(key))
                    continue;

                DateTime current;
                if (!dates.TryGetValue(key, out current) || date(element) < current)
                    dates[key] = date(element);
            }

            return dates;
        }
    }
}
