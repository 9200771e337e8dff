/*
 * Exercises three providers against the database that the StartedDatabase fixture boots once for
 * the whole class, so every test here sees the others' rows. CRM queries are saved, listed and
 * run, and user tasks are written through the typed dataset adapters and counted by
 * UserTasksProvider. Load/unload places go through insert, update, coordinate update and delete.
 */
using System;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.UserTasksDataSetTableAdapters;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// CRM queries, user tasks and load/unload places against the private MariaDB, on the schema
    /// the start creates through the program's own InitializeDatabase.
    /// </summary>
    [Collection("IniFile")]
    public class CrmTests : IClassFixture<StartedDatabase>
    {
        /// <summary>
        /// Read when each test instance is built, after the class fixture has left its booted
        /// database current.
        /// </summary>
        private readonly DbUniversal _db = Db.CurrentDatabase;

        [Fact]
        public void CrmQueriesAreListedByTypeAndACustomerQueryFindsItsCustomers()
        {
            var provider = new CrmQueryProvider(_db);
            // The id comes from GetNextFreeCRMQueryId before saving. Save with true inserts, and
            // Save with false updates the row with that id.
            var customers = new CrmQuery { Id = provider.GetNextFreeCRMQueryId(), UserId = 1, Type = CrmQuery.QueryType.Customer, Description = "Final consumer", Query = "select KeyId, Name from entities where KeyId = '0'" };
            Assert.True(provider.Save(customers, true));
            var crm = new CrmQuery { Id = provider.GetNextFreeCRMQueryId(), UserId = 1, Type = CrmQuery.QueryType.Crm, Description = "Open", Query = "select 1" };
            Assert.True(provider.Save(crm, true));
            crm.Description = "Open tasks";
            Assert.True(provider.Save(crm, false));

            // The next free id is taken only after the first save, so the ids are consecutive.
            // Single on each list holds only while no other test in this class saves CRM queries.
            Assert.Equal(customers.Id + 1, crm.Id);
            Assert.Equal(customers.Id, Assert.Single(provider.GetAllCustomerQueries()).Id);
            Assert.Equal("Open tasks", Assert.Single(provider.GetAllCrmQueries()).Description);
            Assert.Equal(CrmQuery.QueryType.Crm, provider.Get(crm.Id).Type);
            // The customer query selects the entity with KeyId '0', which the start creates on a
            // new database, so the result is keyed by that id alone. A query on a missing table
            // gives null, not an exception.
            Assert.Equal(new[] { "0" }, provider.GetFilteredCustomers(provider.Get(customers.Id).Query).Keys.ToArray());
            Assert.Null(provider.GetFilteredCustomers("select KeyId, Name from no_such_table"));
            Assert.True(provider.Delete(customers));
            Assert.Null(provider.Get(customers.Id));
        }

        [Fact]
        public void TaskCountsFollowTheResourceTreeAndTheUsersPermissions()
        {
            UserBE previous = SystemSettings.CurrentUser;
            // User 1 matches the permission rows and task assignments below; the previous user is
            // put back in finally.
            SystemSettings.CurrentUser = new UserBE { Id = 1 };
            try
            {
                var data = new UserTasksDataSet();
                data.Resources.AddResourcesRow(0, "Sales", 5);
                data.Resources.AddResourcesRow(1, "Shop", 3);
                data.Resources.AddResourcesRow(2, "Window", 1);
                data.Resources.AddResourcesRow(0, "Board", 1);
                new ResourcesTableAdapter().Update(data.Resources);
                // Permission rows for user 1 on resources 1 to 4, which the test takes to be the
                // four rows added above, in that order.
                _db.ExecuteCommand("insert into usertaskpermission (UserId, TaskResourceId, Permission) values (1, 1, 1), (1, 2, 3), (1, 3, 7), (1, 4, 0);");
                var tasks = new TasksTableAdapter();
                tasks.Fill(data.Tasks);
                // Each array holds ResourceId, AssignTo, Priority, PercentComplete and the EndTime
                // offset in days. Every task starts three days ago, so -1 ends yesterday and 2
                // ends two days ahead.
                foreach (var t in new[] { new[] { 3, 1, 5, 0, -1 }, new[] { 2, 0, 0, 100, -1 }, new[] { 1, 1, 0, 50, 2 }, new[] { 4, 1, 5, 0, -1 } })
                {
                    var row = data.Tasks.NewTasksRow();
                    row.ResourceId = t[0]; row.AssignTo = t[1]; row.Priority = t[2]; row.PercentComplete = t[3];
                    row.StartTime = DateTime.Today.AddDays(-3); row.EndTime = DateTime.Today.AddDays(t[4]);
                    row.Subject = "Task"; row.AllDay = false; row.EventType = 0; row.FollowUp = 0; row.HasFiles = false; row.EstimatedDays = 1;
                    data.Tasks.AddTasksRow(row);
                }
                tasks.Update(data.Tasks);

                var provider = new UserTasksProvider(_db);
                provider.FillProviderResources();
                var nav = provider.GetNavTasks();
                Assert.Equal(new[] { 2, 1, 1, 2, 0, 3 }, Enumerable.Range(0, 6).Select(k => nav[0][k]).ToArray());
                Assert.Equal(new[] { 3, 1, 1, 2, 0, 1 }, Enumerable.Range(0, 6).Select(k => nav[1][k]).ToArray());
                Assert.Equal(3, Assert.Single(nav[2]).Value);
                Assert.Equal(2, nav[3][2]);
                Assert.Equal(new[] { 1, 2 }, new[] { nav[4][0], nav[4][1] });
                Assert.Equal(new[] { 1, 2 }, new[] { provider.GetResourceDepartmentId(3), provider.GetResourceProjectId(3) });

                // Afterwards every task is expected to have AssignTo 0, the three assigned to user
                // 1 as well as the one already at 0.
                provider.UpdateFromUser(1);
                Assert.Equal(new[] { 0, 0, 0 }, provider.GetTasks().Select(t => t.AssignTo).ToArray());
            }
            finally
            {
                SystemSettings.CurrentUser = previous;
            }
        }

        [Fact]
        public void LoadUnloadPlaceGetsItsNewIdAndIsUpdatedMovedAndDeleted()
        {
            var provider = new LoadUnloadAddressProvider(_db);
            var depot = new LoadUnloadPlaceBE { Description = "Depot", City = "Porto", PostalCode = "4000-001", Country = "PT", WarehouseId = 2 };
            var shop = new LoadUnloadPlaceBE { Description = "Shop", City = "Braga", PostalCode = "4700-001", Country = "PT" };
            // Saving with true gives each place a new Id, and the shop's Id is one above the
            // depot's.
            Assert.True(provider.Save(depot, true));
            Assert.True(provider.Save(shop, true));
            shop.City = "Guimaraes";
            Assert.True(provider.Save(shop, false));
            shop.Latitude = "41.44";
            shop.Longitude = "-8.29";
            // Coordinates go through their own call; the read below shows the updated city and the
            // coordinates both stored.
            provider.UpdateGeoCoordinates(shop);

            Assert.Equal(depot.Id + 1, shop.Id);
            var read = provider.Get(shop.Id.ToString());
            Assert.Equal(new[] { "Guimaraes", "4700-001", "41.44", "-8.29" }, new[] { read.City, read.PostalCode, read.Latitude, read.Longitude });
            Assert.Equal(2, provider.Get(depot.Id.ToString()).WarehouseId);
            Assert.True(provider.Delete(depot));
            Assert.Null(provider.Get(depot.Id.ToString()));
            // Only the shop remains, which holds while no other test in this class saves places.
            Assert.Equal(shop.Id, Assert.Single(provider.GetAll()).Id);
        }
    }
}
