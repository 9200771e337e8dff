using System;
using RalnoRa.Data;
using RalnoRa.Entities;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// CashierAccountSessionProvider against the private MariaDB (port in RALNORA_DB_PORT), on the
    /// table the program's own initializer (MySqlInit201749) creates.
    /// </summary>
    public class ProvidersCashierSessionTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;

        public ProvidersCashierSessionTests()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            _name = "t_prov_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "`;");
            _db.ExecuteCommand("use `" + _name + "`;");
            _db.ExecuteCommand(new MySqlInit201749((MySqlDA)_db.Connection()).GetExecuteCommands());
        }

        public void Dispose()
        {
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        [Fact]
        public void OpenSessionIsSavedReadBackAndClosed()
        {
            var provider = new CashierAccountSessionProvider(_db);
            var session = new CashierAccountSession { CashierAccountId = 3, SalesmanId = 1, OpenSalesmanId = 1, IsSessionOwner = true, StartDate = new DateTime(2026, 1, 5, 9, 0, 0), Balance = 50m };

            provider.Save(session);

            Assert.NotEqual(0, session.Id);
            Assert.True(provider.IsOpenCashier(3));
            Assert.False(provider.IsOpenCashier(4));
            var stored = provider.GetOpenSession(3);
            Assert.Equal(session.Id, stored.Id);
            Assert.Equal(50m, stored.Balance);
            Assert.Equal(new DateTime(2026, 1, 5, 9, 0, 0), stored.StartDate);

            session.EndDate = new DateTime(2026, 1, 5, 18, 0, 0);
            session.CloseSalesmanId = 2;
            provider.Save(session);

            Assert.False(provider.IsOpenCashier(3));
            Assert.Null(provider.GetOpenSession(3));
        }
    }
}
