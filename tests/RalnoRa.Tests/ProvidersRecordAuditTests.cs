/*
 * Checks RecordAuditProvider on a per-test database built from MySqlInitFirstVersion9's commands
 * and dropped in Dispose. Two entries are saved for object C1: an Insert and, a day later, an
 * Update. Get by object id returns the newer one, and deleting that entry makes the older one the
 * result again.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// RecordAuditProvider against the private MariaDB, on the table MySqlInitFirstVersion9 creates.
    /// </summary>
    public class ProvidersRecordAuditTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;

        public ProvidersRecordAuditTests()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            _name = "t_audit_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "`;");
            _db.ExecuteCommand("use `" + _name + "`;");
            _db.ExecuteCommand(new MySqlInitFirstVersion9((MySqlDA)_db.Connection()).GetExecuteCommands());
        }

        public void Dispose()
        {
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        [Fact]
        public void LatestEntryOfAnObjectIsFoundAndCanBeRemoved()
        {
            var provider = new RecordAuditProvider(_db);
            var created = new RecordAudit { TerminalId = 1, UserId = 2, ObjectId = "C1", ObjectType = "Entity", OperationType = "Insert", TimeStamp = new DateTime(2026, 3, 1, 10, 0, 0) };
            var changed = new RecordAudit { TerminalId = 1, UserId = 3, ObjectId = "C1", ObjectType = "Entity", OperationType = "Update", TimeStamp = new DateTime(2026, 3, 2, 10, 0, 0) };
            provider.Save(created, true);
            provider.Save(changed, true);

            // Both entries share ObjectId C1; Get returns the Update, which is both saved second
            // and stamped a day later.
            Assert.Equal("Update", provider.Get("C1").OperationType);
            // An object with no entries gives null.
            Assert.Null(provider.Get("C2"));

            provider.Delete(changed);
            // With the Update deleted, the Insert is the latest again and the only row left.
            Assert.Equal("Insert", provider.Get("C1").OperationType);
            Assert.Single(provider.GetAll());
        }
    }
}
