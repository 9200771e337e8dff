/*
 * Each test gets a new database of its own, built with the program's schema, and then saves and
 * reads back documents by driving SalesDocumentManager. DocsSalesDatabase connects through IniFile
 * and Db, initialises the schema, fills the GlobalVars caches for terminal 1 and saves item B1.
 * NewSale and AddLines are the common path: Init the manager, then for each quantity run Init,
 * SetItem, SetQuantity and Commit on its DetailManager. The tests then check the stored rows
 * through providers and through plain SQL on the tables. The caches are process-wide statics, so
 * the test class sits in the "IniFile" collection, which keeps xUnit from running it in parallel
 * with the other classes in that collection.
 */
using System;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// A database of the program's own schema made current, with the caches the start's LoadTerminal
    /// fills, one item "B1", and sales built through SalesDocumentManager.
    /// </summary>
    public abstract class DocsSalesDatabase : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own database. The name
        /// holds only letters, digits and an underscore, so it can go between backticks in the drop
        /// statement.
        /// </summary>
        private readonly string _name = "t_dsal_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        protected readonly DbUniversal _db;

        /// <summary>
        /// The connection settings are all filled in before Db.Connect is called.
        /// Db.CurrentDatabase is cleared first, and _db then keeps whatever connection Db.Connect
        /// leaves as current.
        /// </summary>
        protected DocsSalesDatabase()
        {
            IniFile.DbType = 1;
            IniFile.DbServer = "127.0.0.1";
            IniFile.DbPort = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            IniFile.DbUser = "root";
            IniFile.DbPassword = "";
            IniFile.DbName = _name;
            Db.CurrentDatabase = null;
            Db.Connect();
            _db = Db.CurrentDatabase;
            // This builds the schema in the empty database. LogicUI only has to answer the
            // demo-data question that initialisation may ask.
            _db.Connection().InitializeDatabase(new LogicUI());
            // what the start's LoadTerminal fills
            IniFile.Terminal = 1;
            // This reads terminal 1 from the new schema, and it comes after IniFile.Terminal is
            // set, so the terminal and its configuration agree.
            IniFile.TerminalConfiguration = new TerminalProvider().Get(1);
            GlobalVars.LoadTerminalConfig();
            GlobalVars.LoadCurrency();
            GlobalVars.LoadTaxes();
            GlobalVars.LoadWarehouses();
            GlobalVars.LoadListPaymentTypes();
            GlobalVars.LoadListPaymentModes();
            GlobalVars.LoadListCustomers();
            GlobalVars.LoadListXConfigDocumentsTypes();
            GlobalVars.LoadListXConfigDocumentsSeries();
            // The true flag saves B1 as a new row. LoadListItems runs after the save, so the
            // cached list is read once B1 exists.
            Assert.True(new ItemProvider(_db).Save(new ItemBE { KeyId = "B1", Description = "Bolo", Tax1 = 1, RetailPrice1 = 12.3m }, true));
            GlobalVars.LoadListItems();
        }

        /// <summary>
        /// This drops the database through the same connection it was made with, then closes it and
        /// clears Db.CurrentDatabase. The IniFile settings are left as they are, and the next
        /// constructor overwrites them.
        /// </summary>
        public void Dispose()
        {
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
            Db.CurrentDatabase = null;
        }

        class LogicUI : ILogicUI
        {
            public DemoDataBE GetDemoData()
            {
                // This is a fixed answer with the PT_AT business model, an empty demo name and
                // number 0.
                return new DemoDataBE { BusinessModelDemo = BusinessModel.PT_AT, XDProgram = XDLicence.XDProgram, DemoName = "", DemoNumber = 0 };
            }
        }

        /// <summary>
        /// The document kind defaults to Sales and the stock flow to None. The manager comes back
        /// unsaved, so a caller can still set a voucher, an entity, points or a price before
        /// calling Save.
        /// </summary>
        protected SalesDocumentManager NewSale(decimal quantity, EDocumentType kind = EDocumentType.Sales, StockFlow flow = StockFlow.None)
        {
            var manager = new SalesDocumentManager(_db, kind, null, flow);
            Assert.True(manager.Init());
            AddLines(manager, quantity);
            return manager;
        }

        /// <summary>Adds a line of B1 for each quantity, in that order.</summary>
        protected void AddLines(SalesDocumentManager manager, params decimal[] quantities)
        {
            foreach (var quantity in quantities)
            {
                // Each line starts from a fresh detail and reads B1 from the database again. Every
                // step is asserted, so a refused step fails the test at the point where it
                // happens.
                manager.DetailManager.Init(false, false);
                Assert.True(manager.DetailManager.SetItem(new ItemProvider(_db).Get("B1")).Success);
                Assert.True(manager.DetailManager.SetQuantity(quantity, false, false));
                Assert.True(manager.DetailManager.Commit(true, true));
            }
        }
    }

    /// <summary>
    /// Sales documents saved through SalesDocumentManager and read back through SalesDocumentProvider,
    /// with their series counter and checksums.
    /// </summary>
    [Collection("IniFile")]
    public class DocsSalesTests : DocsSalesDatabase
    {
        [Fact]
        public void SalesSavedTwiceInASeriesGetConsecutiveNumbersAndAreReadBack()
        {
            // the first sale issues a voucher of 10 that pays part of the second, a customer's, which earns 3 points
            var first = NewSale(1);
            // DocGuid ties the voucher to the first sale. Both HasIssuedVoucher and IssuedVoucher
            // are set before Save, so the voucher is stored along with that sale.
            var voucher = new Voucher { Guid = Guid.NewGuid(), DocGuid = first.CurrentDocument.Guid, TotalValue = 10m, CurrencyId = 1, CurrencyRate = 1m };
            first.CurrentDocument.HasIssuedVoucher = true;
            first.CurrentDocument.IssuedVoucher = voucher;
            Assert.True(first.Save());
            var second = NewSale(2);
            // The payment carries both the voucher object and its guid. Its Amount of 10 equals
            // the voucher's TotalValue, so it uses the whole voucher, and SpentValue is expected
            // to read 10 further down.
            var byVoucher = new VoucherPaymentDetail { Guid = Guid.NewGuid(), VoucherGuid = voucher.Guid, Voucher = voucher, Amount = 10m };
            second.CurrentDocument.PaymentDetails.Add(new InvoicePaymentDetailsBE { PaymentTypeId = 1, PaymentMechanism = "CO", Total = 10m, VoucherPaymentDetail = byVoucher });
            // The customer is saved first and the customer cache is reloaded before SetEntity, so
            // the cache already holds C1 when it is set on the sale.
            new EntityProvider(_db).Save(new Entity { KeyId = "C1", Name = "Ana" }, true);
            GlobalVars.LoadListCustomers();
            Assert.True(second.SetEntity(new EntityProvider(_db).Get("C1")));
            second.CurrentDocument.Points = 3m;
            Assert.True(second.Save());

            var a = first.CurrentDocument;
            var b = second.CurrentDocument;
            // Both sales use the manager's default series, and the second save takes the next
            // number in it.
            Assert.Equal(a.Series, b.Series);
            Assert.Equal(a.Number + 1, b.Number);

            // The sale is read back by guid through a new provider, so the values come from the
            // tables and not from the document kept in memory.
            var stored = new SalesDocumentProvider(_db).Get<SalesDocument>(b.Guid);
            Assert.Equal(b.Number, stored.Number);
            Assert.Equal("B1", stored.Details.Single().ItemKeyId);
            Assert.Equal(2m, stored.Details.Single().Quantity);
            Assert.Equal(b.TotalAmount, stored.TotalAmount);
            Assert.NotEqual(0m, stored.TotalAmount);
            Assert.Equal(10m, stored.PaymentDetails.Single(p => p.PaymentMechanism == "CO").VoucherPaymentDetail.Amount);
            Assert.Equal(10m, new VoucherProvider(_db).Get(voucher.Guid).SpentValue);
            Assert.Equal(3m, new EntityPointsLedgerProvider(_db).GetEntityPoints("C1"));
            // Terminal 1 is the IniFile.Terminal that the constructor set.
            Assert.Equal(1, new DocumentHeaderProvider(_db).Get(b.Guid, null).Terminal);

            // the counter holds the last number and its checksum, which the header carries too; the
            // boot's check of signed counters reads it from the counter's CheckSum column
            var counter = new DocumentCounterProvider(_db).GetAll(false).Single(c => c.DocumentId == b.Type && c.SerieId == b.Series);
            Assert.Equal(b.Number, counter.Counter);
            Assert.False(string.IsNullOrEmpty(b.CheckSum));
            Assert.Equal(b.CheckSum, counter.CheckSum);
            Assert.Equal(b.CheckSum, _db.ExecuteScalarCommand("select checksum from xconfigdocumentscounters where id = @p_id;", _db.CreateParameter("@p_id", counter.Id)));
            Assert.Equal(b.CheckSum, new DocumentHeaderProvider(_db).Get(b.Guid, null).CheckSum);

            // a document is inserted once; an empty sale is refused and takes no number
            Assert.Throws<DocumentValidationException>(() => new SalesDocumentProvider(_db).Save(b, true));
            // A sale with no lines gives false from Save, and the counter still holds b's number.
            var empty = new SalesDocumentManager(_db, EDocumentType.Sales);
            Assert.True(empty.Init());
            Assert.False(empty.Save());
            Assert.Equal(b.Number, new DocumentCounterProvider(_db).Get(counter.Id).Counter);

            // the customer redeems 2 of its 3 points, then 1, each on a points document (DCP) numbered and saved as a
            // redemption screen does; cancelling the first gives its 2 points back and takes its line out of the live lines
            var dcp = GlobalVars.GlobalListXConfigDocumentsTypes.Single(t => t.KeyId == "DCP");
            var points = new PointsDiscountDocumentProvider(_db);
            // Each redemption takes its number and date together from GetNextNumber. The date
            // becomes CreateDate before the document is saved as a new row.
            Func<decimal, PointsDiscountDocument> redeem = movement =>
            {
                var doc = new PointsDiscountDocument { Guid = Guid.NewGuid(), Entity = stored.Entity, Address = new Address(), Currency = b.Currency,
                    Salesman = new UserProvider(_db).Get(1), TypeEntity = dcp, Type = dcp.Id, Series = b.Series, PointsMovement = movement,
                    DiscountType = PointsDiscountType.Immediate, Item = new ItemProvider(_db).Get("B1"), ItemQuantity = 1m };
                doc.Number = points.GetNextNumber(b.Series, dcp.Id, out DateTime date);
                doc.CreateDate = date;
                Assert.True(points.Save(doc, true));
                return doc;
            };
            var one = redeem(2m);
            var two = redeem(1m);
            // These are the first two numbers of the points documents in this series.
            Assert.Equal(new[] { 1, 2 }, new[] { one.Number, two.Number });
            // The ledger goes from 3, minus 2, minus 1, to 0.
            Assert.Equal(0m, new EntityPointsLedgerProvider(_db).GetEntityPoints("C1"));
            // read back with a rate of its own, which the cached currency does not take
            _db.ExecuteCommand("update documentsheaders set CurrencyRate = 2 where guid = @p_guid;", _db.CreateParameter("@p_guid", one.Guid.ToString()));
            // Number 1 is the first redemption, whose header rate was just set to 2.
            var read = points.Get(dcp.Id, b.Series, 1);
            Assert.Equal("B1", read.ItemKeyId);
            // The read document carries rate 2 while the cached currency with the same Id still
            // holds 1. So Get builds its own currency object and does not hand out the cached one.
            Assert.Equal(new[] { 2m, 1m }, new[] { read.Currency.EuroConvertionRate, GlobalVars.GlobalCurrencyList.Single(c => c.Id == read.Currency.Id).EuroConvertionRate });
            // Deleting the first redemption gives back its 2 points, so the ledger goes from 0 to
            // 2.
            Assert.True(points.Delete(one));
            Assert.Equal(2m, new EntityPointsLedgerProvider(_db).GetEntityPoints("C1"));
            // This counts the rows in the given table whose documentguid is the first redemption's
            // guid.
            Func<string, object> lines = table => _db.ExecuteScalarCommand("select count(*) from " + table + " where documentguid = @p_guid;", _db.CreateParameter("@p_guid", one.Guid.ToString()));
            // Its one line leaves documentsbodys and shows up in docbodyscanceled.
            Assert.Equal(0L, Convert.ToInt64(lines("documentsbodys")));
            Assert.Equal(1L, Convert.ToInt64(lines("docbodyscanceled")));
            // The counters stay rectifiable after the cancellation.
            Assert.True(new FixCountersManager().CanAutomaticRectifyCounters());
        }

        [Fact]
        public void PurchaseAndStockEntryAreSavedInTheirOwnKindAndReadBack()
        {
            // F1 is saved once and set as the entity on both the purchase and the stock entry.
            new EntityProvider(_db).Save(new Entity { KeyId = "F1", EntityType = 1, Name = "Moagem Lda" }, true);
            var item = new ItemProvider(_db).Get("B1");
            // The net price is stored before the managers are built. AddLines reads B1 from the
            // database, so both lines see 8.55.
            item.PurchaseNetPrice = 8.55m;
            Assert.True(new ItemProvider(_db).Save(item, false));
            // Both managers are built, and their line of 4 committed, before the loop starts. The
            // purchase keeps flow None and the stock entry is ingoing.
            foreach (var manager in new[] { NewSale(4, EDocumentType.Purchase), NewSale(4, EDocumentType.Stock, StockFlow.ingoing) })
            {
                if (manager.DocType == EDocumentType.Purchase)   // bought at another price than the item's
                    Assert.True(manager.DetailManager.SetUnitPrice(3.80m) && manager.DetailManager.Commit(true, true));
                Assert.True(manager.SetEntity(new EntityProvider(_db).GetAll().Single(e => e.KeyId == "F1")));
                manager.CurrentDocument.ExtraDocReference = "FT P/7";   // the supplier's document, as B2BDocumentProcessor sets it
                Assert.True(manager.Save());
                var doc = manager.CurrentDocument;
                // The document type saved with the document matches the manager's kind.
                Assert.Equal((int)manager.DocType, doc.TypeEntity.DocumentType);
                // Both kinds are read back as StockDocument by type, series and number, then
                // compared with what was saved.
                var stored = new SalesDocumentProvider(_db).Get<StockDocument>(doc.Type, doc.Series, doc.Number);
                Assert.Equal(doc.Guid, stored.Guid);
                Assert.Equal(4m, stored.Details.Single().Quantity);
                Assert.Equal(doc.Currency.Id, stored.Currency.Id);
                Assert.Equal("F1", stored.Entity.KeyId);
                Assert.Equal("FT P/7", stored.ExtraDocReference);
                // the purchase line's last cost is what it was bought at; the stock entry's the item's
                Assert.Equal(manager.DocType == EDocumentType.Purchase ? 3.80m : 8.55m, 
                    Convert.ToDecimal(_db.ExecuteScalarCommand("select LastCostPrice from documentsbodys where documentguid = @p_guid;", _db.CreateParameter("@p_guid", doc.Guid.ToString()))));
            }
        }

        [Fact]
        public void ARebuildCostsATransferByItsAmountAndReplaysACountThatConfirmsTheStock()
        {
            // Warehouse 2 is inserted with plain SQL, so the warehouse cache has to be reloaded
            // before a line can use it.
            _db.ExecuteCommand("insert into xconfigwarehouses (Id, Description) values (2, 'Armazém 2');");
            GlobalVars.LoadWarehouses();
            new EntityProvider(_db).Save(new Entity { KeyId = "F1", EntityType = 1, Name = "Moagem Lda" }, true);
            var item = new ItemProvider(_db).Get("B1");
            // StockControl is switched on before any document is saved.
            item.StockControl = true;
            Assert.True(new ItemProvider(_db).Save(item, false));
            // a day apart: 4 bought at 10 into each warehouse, the first's 4 counted at 10, then 2 moved from it to the second at 10
            foreach (var flow in new[] { StockFlow.ingoing, StockFlow.ingoing, StockFlow.inventory, StockFlow.transfer })
            {
                // Every line saved so far is moved back one day before each new document. After
                // four passes the first document is three days old, the second two, the third one
                // and the transfer none, so their dates follow the order they were made in.
                _db.ExecuteCommand("update documentsbodys set TaxPointDate = TaxPointDate - interval 1 day;");
                // An ingoing step is saved as a Purchase with flow None. The inventory and
                // transfer steps are Stock documents with that flow.
                var manager = new SalesDocumentManager(_db, flow == StockFlow.ingoing ? EDocumentType.Purchase : EDocumentType.Stock, null, flow == StockFlow.ingoing ? StockFlow.None : flow);
                Assert.True(manager.Init() && manager.SetEntity(new EntityProvider(_db).GetAll().Single(e => e.KeyId == "F1")));
                manager.DetailManager.Init(false, false);
                Assert.True(manager.DetailManager.SetItem(new ItemProvider(_db).Get("B1")).Success);
                // The purchase numbered 2, the second one, goes to warehouse 2. The first goes to
                // warehouse 1.
                bool second = flow == StockFlow.ingoing && manager.CurrentDocument.Number == 2;
                // The transfer moves 2 units and the other documents 4.
                Assert.True(manager.DetailManager.SetWarehouse(second ? 2 : 1) && manager.DetailManager.SetQuantity(flow == StockFlow.transfer ? 2 : 4, false, false));
                Assert.True(manager.DetailManager.SetUnitPrice(10m) && manager.DetailManager.Commit(true, true));
                // The destination is set on the committed line after Commit and before Save:
                // warehouse 2 for the transfer, 0 for the rest.
                manager.CurrentDocument.Details.Single().DestinationWarehouse = flow == StockFlow.transfer ? 2 : 0;
                Assert.True(manager.Save());
            }
            // The rebuild of B1 starts from a date earlier than every document saved here.
            new ItemStockProvider(_db).RebuildItemStockOrders(new DateTime(2000, 1, 1), "B1");
            // This reads AverageCostPrice from the single line that has the given flow.
            Func<StockFlow, decimal> average = flow => Convert.ToDecimal(_db.ExecuteScalarCommand("select AverageCostPrice from documentsbodys where StockFlow = " + (int)flow + ";"));
            // Every unit came in at 10, so the count and the transfer are both costed at an
            // average of 10.
            Assert.Equal(new[] { 10m, 10m }, new[] { average(StockFlow.inventory), average(StockFlow.transfer) });
        }

        [Fact]
        public void AReferenceNamesItsOriginAndItsDestinationDocument()
        {
            var origin = NewSale(2);
            Assert.True(origin.Save());
            var destination = NewSale(2);
            Assert.True(destination.Save());
            var o = origin.CurrentDocument;
            var d = destination.CurrentDocument;
            // The reference links the origin's first line to the destination's first line, with
            // quantity 2, as a Conversion.
            new DocumentReferenceProvider(_db).Save(new DocumentReferenceBE { OriginDocumentGuid = o.Guid, OriginBodyGuid = o.Details[0].Guid, Quantity = 2m,
                DestinationDocumentGuid = d.Guid, DestinationBodyGuid = d.Details[0].Guid, RelationType = DocumentRelationType.Conversion });

            // The select asks with DocumentRelationType.Unknown and expects exactly one link for
            // the origin.
            var link = Assert.Single(((MySqlDA)_db.Connection()).DocumentReferenceSelect(o.Guid, DocumentRelationType.Unknown));
            Assert.Equal(new[] { o.Number, d.Number }, new[] { link.OriginDocIdentifier.Number, link.DestinationDocIdentifier.Number });
        }

        [Fact]
        public void ABankDetailKeepsItsPaymentTypeWhenReadBack()
        {
            var banks = new PaymentBankDetailsProvider(_db);
            // PaymenTypeId 3 is the value that has to survive the round trip.
            var cheque = new PaymentBankDetail { Guid = Guid.NewGuid(), Number = 1, SerieId = 1, DocumentTypeId = 1, PaymenTypeId = 3, PaymentMechanism = "CH", DeferredDate = new DateTime(2026, 2, 1), Amount = 20m };
            Assert.True(banks.Save(cheque, true));
            // Both the single Get and the GetAll listing must give the same PaymenTypeId back.
            Assert.Equal(3, banks.Get(cheque.Guid).PaymenTypeId);
            Assert.Equal(3, banks.GetAll().Single(b => b.Guid == cheque.Guid).PaymenTypeId);
        }

        [Fact]
        public void CountersBehindTheirLastDocumentAreRectifiableOnlyWhileItsChecksumHolds()
        {
            // Two sales are saved, and the second is the last document in the series.
            Assert.True(NewSale(1).Save());
            var last = NewSale(1);
            Assert.True(last.Save());
            var doc = last.CurrentDocument;

            // rewriting the last documents' checksums keeps the counters where they are
            new FixCountersManager().UpdateLastDocumentSeriesCheckSum(_db);
            var next = NewSale(1);
            Assert.True(next.Save());
            // After the checksums are rewritten, the next sale still follows on from the last
            // number.
            Assert.Equal(doc.Number + 1, next.CurrentDocument.Number);

            // The guid parameter is bound on every call, and only the statements that name @p_guid
            // use it.
            Func<string, int> run = sql => _db.ExecuteCommand(sql, _db.CreateParameter("@p_guid", next.CurrentDocument.Guid.ToString()));
            // Every counter is pulled back one behind its last document, which can still be
            // rectified while that document's checksum holds.
            run("update xconfigdocumentscounters set counter = counter - 1;");
            Assert.True(new FixCountersManager().CanAutomaticRectifyCounters());
            // Once the last document's checksum is overwritten, rectifying is no longer allowed.
            run("update documentsheaders set checksum = 'x' where guid = @p_guid;");
            Assert.False(new FixCountersManager().CanAutomaticRectifyCounters());
        }
    }
}
