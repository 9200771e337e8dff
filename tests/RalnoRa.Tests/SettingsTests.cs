/*
 * Exercises the settings stores against the database the class fixture made current, working
 * through each provider or manager and checking what is read back. Extra tables and fields are
 * saved, listed per user and group, updated, inserted in batches and deleted; dynamic grid fields
 * are kept per user together with their group grants. E-mail accounts go through
 * EmailConfigurationManager with the GlobalVars dictionary reset around the test, and an XConfig
 * row is read and saved back unchanged. Every setting gets a fresh Guid so rows written by other
 * tests of this class, which share the database, stay apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Settings stores: extra tables and fields, dynamic grid fields, the e-mail accounts' cache,
    /// on a database of the program's own schema (MySqlDA.InitializeDatabase) made the current one.
    /// </summary>
    [Collection("IniFile")]
    public class SettingsTests : IClassFixture<BudgetTests.Database>
    {
        /// <summary>
        /// Read when each test instance is built, after the class fixture exists, so it is the
        /// database that fixture made current.
        /// </summary>
        private readonly DbUniversal _db = Db.CurrentDatabase;

        /// <summary>
        /// Every call gives a new Guid and an extra field of type "Item", so the GetAll filters
        /// below see each test's rows as separate ones.
        /// </summary>
        private static ExtraTablesAndFieldsSettings Setting(string description, int userId, int permissionType)
        {
            return new ExtraTablesAndFieldsSettings { Guid = Guid.NewGuid().ToString(), Description = description, UserId = userId, PermissionType = permissionType, AssetsType = AssetsType.ExtraField, TypeName = "Item", Data = "<f/>", AllowInDocuments = true };
        }

        [Fact]
        public void ExtraFieldIsSavedAndSeenByWhomItsPermissionAllows()
        {
            var provider = new ExtraTablesAndFieldsSettingsProvider(_db);
            // The GetAll checks below show how the permission types work: 0 is seen by any user, 1
            // only by its own UserId (7), and 2 only by the groups granted through
            // SaveAssetsGroupPermissions (group 3 here).
            var open = Setting("Colour", 1, 0);
            var own = Setting("Size", 7, 1);
            var group = Setting("Weight", 1, 2);
            Assert.True(provider.Save(open, true));
            Assert.True(provider.Save(own, true));
            Assert.True(provider.Save(group, true));
            Assert.True(provider.SaveAssetsGroupPermissions(group.Guid, 3, true));

            var read = provider.Get(own.Guid);
            Assert.Equal("Size", read.Description);
            Assert.Equal(AssetsType.ExtraField, read.AssetsType);
            Assert.True(read.AllowInDocuments);
            // User 7 in group 0 gets Colour (open) and Size (its own), but not Weight, whose grant
            // is only for group 3.
            Assert.Equal(new[] { "Colour", "Size" }, provider.GetAll("Item", AssetsType.ExtraField, 7, 0).Select(s => s.Description).OrderBy(d => d).ToArray());
            // User 8 in group 3 gets Colour and Weight, but not Size, which belongs to user 7.
            Assert.Equal(new[] { "Colour", "Weight" }, provider.GetAll("Item", AssetsType.ExtraField, 8, 3).Select(s => s.Description).OrderBy(d => d).ToArray());
            Assert.Empty(provider.GetAll("Item", AssetsType.ExtraTable, 7, 3));

            // An update drops the setting's group grants: the caller grants them again.
            group.Data = "<g/>";
            Assert.True(provider.Save(group, false));
            Assert.Empty(provider.GetGroups(group.Guid));
            // With its grants gone, Weight drops out of group 3's list.
            Assert.DoesNotContain(provider.GetAll("Item", AssetsType.ExtraField, 8, 3), s => s.Guid == group.Guid);
            Assert.True(provider.Delete(own));
            Assert.Null(provider.Get(own.Guid));
        }

        [Fact]
        public void ExtraTablesAllowedInDocumentsAreListedOnceEach()
        {
            var provider = new ExtraTablesAndFieldsSettingsProvider(_db);
            Func<string, bool, ExtraTablesAndFieldsSettings> table = (description, inDocuments) => new ExtraTablesAndFieldsSettings { Guid = Guid.NewGuid().ToString(), Description = description, UserId = 1, AssetsType = AssetsType.ExtraTable, TypeName = "SalesDoc", Data = "<t/>", AllowInDocuments = inDocuments };
            provider.Insert(new List<ExtraTablesAndFieldsSettings> { table("Lots", true), table("Seals", true), table("Notes", false) });

            // Only Lots and Seals are expected: Notes is off for documents, and extra fields that
            // other tests saved with AllowInDocuments are not listed here.
            Assert.Equal(new[] { "Lots", "Seals" }, provider.GetAllInDocuments(1, 0).Select(s => s.Description).OrderBy(d => d).ToArray());
            // GetAllGuids counts all three tables, including Notes, which is off for documents.
            Assert.Equal(3, provider.GetAllGuids("SalesDoc", (int)AssetsType.ExtraTable).Count);
        }

        [Fact]
        public void ExtraTablesInsertedTogetherAreNotKeptWhenOneOfThemFailsToSave()
        {
            var provider = new ExtraTablesAndFieldsSettingsProvider(_db);
            var lots = Setting("Lots", 1, 0);
            var seals = Setting("Seals", 1, 0);
            // Wrapping 300 characters in tags makes the Data too long, so saving seals throws.
            seals.Data = "<t>" + new string('c', 300) + "</t>";
            Assert.ThrowsAny<Exception>(() => provider.Insert(new List<ExtraTablesAndFieldsSettings> { lots, seals }));
            // Lots was saved first, yet it is gone, so Insert keeps either the whole list or none
            // of it.
            Assert.Null(provider.Get(lots.Guid));
        }

        [Fact]
        public void GridFieldsAreKeptPerUserWithTheirGroupsAndDeletedOneByOne()
        {
            var provider = new DynamicGridFieldsConfigProvider(_db);
            var grid = new DynamicGridFieldsConfiguration(typeof(Entity), Guid.Empty, 7);
            var first = new DynamicGridFieldConfiguration(typeof(Entity), Guid.Empty) { UserId = 7, Description = "Margin", GroupsId = new List<int> { 2, 3 } };
            var second = new DynamicGridFieldConfiguration(typeof(Entity), Guid.Empty) { UserId = 7, Description = "Cost" };
            grid.DynamicFields.AddRange(new[] { first, second });
            Assert.True(provider.Save(grid));

            var read = new DynamicGridFieldsConfiguration(typeof(Entity), Guid.Empty, 7);
            Assert.True(provider.Get(read));
            Assert.Equal(new[] { "Cost", "Margin" }, read.DynamicFields.Select(f => f.Description).OrderBy(d => d).ToArray());
            Assert.Equal(new[] { 2, 3 }, read.DynamicFields.Single(f => f.Description == "Margin").GroupsId.ToArray());
            Assert.Equal(typeof(Entity), read.DynamicFields[0].EntityType);
            // Each group in GroupsId is stored as a permission row under the field's own Guid,
            // which gives two rows for groups 2 and 3.
            Assert.Equal(2, AssetsGroupsPermissionsProvider.GetGroups(first.DynamicField.Guid.ToString()).Count);
            var other = new DynamicGridFieldsConfiguration(typeof(Entity), Guid.Empty, 8);
            // Fields are kept per user, so user 8 reads an empty list from the same entity type
            // and Guid.
            Assert.True(provider.Get(other));
            Assert.Empty(other.DynamicFields);

            Assert.True(provider.Delete(first));
            // Deleting the field also removes its group permission rows.
            Assert.Empty(AssetsGroupsPermissionsProvider.GetGroups(first.DynamicField.Guid.ToString()));
            Assert.True(provider.Get(read));
            Assert.Equal("Cost", Assert.Single(read.DynamicFields).Description);
        }

        [Fact]
        public void EmailAccountsStoredAreListedAndAnUpdateIsSeenAsTheProgramStartsTheCache()
        {
            var account = new EmailConfiguration { Id = Guid.NewGuid(), SmtpServer = "127.0.0.1", SmtpPort = 25, SenderEmail = "a@b.c", SyncStamp = DateTime.Now };
            try
            {
                // Starts the cache empty so that Get and GetAll only show what this test saves.
                GlobalVars.GlobalDictionaryEmailConfiguration = new Dictionary<Guid, EmailConfiguration>();
                var manager = new EmailConfigurationManager();
                Assert.True(manager.Save(account, true));
                Assert.Contains(manager.GetAll(), e => e.Id == account.Id);
                Assert.Equal(25, manager.Get(account.Id).SmtpPort);
                account.SmtpPort = 587;
                Assert.True(manager.Save(account, false));
                // After an update with false, Get returns the new port, so Save refreshes what Get
                // reads.
                Assert.Equal(587, manager.Get(account.Id).SmtpPort);
                Assert.True(manager.Delete(account));
                Assert.Null(manager.Get(account.Id));
            }
            finally
            {
                // Runs even after a failed assert so the account does not stay in the shared
                // database.
                new EmailConfigurationManager().Delete(account);
                GlobalVars.GlobalDictionaryEmailConfiguration = new Dictionary<Guid, EmailConfiguration>();
            }
        }

        [Fact]
        public void ConfigurationReadAndSavedBackKeepsItsManualInvoiceCounterAndOnlineStock()
        {
            var provider = new XConfigProvider(_db);
            // The counter is written as the text '12' and OnlineStock as 0, so the read below
            // checks that they come back as the number 12 and false.
            _db.ExecuteCommand("update XConfig set ManualInvoiceCounter = '12', OnlineStock = 0 where Id = 1;");
            Assert.True(provider.Save(provider.Get(1), false));

            XConfigBE read = provider.Get(1);
            Assert.Equal(12, read.ManualInvoiceCounter);
            Assert.False(read.OnlineStock);
            // Saving the read configuration back keeps the stored counter as "12".
            Assert.Equal("12", _db.ExecuteScalarCommand("select ManualInvoiceCounter from XConfig where Id = 1;").ToString());
        }
    }
}
