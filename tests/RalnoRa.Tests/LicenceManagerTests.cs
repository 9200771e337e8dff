using System;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Terminal assignment against the private MariaDB (port in RALNORA_DB_PORT), in a database of
    /// its own whose licence tables come from the program's own schema step.
    /// </summary>
    [Collection("IniFile")] // it sets Db.CurrentDatabase, which the start's tests set too
    public class LicenceManagerTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;

        public LicenceManagerTests()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            _name = "t_lic_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "`;");
            _db.ExecuteCommand(new MySqlInitFirstVersion13((MySqlDA)_db.GetUnderlyingConnection()).GetExecuteCommands());
        }

        public void Dispose()
        {
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        [Fact]
        public void ATerminalPastMaxTerminalNumberIsRefused()
        {
            Db.CurrentDatabase = _db;
            LicenceManager manager = new LicenceManager();

            // No valid licence is loaded here, so the licence has no terminal places at all.
            Assert.Equal(0, XDLicence.MaxTerminalNumber);
            Assert.False(manager.TerminalsAvailableForLicence("351.1234"));

            // A terminal that already holds the licence keeps it; a new one is refused and not stored.
            new LicenceUsageProvider(_db).Save(new LicenceUsage { LicenceNumber = "351.1234", Terminal = 1 }, true);
            manager.AssignTerminal("351.1234", 1);
            Assert.Throws<LicenseMismatchException>(() => manager.AssignTerminal("351.1234", 2));

            Assert.False(manager.IsAlreadyAssigned(2));
            Assert.Single(manager.GetAllForLicence("351.1234"));
        }
    }
}
