/*
 * Runs the cashier session and ledger providers against a new, uniquely named MariaDB database for
 * each test instance, since xUnit constructs the class once per test. The constructor creates and
 * selects that database, then applies two initializers in array order, and Dispose drops it. Each
 * initializer runs its main commands, then one ALTER TABLE for each entry of its column
 * dictionary, then its closing commands, so columns are added only to tables that already exist.
 * One test saves, reads back and closes a session; the other stores credits and debits and checks
 * the account balance and the per-session totals.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Cashier account providers against the private MariaDB (port in RALNORA_DB_PORT), on the
    /// tables the program's own initializers create, applied the way InitializeDatabase applies
    /// them (commands, then the added columns, then the closing commands).
    /// </summary>
    public class ProvidersCashierSessionTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;

        public ProvidersCashierSessionTests()
        {
            // Falls back to 3306 when RALNORA_DB_PORT is unset; a non-numeric value makes
            // int.Parse throw, and the test fails during construction.
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            // Ten hex characters of a new Guid give every test its own database, so tests never
            // share tables.
            _name = "t_prov_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            // The name is built only from a fixed prefix and Guid hex, so backtick quoting is
            // enough; the use statement points the connection at it before any table is created.
            _db.ExecuteCommand("create database `" + _name + "`;");
            _db.ExecuteCommand("use `" + _name + "`;");
            // The initializers need the underlying MySqlDA; the cast throws if the connection is
            // of another kind.
            var da = (MySqlDA)_db.Connection();
            // The array order is the order of application, so MySqlInit201749 works on tables that
            // MySqlInitFirstVersion7 has already created.
            foreach (DatabaseInitializerBase init in new DatabaseInitializerBase[] { new MySqlInitFirstVersion7(da), new MySqlInit201749(da) })
            {
                var command = init.GetExecuteCommands();
                // An initializer may have nothing for a phase; null or empty text is skipped
                // rather than sent as an empty statement.
                if (!string.IsNullOrEmpty(command))
                    _db.ExecuteCommand(command);
                foreach (var entry in init.GetColumnCreationDictionary())
                    _db.ExecuteCommand("alter table `" + entry.Key + "` " + entry.Value);
                command = init.GetPostExecuteCommands();
                if (!string.IsNullOrEmpty(command))
                    _db.ExecuteCommand(command);
            }
        }

        public void Dispose()
        {
            // Dropping the database removes everything the test wrote; Close then releases the
            // connection.
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        [Fact]
        public void OpenSessionIsSavedReadBackAndClosed()
        {
            var provider = new CashierAccountSessionProvider(_db);
            var session = new CashierAccountSession { CashierAccountId = 3, SalesmanId = 1, OpenSalesmanId = 1, IsSessionOwner = true, StartDate = new DateTime(2026, 1, 5, 9, 0, 0), Balance = 50m };

            // Save writes the generated key back onto the same object, which the next assert
            // relies on.
            provider.Save(session);

            Assert.NotEqual(0, session.Id);
            Assert.True(provider.IsOpenCashier(3));
            // Cashier 4 never had a session, so only 3 counts as open.
            Assert.False(provider.IsOpenCashier(4));
            var stored = provider.GetOpenSession(3);
            Assert.Equal(session.Id, stored.Id);
            Assert.Equal(50m, stored.Balance);
            Assert.Equal(new DateTime(2026, 1, 5, 9, 0, 0), stored.StartDate);

            session.EndDate = new DateTime(2026, 1, 5, 18, 0, 0);
            session.CloseSalesmanId = 2;
            // The object now has an Id, so this save changes the stored row; if a second row were
            // inserted, the original would still read as open.
            provider.Save(session);

            Assert.False(provider.IsOpenCashier(3));
            Assert.Null(provider.GetOpenSession(3));
        }

        [Fact]
        public void LedgerMovementsGiveBalanceAndSessionTotals()
        {
            var ledger = new BusinessAccountLedgerProvider(_db);
            var day = new DateTime(2026, 2, 1, 10, 0, 0);
            // Account 7 gets an opening credit of 100, a sales credit of 30 and an outlet debit of
            // 20; account 8's 999 must stay out of every total below.
            ledger.Save(new BusinessAccountLedgerBE { BusinessAccountId = 7, Amount = 100m, BalanceType = BalanceTypes.credit, MovementType = CashierMovementType.Opening, CreationDate = day });
            ledger.Save(new BusinessAccountLedgerBE { BusinessAccountId = 7, Amount = 30m, BalanceType = BalanceTypes.credit, MovementType = CashierMovementType.sales, CreationDate = day.AddHours(1) });
            var outlet = new BusinessAccountLedgerBE { BusinessAccountId = 7, Amount = 20m, BalanceType = BalanceTypes.debit, MovementType = CashierMovementType.Outlet, CreationDate = day.AddHours(2) };
            ledger.Save(outlet);
            ledger.Save(new BusinessAccountLedgerBE { BusinessAccountId = 8, Amount = 999m, BalanceType = BalanceTypes.credit, MovementType = CashierMovementType.Inlet, CreationDate = day });

            Assert.NotEqual(0, outlet.Id);
            Assert.Equal(BalanceTypes.debit, ledger.Get(outlet.Id).BalanceType);
            Assert.Null(ledger.Get(123456));
            // 110 = 100 + 30 − 20, with account 8 left out.
            Assert.Equal(110m, ledger.GetTotalBalanceOfAccount(7));

            // The window starts one minute before the first movement and ends an hour after the
            // last, so all three of account 7's movements fall inside it.
            var session = new CashierAccountSession { CashierAccountId = 7, StartDate = day.AddMinutes(-1), EndDate = day.AddHours(3) };
            // Only the sales movement counts: 30.
            Assert.Equal(30m, ledger.GetTotalSalesFromCashierAccountSession(session));
            // With true the result is −20, the outlet debit alone; with false it is 80, which
            // matches the opening 100 less the outlet's 20, with the sale left out.
            Assert.Equal(-20m, ledger.GetTotalMovementsFromCashierAccountSession(session, true));
            Assert.Equal(80m, ledger.GetTotalMovementsFromCashierAccountSession(session, false));
        }
    }
}
