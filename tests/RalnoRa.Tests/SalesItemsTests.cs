/*
 * Saves an item in the shared widgets database and follows its stock in warehouse 1 through
 * generated and applied stock orders. An ingoing entry of 5 and an outgoing sale of 2 leave 3, and
 * applying the sale's operations back restores 5. The database comes from the Widgets collection
 * fixture and is reached through Db.CurrentDatabase; warehouses are loaded before any stock is
 * touched.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Items and their stock on the program's own schema (the widgets' database, MySqlDA.InitializeDatabase).
    /// </summary>
    [Collection("Widgets")]
    public class SalesItemsTests
    {
        readonly DbUniversal _db;

        /// <summary>
        /// Taking the fixture makes xUnit create the shared database before this constructor reads
        /// Db.CurrentDatabase.
        /// </summary>
        public SalesItemsTests(WidgetsDatabase database)
        {
            _db = Db.CurrentDatabase;
            GlobalVars.LoadWarehouses();
        }

        [Fact]
        public void SavedItemIsReadBackAndAnEntryLessASaleIsItsStock()
        {
            // A random key keeps this item apart from others in the shared database.
            string key = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.True(new ItemProvider(_db).Save(new ItemBE { KeyId = key, Description = "Bolo", StockControl = true }, true));
            var item = new ItemProvider(_db).Get(key);
            Assert.Equal("Bolo", item.Description);
            // an item keeps the Guid and SyncGuid it was stored with
            var again = new ItemProvider(_db).Get(key);
            Assert.Equal(new[] { item.Guid, item.SyncGuid }, new[] { again.Guid, again.SyncGuid });

            var stock = new ItemStockProvider(_db);
            // Every call builds a new line with its own Guid for warehouse 1, with the given
            // quantity.
            Func<decimal, SalesDocumentDetail> line = q => new SalesDocumentDetail
            {
                Guid = Guid.NewGuid(), ItemKeyId = key, OriginWarehouse = 1, Quantity = q, TaxPointDate = new DateTime(2026, 1, 5)
            };
            // Generating only produces the orders; nothing changes in stock until ApplyStockOrders
            // runs.
            stock.ApplyStockOrders(stock.GenerateStockOrders(Guid.NewGuid(), new List<SalesDocumentDetail> { line(5) }, false,
                new XConfigDocumentsTypesBE { StockFlow = (int)StockFlow.ingoing }, false), false);
            Guid sale = Guid.NewGuid();
            stock.ApplyStockOrders(stock.GenerateStockOrders(sale, new List<SalesDocumentDetail> { line(2) }, false,
                new XConfigDocumentsTypesBE { StockFlow = (int)StockFlow.outgoing }, false), false);
            // 5 in less 2 out leaves 3.
            Assert.Equal(3m, stock.Get(key, 1).AvailableQuantity);

            // undoing the sale gives the 2 back
            stock.ApplyStockOrders(stock.GetStockOperations(sale, true), false);
            // 3 plus the 2 returned gives 5.
            Assert.Equal(5m, stock.Get(key, 1).AvailableQuantity);
        }
    }
}
