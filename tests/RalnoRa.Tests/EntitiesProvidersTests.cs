/*
 * Round-trips each provider against one database shared by the whole class: the StartedDatabase
 * fixture, which xUnit creates before the first test, and Db.CurrentDatabase taken when each test
 * instance is built. Most tests save with the insert flag true, save again with false to update,
 * then read back and sometimes delete. Because rows from one test stay for the next, each test
 * uses its own entity keys so that lists by key see only its rows. Two tests save from two
 * connections at once through SavedByTwoCallersAtOnce. The last tests need no database and check
 * value types: Date equality and ordering, the locked-date text, change tracking and Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Entity, CRM, e-mail, settings, equipment and RMA providers against the private MariaDB, on the
    /// schema the start creates through the program's own InitializeDatabase.
    /// </summary>
    [Collection("IniFile")]
    public class EntitiesProvidersTests : IClassFixture<StartedDatabase>
    {
        /// <summary>
        /// This is taken when the instance is built, by which time the class fixture has already
        /// made the database current.
        /// </summary>
        private readonly DbUniversal _db = Db.CurrentDatabase;

        [Fact]
        public void CustomerIsSavedReadBackUpdatedAndDeleted()
        {
            var provider = new EntityProvider(_db);
            var types = new EntityTypesProvider(_db);
            // The type takes the next free id and is saved before the customer that refers to it.
            var distributor = new EntityTypes { Id = types.GetNextFreeEntityTypeId(), Description = "Distribuidor" };
            Assert.True(types.Save(distributor, true));
            // Types is keyed by the type's id, which is also what GetDicEntityListTypes gives for
            // C9.
            var customer = new Entity { KeyId = "C9", EntityType = 1, Name = "Cliente Nove", Vat = "501234560", City = "Porto", LimitCredit = 100m, Types = new Dictionary<int, EntityTypes> { { distributor.Id, distributor } } };
            provider.Save(customer, true);
            customer.City = "Braga";
            // The false flag updates the row saved just above, so the read shows Braga.
            provider.Save(customer, false);

            var read = provider.Get("C9");
            Assert.Equal("Cliente Nove", read.Name);
            Assert.Equal("501234560", read.Vat);
            Assert.Equal("Braga", read.City);
            Assert.Equal(100m, read.LimitCredit);
            Assert.Equal("Distribuidor", Assert.Single(read.Types).Value.Description);
            Assert.Equal(new[] { distributor.Id }, types.GetDicEntityListTypes()["C9"].Keys.ToArray());
            Assert.True(provider.Delete(read));
            // Once deleted, the key reads back as null.
            Assert.Null(provider.Get("C9"));
        }

        [Fact]
        public void EntityGroupIsInsertedUpdatedAndDeleted()
        {
            var provider = new EntityGroupsProvider(_db);
            // The id is the next free one on an empty table, which is 1, the id that Get("1")
            // reads below.
            var group = new EntityGroups { Id = provider.GetNextFreeEntityGroupId(), Description = "Retail", LimitCreditType = (CreditLimitTypes)1, LimitCredit = 250m, LimitDays = 30, Discount = 5m };
            Assert.True(provider.Save(group, true));
            group.Description = "Wholesale";
            Assert.True(provider.Save(group, false));

            var read = provider.Get("1");
            Assert.Equal("Wholesale", read.Description);
            Assert.Equal(250m, read.LimitCredit);
            Assert.Equal((CreditLimitTypes)1, read.LimitCreditType);
            // With group 1 stored, the next free id is 2.
            Assert.Equal(2, provider.GetNextFreeEntityGroupId());
            Assert.True(provider.Delete(group));
            // This expects no other group in the shared database.
            Assert.Empty(provider.GetAll());
        }

        [Fact]
        public void FilterIsSeenByItsOwnerOnlyUnlessSharedWithAll()
        {
            var provider = new FilterAndViewSettingsProvider(_db);
            var own = new FilterAndViewSettings { Guid = Guid.NewGuid().ToString(), Description = "Mine", UserId = 7, TypeName = "Grid", SaveId = "A1", PermissionType = 1, AssetsType = AssetsType.Filter, FilterAndViewData = "<f/>" };
            var all = new FilterAndViewSettings { Guid = Guid.NewGuid().ToString(), Description = "All", UserId = 8, TypeName = "Grid", SaveId = "A1", PermissionType = 0, AssetsType = AssetsType.Filter, FilterAndViewData = "<g/>" };
            Assert.True(provider.Save(own, true));
            Assert.True(provider.Save(all, true));

            // The stored TypeName comes back as SaveId followed by TypeName, so the listings below
            // ask for "A1Grid".
            Assert.Equal("A1Grid", provider.Get(own.Guid).TypeName);
            // User 7 sees its own filter (PermissionType 1) and the shared one (PermissionType 0),
            // which makes 2.
            Assert.Equal(2, provider.GetAllFiltersAndViews("A1Grid", AssetsType.Filter, 7, 0).Count);
            // User 9 owns neither filter, so only the shared one is listed.
            Assert.Equal("All", Assert.Single(provider.GetAllFiltersAndViews("A1Grid", AssetsType.Filter, 9, 0)).Description);
            // Both rows are filters, so asking for views lists nothing.
            Assert.Empty(provider.GetAllFiltersAndViews("A1Grid", AssetsType.View, 7, 0));
        }

        [Fact]
        public void CustomerHistoryListsOnlyThatCustomersEntriesNewestFirst()
        {
            var provider = new CrmProvider(_db);
            DateTime day = new DateTime(2026, 3, 1), time = new DateTime(2026, 3, 1, 10, 0, 0);
            var first = new CRM_HistoryBE { CustomerKeyId = "0", Date = day, EndDate = day, Time = time, EndTime = time, Obs = "called", User = 1, Task_Id = 1 };
            // The second entry is dated a day later than the first, and the third belongs to
            // customer X.
            var second = new CRM_HistoryBE { CustomerKeyId = "0", Date = day.AddDays(1), EndDate = day, Time = time, EndTime = time, Obs = "visited", User = 1, Task_Id = 1 };
            var other = new CRM_HistoryBE { CustomerKeyId = "X", Date = day, EndDate = day, Time = time, EndTime = time, Obs = "other", User = 1, Task_Id = 1 };
            Assert.True(provider.Save(first, true));
            Assert.True(provider.Save(second, true));
            Assert.True(provider.Save(other, true));
            first.Obs = "called back";
            // This updates the first entry's text, so the list must show the edited value.
            Assert.True(provider.Save(first, false));

            var history = provider.GetAllCustomerHistoryTasks("0");
            // The list is newest date first and leaves out customer X's entry.
            Assert.Equal(new[] { "visited", "called back" }, history.Select(h => h.Obs).ToArray());
            // Save filled in second.Id on insert.
            Assert.Equal(second.Id, history[0].Id);
        }

        [Fact]
        public void EmailAccountIsSavedThenServedFromTheCacheAsACopy()
        {
            // The global cache is set to null before the manager is made, and to an empty
            // dictionary at the end, so later tests do not find this account there.
            GlobalVars.GlobalDictionaryEmailConfiguration = null;
            var manager = new RalnoRa.Business.EmailConfigurationManager();
            var account = new EmailConfiguration { Id = Guid.NewGuid(), SmtpServer = "127.0.0.1", SmtpPort = 25, SenderEmail = "a@b.c", SyncStamp = DateTime.Now };
            Assert.True(manager.Save(account, true));

            Assert.Equal(account.Id, Assert.Single(manager.GetAll()).Id);
            var copy = manager.Get(account.Id);
            // The change is made on the returned copy, so the cached account still reads port 25.
            copy.SmtpPort = 587;
            Assert.Equal(25, manager.Get(account.Id).SmtpPort);
            // Both Guid.Empty and an id that was never saved give null.
            Assert.Null(manager.Get(Guid.Empty));
            Assert.Null(manager.Get(Guid.NewGuid()));
            GlobalVars.GlobalDictionaryEmailConfiguration = new Dictionary<Guid, EmailConfiguration>();
        }

        [Fact]
        public void RmaIsStoredUnderItsServiceOrderAndGoesWithIt()
        {
            var provider = new RMAProvider(_db);
            var order = Guid.NewGuid();
            // RmaId is the next free key. With no other RMA stored it is 1, which is what Get("1")
            // reads.
            var rma = new RMA { Guid = Guid.NewGuid(), RmaId = provider.GetNextFreeKeyId(), EquipmentId = 1, ComponentKeyId = "C1", Quantity = 2, Date = new DateTime(2026, 4, 1), Observations = "broken", WarrantyValid = true, ServiceOrderGuid = order, Status = "Open", SupplierKey = "0" };
            Assert.True(provider.Save(rma, true));
            rma.Status = "Sent";
            Assert.True(provider.Save(rma, false));

            var read = provider.Get("1");
            Assert.Equal("Sent", read.Status);
            Assert.Equal(2, read.Quantity);
            Assert.True(read.WarrantyValid);
            // Deleting by the service order guid removes the RMA, so the key reads null
            // afterwards.
            Assert.True(provider.DeleteFromServiceOrder(order));
            Assert.Null(provider.Get("1"));
        }

        [Fact]
        public void ContactGetsItsNewIdAndIsListedUnderItsEntityOnly()
        {
            var provider = new EntityContactsProvider(_db);
            var contact = new EntityContactsBE { EntityKeyId = "C9", Name = "Ana", PicturePath = "", Latitude = "", Longitude = "", Email1 = "ana@x.pt", BirthDate = new DateTime(1990, 5, 6) };
            // Save returns the new id and also writes it into contact.Id.
            int id = provider.Save(contact, true);
            // This contact belongs to C8, so the listing for C9 holds a single contact.
            provider.Save(new EntityContactsBE { EntityKeyId = "C8", Name = "Rui", PicturePath = "", Latitude = "", Longitude = "", BirthDate = new DateTime(1990, 5, 6) }, true);

            Assert.Equal(contact.Id, id);
            var listed = Assert.Single(provider.GetEntityContactsByEntityKeyId("C9"));
            Assert.Equal(id, listed.Id);
            Assert.Equal("ana@x.pt", listed.Email1);
            Assert.Equal("Ana", provider.Get(id).Name);
        }

        [Fact]
        public void ContactsInsertedAtOnceByTwoCallersEachGetTheirOwnId()
        {
            // Each caller saves 40 contacts, from Pia1 up and from Teo1 up. Every name has to read
            // back under the id its own save returned, so if both callers got the same id, one of
            // the reads would show the other caller's name.
            var saved = SavedByTwoCallersAtOnce("Pia", "Teo", (db, name) => new EntityContactsProvider(db).Save(new EntityContactsBE { EntityKeyId = "C4", Name = name, PicturePath = "", Latitude = "", Longitude = "", BirthDate = new DateTime(1990, 5, 6) }, true));

            var provider = new EntityContactsProvider(_db);
            foreach (var row in saved)
                Assert.Equal(row.Item1, provider.Get(row.Item2).Name);
        }

        /// <summary>Two callers, each on its own connection, save 40 rows at the same time; gives each row's name and the id its save gave.</summary>
        private List<Tuple<string, int>> SavedByTwoCallersAtOnce(string first, string second, Func<DbUniversal, string, int> save)
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            var callers = new[] { first, second }.Select(prefix => System.Threading.Tasks.Task.Run(() =>
            {
                // Each task opens its own connection to the same database, and the finally block
                // closes it.
                var db = new DbUniversal(1, "root", "", _db.Database, "127.0.0.1", port, "", "");
                db.Open();
                try
                {
                    // ToList runs all 40 saves inside the try, before the connection is closed.
                    // Without it the Select would only run later, after Close.
                    return Enumerable.Range(1, 40).Select(i => Tuple.Create(prefix + i, save(db, prefix + i))).ToList();
                }
                finally { db.Close(); }
            })).ToArray();
            // Result waits for both tasks. The first caller's rows come before the second's.
            return callers.SelectMany(c => c.Result).ToList();
        }

        [Fact]
        public void AddressesInsertedAtOnceByTwoCallersEachGetTheirOwnId()
        {
            // The id is read from address.Id after Save.
            var saved = SavedByTwoCallersAtOnce("Rua A ", "Rua B ", (db, street) => { var address = new EntityAddress { EntityKeyId = "C5", AddressLine1 = street, City = "Porto" }; new EntityAddressProvider(db).Save(address, true); return address.Id; });

            var provider = new EntityAddressProvider(_db);
            foreach (var row in saved)
                Assert.Equal(row.Item1, provider.Get(row.Item2).AddressLine1);
        }

        [Fact]
        public void SuppliersContactReadAndSavedAgainStaysASuppliersContact()
        {
            var provider = new EntityContactsProvider(_db);
            // A supplier's contact is saved with a picture path. It is then edited twice, once
            // through the copy from the listing and once through the copy from Get.
            int id = provider.Save(new EntityContactsBE { EntityKeyId = "F7", Name = "Eva", EntityType = EntityContactType.Supplier, PicturePath = "eva.png", Latitude = "", Longitude = "", BirthDate = new DateTime(1990, 5, 6) }, true);

            var listed = Assert.Single(provider.GetEntityContactsByEntityKeyId("F7"));
            listed.Name = "Eva M.";
            provider.Save(listed, false);
            var read = provider.Get(id);
            read.Email1 = "eva@x.pt";
            provider.Save(read, false);

            // The contact must still be listed as a supplier's contact and keep both edits.
            var stored = Assert.Single(provider.GetAllEntityContactsByEntityType(EntityContactType.Supplier), c => c.Id == id);
            Assert.Equal("Eva M.", stored.Name);
            Assert.Equal("eva@x.pt", stored.Email1);
            // The picture path survives both saves.
            Assert.Equal("eva.png", provider.Get(id).PicturePath);
        }

        [Fact]
        public void EquipmentProviderNumbersAndReadsOnTheDatabaseItWasGiven()
        {
            string other = "t_eq_" + Guid.NewGuid().ToString("N").Substring(0, 10), main = _db.Database;
            // A second database is created with the same four equipment tables. Its equipments
            // table starts with a single row whose Id is 5.
            _db.ExecuteCommand("create database `" + other + "`;");
            try
            {
                foreach (string table in new[] { "equipments", "equipmenttypes", "equipmentbrands", "equipmentmodels" })
                    _db.ExecuteCommand("create table `" + other + "`." + table + " like `" + main + "`." + table + ";");
                _db.ExecuteCommand("insert into `" + other + "`.equipments (Id, Description) values (5, 'old');");
                var db = new DbUniversal(1, "root", "", other, "127.0.0.1", int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306"), "", "");
                db.Open();
                var provider = new EquipmentProvider(db);
                var equipment = new Equipment { Description = "Scanner", Type = new EquipmentType(), Brand = new EquipmentBrand(), Model = new EquipmentModel(), AcquisitionDate = DateTime.Today, WarrantyEnd = DateTime.Today };
                Assert.True(provider.Save(equipment, true));
                // The new id is 6, one past the row that exists only in the second database, so
                // the numbering reads the database the provider was given.
                Assert.Equal(6, equipment.Id);
                Assert.Equal("Scanner", provider.Get(6).Description);
                db.Close();
            }
            finally
            {
                // The second database is dropped even when an assertion fails. The connection
                // opened above is closed only when the test gets that far.
                _db.ExecuteCommand("drop database `" + other + "`;");
            }
        }

        [Fact]
        public void FixedExpenseReportsChangesOnlyAfterAnEdit()
        {
            var expense = new FixedExpensesAndRevenues();
            Assert.False(expense.HasChanges());
            // Neither a new expense nor its clone reports changes until a field is set.
            Assert.False(expense.Clone().HasChanges());
            expense.Name = "Rent";
            Assert.True(expense.HasChanges());
        }

        [Fact]
        public void DatesSortThroughTheNonGenericComparison()
        {
            var dates = new object[] { new RalnoRa.Framework.Date(2026, 3, 1), new RalnoRa.Framework.Date(2026, 1, 1) };
            // Array.Sort on an object array compares through the non-generic IComparable, and the
            // earlier date must come first.
            Array.Sort(dates);
            Assert.Equal(new RalnoRa.Framework.Date(2026, 1, 1), dates[0]);
        }

        [Fact]
        public void ReceiptBodyInACurrencyNotInTheListHasNoCurrencyKey()
        {
            var currency = GlobalVars.GlobalCurrencyList.First();
            Assert.Equal(currency.KeyId, new ReceiptBodyBE { CurrencyId = currency.Id }.OriginalCurrencyKeyId);
            // The id one past the largest cached currency id is missing from the list, so there is
            // no key to give.
            Assert.Null(new ReceiptBodyBE { CurrencyId = GlobalVars.GlobalCurrencyList.Max(c => c.Id) + 1 }.OriginalCurrencyKeyId);
        }

        [Fact]
        public void DatesOfTheSameDayAreEqualWhateverTheTimeOfDay()
        {
            var now = new DateTime(2026, 3, 5, 14, 35, 20).AddTicks(5001234);    // 14:35:20.5001234
            // The time of day is ignored both for equality and for the hash code.
            Assert.Equal(new RalnoRa.Framework.Date(2026, 3, 5), new RalnoRa.Framework.Date(now));
            Assert.Equal(new RalnoRa.Framework.Date(2026, 3, 5).GetHashCode(), new RalnoRa.Framework.Date(now).GetHashCode());
        }

        [Fact]
        public void ADateComparedWithNoDateIsUnequal()
        {
            RalnoRa.Framework.Date date = new RalnoRa.Framework.Date(2026, 3, 5), none = null;
            // Comparing with a null Date gives unequal on either side of the operator, and null ==
            // null holds.
            Assert.True(date != none && none != date && !(date == none) && none == null);
            Assert.False(date.Equals(none) || RalnoRa.Framework.Date.Equals(none, date));
        }

        [Fact]
        public void LockedDateTextGivesBackItsDateUnderAMonthFirstCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // en-US reads dates month first, so a day-first text read back with that culture would
            // swap the day and the month.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                var card = new LockedCardsBE { LockedDate = new DateTime(2021, 3, 5) };
                card.LockedDateHolder = card.LockedDateHolder;    // "05-03-2021"
                // The round trip through LockedDateHolder keeps the day and month in their places.
                Assert.Equal(new DateTime(2021, 3, 5), card.LockedDate);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ClonesAreCopiesOfTheirOwnType()
        {
            // Each Clone returns an object of the same runtime type with the value that was set
            // copied over.
            Assert.Equal(20m, Assert.IsType<PaymentBankDetail>(new PaymentBankDetail { Amount = 20m }.Clone()).Amount);
            Assert.Equal("P1", Assert.IsType<PizzaConfigBE>(new PizzaConfigBE { ItemKeyId = "P1" }.Clone()).ItemKeyId);
            Assert.Equal(23m, Assert.IsType<ReceiptTaxDetailBE>(new ReceiptTaxDetailBE { TaxValue = 23m }.Clone()).TaxValue);
            Assert.Equal(5m, Assert.IsType<PaymentMBWayDetail>(new PaymentMBWayDetail { Amount = 5m }.Clone()).Amount);
        }
    }
}
