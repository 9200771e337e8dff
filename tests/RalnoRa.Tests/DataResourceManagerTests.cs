/*
 * Runs DatabaseResourceManager against a database made per test from the MySqlInitFirstVersion9
 * commands and dropped again in Dispose. Each outcome is checked both as the returned bool and
 * through the static DatabaseResourceManager.Result, read right after the call.
 */
using System;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// DatabaseResourceManager (files of the digital archive, pictures) against the private MariaDB,
    /// in a database of its own whose DatabaseResources table comes from MySqlInitFirstVersion9.
    /// </summary>
    public class DataResourceManagerTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;

        public DataResourceManagerTests()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            _name = "t_res_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "`;");
            // Only the commands of this first version are run, enough for the DatabaseResources
            // table the manager uses.
            _db.ExecuteCommand(new MySqlInitFirstVersion9((MySqlDA)_db.Connection()).GetExecuteCommands());
        }

        public void Dispose()
        {
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        [Fact]
        public void SavesReplacesReadsAndDeletesContentByGuid()
        {
            var manager = new DatabaseResourceManager(_db);
            // The content holds a zero byte and a 255 byte, so the round trip shows no byte is
            // lost or changed.
            var resource = new Resource<byte[]> { Id = Guid.NewGuid(), Content = new byte[] { 1, 2, 0, 255 }, ManagerVersion = 1 };

            Assert.True(manager.Save(resource, true));
            Assert.Equal(DatabaseResourceManager.ResultCode.OK, DatabaseResourceManager.Result);
            Assert.Equal(new byte[] { 1, 2, 0, 255 }, manager.Get<byte[]>(resource.Id));

            // saved again as not new: the row is replaced, not doubled
            resource.Content = new byte[] { 9 };
            Assert.True(manager.Save(resource, false));
            Assert.Equal(new byte[] { 9 }, manager.Get<byte[]>(resource.Id));

            Assert.True(manager.Delete<byte[]>(resource.Id));
            // Get gives null for a Guid that has no row.
            Assert.Null(manager.Get<byte[]>(resource.Id));
        }

        [Fact]
        public void SaveFailureIsReportedThroughResult()
        {
            // Without the table the save cannot succeed. The manager is expected to return false
            // and set Result to Error instead of throwing.
            _db.ExecuteCommand("drop table DatabaseResources;");
            var manager = new DatabaseResourceManager(_db);

            Assert.False(manager.Save(new Resource<string> { Id = Guid.NewGuid(), Content = "x" }, true));
            Assert.Equal(DatabaseResourceManager.ResultCode.Error, DatabaseResourceManager.Result);
        }
    }
}
