/*
 * Runs ConfigProvider against a throwaway MariaDB database for each test. The constructor creates
 * a uniquely named schema and runs the program's first-version initializer on it to get the Config
 * table; Dispose drops the schema, so tests never see each other's rows. Setting is a minimal
 * IConfigExtended whose stored form is its raw Value string and whose Deserialize fails for "bad".
 * That failure is what makes GetAll's skipping of unreadable rows visible.
 */
using System;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// ConfigProvider against the private MariaDB (RALNORA_DB_PORT), on the Config table the
    /// program's initializer (MySqlInitFirstVersion6) creates.
    /// </summary>
    public class UtilsConfigProviderTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;

        /// <summary>
        /// Every instance shares the Id UtilsTestSetting, so SecondaryId is what tells rows apart;
        /// the parameterless constructor gives the key "a".
        /// </summary>
        private class Setting : IConfigExtended
        {
            public Setting() : this("a") { }
            public Setting(string secondaryId) { SecondaryId = secondaryId; }
            public string Value { get; set; }
            public string Id { get { return "UtilsTestSetting"; } }
            public string SecondaryId { get; private set; }
            public string Description { get; set; }
            public PermissionTypes PermissionType { get; set; }
            public int UserId { get; set; }
            public string Serialize() { return Value; }
            /// <summary>
            /// The value is stored before failure is reported, so only the return value marks a row
            /// as unreadable.
            /// </summary>
            public bool Deserialize(string objectString) { Value = objectString; return objectString != "bad"; }
        }

        public UtilsConfigProviderTests()
        {
            // Falls back to the standard MySQL port when the variable is not set.
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            // Ten hex characters of a fresh GUID keep repeated or parallel runs from colliding on
            // a database name.
            _name = "t_utils_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "`;");
            _db.ExecuteCommand(new MySqlInitFirstVersion6((MySqlDA)_db.GetUnderlyingConnection()).GetExecuteCommands());
        }

        public void Dispose()
        {
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        [Fact]
        public void SavesReadsBackUpdatesAndDeletesAConfig()
        {
            var provider = new ConfigProvider(_db);
            var saved = new Setting("a") { Value = "{\"x\":1}", Description = "first", UserId = 4 };

            // Get returns false for a key that has no row yet.
            Assert.False(provider.Get(new Setting("a")));
            Assert.True(provider.Save(saved));
            saved.Value = "{\"x\":2}";
            // A second Save of the same key updates the row instead of failing as a duplicate; the
            // read below sees the second Value.
            Assert.True(provider.Save(saved));

            var read = new Setting("a");
            Assert.True(provider.Get(read));
            Assert.Equal("{\"x\":2}", read.Value);
            // Description and UserId are stored alongside the value and come back on Get.
            Assert.Equal("first", read.Description);
            Assert.Equal(4, read.UserId);

            Assert.True(provider.Delete(read));
            Assert.False(provider.ConfigExists(read));
        }

        [Fact]
        public void GetAllSkipsRowsThatDoNotDeserialize()
        {
            var provider = new ConfigProvider(_db);
            provider.Save(new Setting("a") { Value = "one", UserId = 1 });
            // This row is saved without complaint but fails Deserialize, so GetAll leaves it out.
            provider.Save(new Setting("b") { Value = "bad", UserId = 1 });
            provider.Save(new Setting("c") { Value = "three", UserId = 2 });

            Assert.Equal(new[] { "one", "three" }, provider.GetAll<Setting>().Select(s => s.Value).ToArray());
            // This overload filters by UserId and Id, so only the row of user 2 remains.
            Assert.Equal(new[] { "three" }, provider.GetAll<Setting>(2, "UtilsTestSetting").Select(s => s.Value).ToArray());
        }
    }
}
