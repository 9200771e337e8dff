/*
 * Runs ItemBatchStockOrdersProvider and ItemIssueStockOrdersProvider against a throwaway MariaDB
 * database that each test instance creates with the MySqlInitFirstVersion7 schema and Dispose
 * drops. Each test builds document lines and asks a provider for the stock orders of a document
 * type's stock flow. It then applies those orders and reads the stock tables with plain SQL. The
 * batch test also undoes a sale by applying its stored operations again and deleting them, then
 * checks both the stock and what stays stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Entities;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The batch and issue movements of document lines, against the private MariaDB, on the
    /// tables MySqlInitFirstVersion7 creates.
    /// </summary>
    public class DocsStockOrdersTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;

        public DocsStockOrdersTests()
        {
            // RALNORA_DB_PORT selects the server port and defaults to 3306.
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            // A random ten-character suffix gives each test its own database, so no test sees
            // another's rows.
            _name = "t_docs_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "` character set utf8;");
            // The schema commands run after switching to the new database, so its tables are made
            // there.
            _db.ExecuteCommand("use `" + _name + "`;");
            _db.ExecuteCommand(new MySqlInitFirstVersion7((MySqlDA)_db.Connection()).GetExecuteCommands());
        }

        public void Dispose()
        {
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        /// <summary>
        /// Each call makes a new line Guid and document Guid, with one batch of the given quantity
        /// of item I1 in warehouse 1. The fixed TaxPointDate is what the exit stores as
        /// LastExitDate.
        /// </summary>
        private static SalesDocumentDetail Line(Guid batch, decimal quantity)
        {
            return new SalesDocumentDetail
            {
                Guid = Guid.NewGuid(), DocumentGuid = Guid.NewGuid(), ItemKeyId = "I1", OriginWarehouse = 1,
                TaxPointDate = new DateTime(2026, 1, 5),
                Batches = new List<ItemBatch> { new ItemBatch { Guid = batch, KeyId = "L1", Quantity = quantity } }
            };
        }

        [Fact]
        public void BatchEntryAndExitMoveTheStockAndAnUndoIsNotStored()
        {
            var provider = new ItemBatchStockOrdersProvider(_db);
            var batch = Guid.NewGuid();
            var entry = Line(batch, 5);
            var exit = Line(batch, 2);
            // The entry of 5 uses the single-line GenerateBatchOrder with an ingoing flow. The
            // exit of 2 goes through the list form with an outgoing flow, leaving 5 - 2 = 3
            // available.
            provider.ApplyStockOrders(provider.GenerateBatchOrder(entry, new XConfigDocumentsTypesBE { StockFlow = (int)StockFlow.ingoing }, false, false), false);
            var sale = new XConfigDocumentsTypesBE { StockFlow = (int)StockFlow.outgoing };
            provider.ApplyStockOrders(provider.GenerateBatchOrders(new List<SalesDocumentDetail> { exit }, sale, false, true), false);

            DataRow stock = _db.GetDataRow("SELECT AvailableQuantity, LastExitDate FROM ItemBatchStock WHERE Guid = '" + batch + "' AND WarehouseId = 1;");
            Assert.Equal(3m, Convert.ToDecimal(stock["AvailableQuantity"]));
            Assert.Equal(new DateTime(2026, 1, 5), Convert.ToDateTime(stock["LastExitDate"]));

            // Undoing the sale puts the 2 back and leaves only the entry's movement stored.
            provider.ApplyStockOrders(provider.GetStockOperations(exit.DocumentGuid, true), false);
            provider.DeleteBatchStockOrders(exit.DocumentGuid);
            // Stock is 5 again: the 3 left plus the 2 given back.
            Assert.Equal(5m, Convert.ToDecimal(_db.GetDataRow("SELECT AvailableQuantity FROM ItemBatchStock WHERE Guid = '" + batch + "';")["AvailableQuantity"]));
            Assert.Single(provider.GetStockOperations(entry.DocumentGuid, false));
            Assert.Empty(provider.GetStockOperations(exit.DocumentGuid, false));
        }

        [Fact]
        public void IssueTransferLeavesOneWarehouseAndEntersTheOther()
        {
            var provider = new ItemIssueStockOrdersProvider(_db);
            var issue = new ItemIssue { ItemKeyId = "I1", IssueId = "N1", Quantity = 4 };
            var line = new SalesDocumentDetail
            {
                Guid = Guid.NewGuid(), DocumentGuid = Guid.NewGuid(), ItemKeyId = "I1", OriginWarehouse = 1, DestinationWarehouse = 2,
                TaxPointDate = new DateTime(2026, 1, 5), ItemIssues = new List<ItemIssue> { issue }
            };
            // A transfer flow takes the issue's 4 out of OriginWarehouse 1 and puts it into
            // DestinationWarehouse 2 in one generated order.
            provider.ApplyStockOrders(provider.GenerateItemIssueOrder(line, new XConfigDocumentsTypesBE { StockFlow = (int)StockFlow.transfer }, false, false), false);

            // Reads this issue's available quantity in one warehouse from ItemIssueStock.
            Func<int, decimal> available = warehouse => Convert.ToDecimal(_db.GetDataRow("SELECT AvailableQuantity FROM ItemIssueStock WHERE ItemIssueGuid = '"
                + issue.Guid + "' AND WarehouseId = " + warehouse + ";")["AvailableQuantity"]);
            // Warehouse 1 held none of this issue, so it ends at -4 after giving 4.
            Assert.Equal(-4m, available(1));
            Assert.Equal(4m, available(2));
            Assert.True(provider.GetStockOperations(line.DocumentGuid, false)[0].IsTransfer);
        }
    }
}
