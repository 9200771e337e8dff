/*
 * Exercises the service order and intervention providers, the handheld synchronizers and the
 * schema upgrade against a live MariaDB database. Each test builds entities with NewOrder and
 * NewIntervention, saves them through a provider, and reads them back through a provider or raw
 * SQL to check numbering, child collections and stored columns. The tests share the tables behind
 * Db.CurrentDatabase and some GlobalVars caches. A test that changes a cache restores it in a
 * finally block, and the two tests that need an isolated schema copy tables into a throwaway
 * database and drop it afterwards. Because rows from other tests remain in the shared tables, list
 * checks use Contains, and each test saving orders there uses its own series number.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.DataSync.Syncers;
using RalnoRa.Entities;
using RalnoRa.Entities.CommonStructures;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Service orders and interventions against the private MariaDB, on the schema the start
    /// creates through the program's own InitializeDatabase.
    /// </summary>
    [Collection("IniFile")]
    public class ServiceOrdersTests : IClassFixture<StartedDatabase>
    {
        /// <summary>
        /// Read each time xUnit constructs the class, which it does once per test, after the
        /// StartedDatabase class fixture has been created.
        /// </summary>
        private readonly DbUniversal _db = Db.CurrentDatabase;

        /// <summary>
        /// Builds an unsaved order in the given series with fixed dates, user 1, customer "0" and
        /// empty, non-null child collections. Number is left unset; the first save assigns it
        /// within the series.
        /// </summary>
        private static ServiceOrder NewOrder(int serie, string breakdown)
        {
            return new ServiceOrder
            {
                Guid = Guid.NewGuid(), SerieId = serie, Designation = "OS", BreakdownDescription = breakdown,
                Status = new ServiceOrderState { KeyId = "1" }, Priority = new ServiceOrderPriority { KeyId = "1" },
                CreationDate = new DateTime(2026, 5, 4, 9, 30, 0), DeliveryForecast = new DateTime(2026, 5, 8), DeletedDate = new DateTime(2026, 5, 4),
                User = new UserBE { Id = 1 }, Entity = new Entity { KeyId = "0", Name = "Ana" }, Equipment = new Equipment { Description = "Laptop", SerialNumber = "SN1", Type = new EquipmentType { KeyId = "PC" } },
                Details = new ObservableCollection<ServiceOrderDetail>(), Accessories = new ObservableCollection<Accessory>(),
                Interventions = new ObservableCollection<Intervention>(), RmaList = new ObservableCollection<RMA>()
            };
        }

        /// <summary>
        /// Builds a new intervention with fixed times and empty detail and hours collections.
        /// UserId and ToScheduler keep their defaults unless a test sets them.
        /// </summary>
        private static Intervention NewIntervention(string description)
        {
            return new Intervention
            {
                Guid = Guid.NewGuid(), IsNew = true, Description = description, Type = "Repair", Status = "Open", EntityKeyId = "0", KmsItemId = "", SpentHoursItemId = "",
                OpeningTime = new DateTime(2026, 5, 4, 10, 0, 0), EstimatedConclusion = new DateTime(2026, 5, 4, 12, 0, 0), ClosureTime = new DateTime(2026, 5, 4, 12, 0, 0),
                Details = new ObservableCollection<ServiceOrderDetail>(), HoursLog = new ObservableCollection<InterventionHoursLog>()
            };
        }

        [Fact]
        public void ServiceOrderIsNumberedInItsSeriesAndReadBackWithItsInterventionAndAccessories()
        {
            var provider = new ServiceOrderProvider(_db);
            var order = NewOrder(3, "Screen broken");
            order.Accessories.Add(new Accessory { Description = "Charger", SerialNumber = "CH-1" });
            order.Interventions.Add(NewIntervention("Replace screen"));
            // The second argument is true on the first save of a record and false when saving it
            // again.
            Assert.True(provider.Save(order, true));
            var second = NewOrder(3, "No power");
            Assert.True(provider.Save(second, true));
            // Changed after the first save so that the update path, with false, is what stores the
            // report checked on the last line.
            second.TechnicalReport = "Fuse replaced";
            Assert.True(provider.Save(second, false));

            // Numbers run per series in save order, so the two orders in series 3 get 1 and 2.
            Assert.Equal(new[] { 1, 2 }, new[] { order.Number, second.Number });
            // After numbers 1 and 2, series 3's next free number is 3. Series 4 has no orders, so
            // its numbering starts at 1.
            Assert.Equal(3, provider.GetNextFreeNumber(3));
            Assert.Equal(1, provider.GetNextFreeNumber(4));
            var read = provider.Get(order.Guid.ToString());
            Assert.Equal("Screen broken", read.BreakdownDescription);
            Assert.Equal("CH-1", Assert.Single(read.Accessories).SerialNumber);
            var intervention = Assert.Single(read.Interventions);
            Assert.Equal("Replace screen", intervention.Description);
            // The intervention is linked to the order it was saved with, even though
            // NewIntervention never sets ServiceOrderGuid.
            Assert.Equal(order.Guid, intervention.ServiceOrderGuid);
            Assert.Equal("Fuse replaced", provider.Get(3, 2).TechnicalReport);
        }

        [Fact]
        public void InterventionKeepsItsIdOnUpdateAndDropsLinesWithoutQuantity()
        {
            var provider = new InterventionProvider(_db);
            var intervention = NewIntervention("Install printer");
            // Needs at least one tax already loaded into GlobalListTaxes, or First throws.
            int taxId = GlobalVars.GlobalListTaxes.First().Id;
            // One line with quantity 2 and one with 0; only the first should survive the save, as
            // checked below.
            foreach (decimal quantity in new[] { 2m, 0m })
                intervention.Details.Add(new ServiceOrderDetail { Quantity = quantity, Item = new ItemBE { KeyId = "CABLE", Description = "Cable" }, ItemGroup = new ItemGroupBE { Id = 1 }, Price = new Price { NetPrice = 10m, TaxIncludedPrice = 12.3m }, DefaultTaxId = taxId, TaxValue = new TaxValue { Tax = 23m } });
            // A 90-minute hours entry, later checked both as a stored row and as the provider's
            // total.
            intervention.HoursLog.Add(new InterventionHoursLog { InterventionGuid = intervention.Guid, OpeningTime = intervention.OpeningTime, ClosureTime = intervention.OpeningTime.AddMinutes(90) });
            Assert.True(provider.Save(intervention, true));
            // Captured before the update so the test can show that saving with false keeps the
            // same Id.
            int id = intervention.Id;
            intervention.Solution = "Driver installed";
            intervention.Concluded = true;
            Assert.True(provider.Save(intervention, false));

            var read = provider.Get(intervention.Guid.ToString());
            Assert.Equal(id, read.Id);
            Assert.True(read.Concluded);
            Assert.Equal("Driver installed", read.Solution);
            Assert.Equal(2m, Assert.Single(read.Details).Quantity);
            Assert.Equal("Cable", read.Details[0].Description);
            // A line whose item is cached is read as that item, and saving it again keeps its key.
            GlobalVars.GlobalDictionaryItems["CABLE"] = new ItemBE { KeyId = "CABLE" };
            // The finally removes the cached item even if Get throws, so later tests don't see it.
            try { read = provider.Get(intervention.Guid.ToString()); }
            finally { GlobalVars.GlobalDictionaryItems.Remove("CABLE"); }
            // Saves the copy that was read while CABLE was cached, then reads it back to check
            // that its item key is still stored.
            Assert.True(provider.Save(read, false));
            Assert.Equal("CABLE", provider.Get(intervention.Guid.ToString()).Details[0].ItemKeyId);
            // Checks the copy read while the item was cached, which still carries its single hours
            // entry ending 90 minutes after opening.
            Assert.Equal(intervention.OpeningTime.AddMinutes(90), Assert.Single(read.HoursLog).ClosureTime);
            Assert.Equal(TimeSpan.FromMinutes(90), provider.InterventionHoursTotal(intervention.Guid));
            Assert.Contains(provider.GetAll(), i => i.Guid == intervention.Guid && i.Id == id);
        }

        [Fact]
        public void InterventionsFilteredByNoCriteriaAreAllListed()
        {
            var provider = new InterventionProvider(_db);
            var intervention = NewIntervention("Check battery");
            Assert.True(provider.Save(intervention, true));

            // Empty criteria should apply no filter. Contains is used because interventions saved
            // by other tests are listed too.
            Assert.Contains(provider.GetFiltered(new InterventionSelectionCriteria()), i => i.Guid == intervention.Guid);
        }

        [Fact]
        public void AnOrderWithoutAResponsibleUserIsStillSentToTheHandheld()
        {
            // The order's User is set, but nothing gives it a responsible user, so the handheld
            // copy should carry UserResponsibleId 0.
            var order = NewOrder(6, "Handheld");
            Assert.True(new ServiceOrderProvider(_db).Save(order, true));
            var sent = new MobileServiceOrderSynchronizer().GetList(1).Cast<MobileServiceOrder>();
            Assert.Contains(sent, o => o.Guid == order.Guid.ToString() && o.UserResponsibleId == 0);
        }

        [Fact]
        public void HandheldInterventionsNameTheirServiceOrder()
        {
            var order = NewOrder(8, "Handheld intervention");
            var intervention = NewIntervention("Visit");
            intervention.UserId = 1;
            order.Interventions.Add(intervention);
            Assert.True(new ServiceOrderProvider(_db).Save(order, true));
            var synchronizer = new MobileInterventionSynchronizer();
            // Both GetList overloads are checked, and each must report the owning order's Guid for
            // the intervention saved with the order.
            foreach (var sent in new[] { synchronizer.GetList(), synchronizer.GetList(1) })
                Assert.Equal(order.Guid.ToString(), sent.Cast<MobileIntervention>().Single(i => i.Guid == intervention.Guid.ToString()).ServiceOrderGuid);
        }

        [Fact]
        public void ReSavingAnOrderOfAnUncachedCustomerKeepsItsCustomerData()
        {
            var provider = new ServiceOrderProvider(_db);
            var order = NewOrder(9, "Keyboard");
            // A customer key not held in the cache, so when the order is saved again its name and
            // address come from the order itself.
            order.Entity = new Entity { KeyId = "C9", Name = "Rui", Address = "Rua 1" };
            // "insert ignore" leaves an existing PC row alone, so the test can run more than once
            // against the shared database.
            _db.ExecuteCommand("insert ignore into equipmenttypes (KeyId, Description) values ('PC', 'Computer');");
            Assert.True(provider.Save(order, true));
            Assert.True(provider.Save(provider.Get(order.Guid.ToString()), false));

            // Raw SQL checks the three stored customer columns together, for example "C9 Rui Rua
            // 1".
            Assert.Equal("C9 Rui Rua 1", _db.ExecuteScalarCommand("select concat(EntityKeyId, ' ', EntityDescription, ' ', EntityAddress) from serviceorder where Guid = '" + order.Guid + "';").ToString());
        }

        [Fact]
        public void AScheduledInterventionWithoutAKnownUserIsSavedWithItsAppointment()
        {
            var intervention = NewIntervention("Scheduled");
            var inOrder = NewIntervention("Scheduled in an order");
            // Both interventions go to the scheduler. One is saved directly; the other is saved
            // through an order.
            intervention.ToScheduler = inOrder.ToScheduler = true;
            intervention.UserId = 999;
            // An empty appointment list stands in for the cache, and it is reset to null
            // afterwards even if the save fails.
            GlobalVars.GlobalListAppointments = new System.Collections.Generic.List<AppointmentBE>();
            try { Assert.True(new InterventionProvider(_db).Save(intervention, true)); }
            finally { GlobalVars.GlobalListAppointments = null; }
            var order = NewOrder(10, "Scheduled");
            order.Interventions.Add(inOrder);
            Assert.True(new ServiceOrderProvider(_db).Save(order, true));

            // An appointment must exist for each intervention, whichever provider saved it.
            Assert.All(new[] { intervention, inOrder }, i => Assert.NotNull(new AppointmentProvider(_db).GetForIntervention(i.Guid)));
        }

        [Fact]
        public void ProvidersNumberAndReadOnTheDatabaseTheyWereGiven()
        {
            // A fresh database name with a short random suffix, so parallel or repeated runs don't
            // clash.
            string other = "t_so2_" + Guid.NewGuid().ToString("N").Substring(0, 10), main = _db.Database;
            _db.ExecuteCommand("create database `" + other + "`;");
            try
            {
                // "create table like" copies the structure without rows, so numbers and Ids in the
                // copy start from scratch.
                foreach (string table in new[] { "serviceorder", "serviceorderdetails", "serviceorderaccessories", "intervention", "interventionhourslog", "rma", "documentsreferences", "equipments", "equipmenttypes", "equipmentbrands", "equipmentmodels", "serviceorderstates", "serviceorderpriorities", "assistancetypes" })
                    _db.ExecuteCommand("create table `" + other + "`." + table + " like `" + main + "`." + table + ";");
                // Connects to the copy on the port from RALNORA_DB_PORT, or 3306 when it is unset.
                var db = new DbUniversal(1, "root", "", other, "127.0.0.1", int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306"), "", "");
                db.Open();
                var provider = new ServiceOrderProvider(db);
                var orders = new[] { NewOrder(7, "a"), NewOrder(7, "b") };
                foreach (var order in orders)
                {
                    order.Interventions.Add(NewIntervention(order.BreakdownDescription));
                    Assert.True(provider.Save(order, true));
                }

                Assert.Equal(3, provider.GetNextFreeNumber(7));
                Assert.Equal("b", provider.Get(7, 2).BreakdownDescription);
                Assert.Equal(orders[0].Guid, provider.GetGuid(7, 1));
                // Both orders use user 1 and series 7, so every listing of the copy returns
                // exactly 2.
                Assert.Equal(new[] { 2, 2, 2 }, new[] { provider.GetAll().Count, provider.GetAll(7).Count, provider.GetAllForUser(1).Count });
                // The intervention Ids 1 and 2 show that rows went into the copy's empty
                // intervention table, not the shared one.
                Assert.Equal(new[] { 1, 2 }, orders.Select(o => provider.Get(o.Guid.ToString()).Interventions.Single().Id).ToArray());
                Assert.Equal("b", new InterventionProvider(db).Get(orders[1].Interventions[0].Guid.ToString()).Description);
                // Closed before the finally drops the database the connection points at.
                db.Close();
            }
            finally
            {
                _db.ExecuteCommand("drop database `" + other + "`;");
            }
        }

        [Fact]
        public void UpgradeKeepsTheEquipmentThatOldOrdersAndRmasNamedByKey()
        {
            // A throwaway database holding the older table shapes that the upgrade steps convert.
            string old = "t_so3_" + Guid.NewGuid().ToString("N").Substring(0, 10), main = _db.Database;
            _db.ExecuteCommand("create database `" + old + "`;");
            try
            {
                foreach (string table in new[] { "serviceorder", "rma", "equipments", "returnreasons", "returntypes", "interventiontype", "interventionstatus" })
                    _db.ExecuteCommand("create table `" + old + "`." + table + " like `" + main + "`." + table + ";");
                // The older shape: orders and RMAs name their equipment by EquipmentKeyId.
                _db.ExecuteCommand("alter table `" + old + "`.serviceorder drop column EquipmentId, add column EquipmentKeyId VARCHAR(50);"
                    + "alter table `" + old + "`.rma add column EquipmentKeyId VARCHAR(50) DEFAULT NULL;"
                    + "insert into `" + old + "`.equipments (Id, Description) values (5, 'Laptop'), (6, 'Phone');"
                    + "insert into `" + old + "`.serviceorder (Guid, Number, Serie, Status, CreationDate, UserId, EquipmentDescription, EquipmentType, EntityDescription, Closed, EquipmentKeyId)"
                    + " values ('a', 1, 1, '1', '2026-05-04', 1, 'Phone', 'PC', 'Ana', 0, '6'), ('b', 2, 1, '1', '2026-05-04', 1, 'Old', 'PC', 'Ana', 0, 'X1');"
                    + "insert into `" + old + "`.rma (Guid, RmaId, EquipmentKeyId) values ('r', 'R1', '5');");
                var db = new DbUniversal(1, "root", "", old, "127.0.0.1", int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306"), "", "");
                db.Open();
                // The initializers take the MySqlDA behind this connection, so their commands
                // apply to the old database.
                var da = (MySqlDA)db.Connection();
                // Version 11's commands run before version 12's, in the order an upgrade would
                // apply them.
                foreach (DatabaseInitializerBase init in new DatabaseInitializerBase[] { new MySqlInitFirstVersion11(da), new MySqlInitFirstVersion12(da) })
                    db.ExecuteCommand(init.GetPostExecuteCommands());

                // After the upgrade, serviceorder should no longer carry the old key column.
                Assert.False(db.ColumnExists("ServiceOrder", "EquipmentKeyId"));
                // Order 'a' named key '6', which matches equipment 6. Order 'b' named 'X1', which
                // matches nothing and ends up as 0. The RMA named '5' and becomes 5. So the result
                // is "6 0 5".
                Assert.Equal("6 0 5", db.ExecuteScalarCommand("select concat((select EquipmentId from serviceorder where Guid = 'a'), ' ', (select EquipmentId from serviceorder where Guid = 'b'), ' ', (select EquipmentId from rma where Guid = 'r'));").ToString());
                db.Close();
            }
            finally
            {
                // Dropped even when an assertion fails, so no test database is left behind.
                _db.ExecuteCommand("drop database `" + old + "`;");
            }
        }
    }
}
