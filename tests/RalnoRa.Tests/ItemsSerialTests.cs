using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Serial numbers and batches of document lines, stored with a sale (SalesDocumentProvider.Save)
    /// and read back with it, then found and removed through ItemSerialNumberProvider.
    /// </summary>
    [Collection("IniFile")]
    public class ItemsSerialTests : DocsSalesDatabase
    {
        [Fact]
        public void SerialNumberAndBatchOfALineAreStoredAndReadBackWithTheirDocumentAndGoWithIt()
        {
            var sale = NewSale(1);
            var line = sale.CurrentDocument.Details.Single();
            var serial = new ItemSerialNumber { Guid = Guid.NewGuid(), ItemKeyId = "B1", Identifier1 = "SN-1", SerialNumberType = new SerialNumberType { Id = 1 }, AttributeCode = "", IsNew = true };
            line.ListItemSerialNumber = new List<ItemSerialNumber> { serial };
            line.Batches = new List<ItemBatch> { new ItemBatch { KeyId = "L1", Quantity = 1 } };
            Assert.True(sale.Save());

            var stored = new SalesDocumentProvider(_db).Get<SalesDocument>(sale.CurrentDocument.Guid).Details.Single();
            Assert.Equal("SN-1", stored.ListItemSerialNumber.Single().Identifier1);
            Assert.Equal(1m, stored.Batches.Single(b => b.KeyId == "L1").Quantity);

            // saved again (an edit), the line keeps its serial number
            Assert.True(sale.Save());
            stored = new SalesDocumentProvider(_db).Get<SalesDocument>(sale.CurrentDocument.Guid).Details.Single();
            Assert.Equal("SN-1", stored.ListItemSerialNumber.Single().Identifier1);

            var provider = new ItemSerialNumberProvider(_db);
            Assert.Equal("B1", provider.Get(serial.Guid).ItemKeyId);
            Assert.True(provider.VerifyIfExist("SN-1", 1, "B1", 1, null, false));
            Assert.False(provider.VerifyIfExist("SN-1", 1, "B2", 1, null, false));
            Assert.True(provider.VerifyIfExist("SN-1", 1, "B2", 1, null, true));

            // removing the document's lines takes the serial number it alone used
            provider.DeleteDetails(sale.CurrentDocument.Guid);
            Assert.False(provider.VerifyIfExist("SN-1", 1, "B1", 1, null, false));
        }

        [Fact]
        public void ASaleTakesFromStockTheSerialNumberAndTheBatchItNames()
        {
            // a stock entry of two serial numbers and of a new batch of 10, then a sale of one of them and 3 of the batch
            var entry = NewSale(10, EDocumentType.Stock, StockFlow.ingoing);
            var serials = new[] { "SN-1", "SN-2" }.Select(s => new ItemSerialNumber { Guid = Guid.NewGuid(), ItemKeyId = "B1", Identifier1 = s, SerialNumberType = new SerialNumberType { Id = 1 }, AttributeCode = "", IsNew = true }).ToList();
            entry.CurrentDocument.Details.Single().ListItemSerialNumber = serials;
            entry.CurrentDocument.Details.Single().Batches = new List<ItemBatch> { new ItemBatch { Guid = Guid.NewGuid(), KeyId = "L1", Quantity = 10 } };
            Assert.True(entry.Save());
            var sale = NewSale(3);
            sale.CurrentDocument.Details.Single().ListItemSerialNumber = new List<ItemSerialNumber> { serials[0] };
            sale.CurrentDocument.Details.Single().Batches = new List<ItemBatch> { new ItemBatch { KeyId = "L1", Quantity = 3 } };
            Assert.True(sale.Save());

            Assert.Equal("L1", new ItemBatchProvider(_db, false).GetAll().Single().KeyId);
            Assert.Equal(7m, Convert.ToDecimal(_db.ExecuteScalarCommand("select AvailableQuantity from ItemBatchStock;")));
            Assert.Equal("SN-2", new ItemSerialNumberProvider(_db).GetAllItemSerialNumberStock("B1").Single(s => s.AvailableQuantity > 0).Identifier1);
        }
    }
}
