/*
 * Builds a fresh database for each test, named t_cash_ plus ten hex characters and given the
 * program's schema. In it, cashier account 7 has an open session owned by user 1, who becomes the
 * current user with account 7 as default. A CashMachine holding one 2.00 and one 1.00 is started,
 * and a Cashlogy driver is configured to reach it. The constructor blocks until the machine
 * answers "#I#" to the driver's startup. Responses raised by the driver go into a
 * BlockingCollection read by Next. Dispose shuts the driver down, stops the machine, restores the
 * saved globals and drops the database.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.PosDevices;
using RalnoRa.Utils;
using Stubs.CashMachine;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The cash machine driver (PosDevices Cashlogy) against the cash machine stand-in on 127.0.0.1, its connector
    /// set to /bin/true, on a database of the program's own schema where the user's default account is an open
    /// cashier. No message dispatcher is set, so the waiting dialog of the start-up does not block.
    /// </summary>
    [Collection("IniFile")]
    public class DevicesCashlogyTests : IDisposable
    {
        /// <summary>
        /// The name is unique per instance; xUnit builds the class once per test, so each test gets
        /// its own database.
        /// </summary>
        private readonly string _name = "t_cash_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly DbUniversal _db;
        /// <summary>
        /// The current user, XConfig and terminal configuration are captured here, before the
        /// constructor overwrites them, and Dispose puts them back.
        /// </summary>
        private readonly UserBE _user = SystemSettings.CurrentUser;
        private readonly XConfigBE _xconfig = GlobalVars.GlobalXConfigBE;
        private readonly TerminalBE _terminal = IniFile.TerminalConfiguration;
        /// <summary>
        /// Denominations are in cents with a count of each, one 2.00 and one 1.00; this totals
        /// 3.00, the most any payout here can return.
        /// </summary>
        private readonly CashMachine _machine = new CashMachine(new Dictionary<int, int> { { 200, 1 }, { 100, 1 } }, 0);
        /// <summary>
        /// Set by the machine's Answered handler when it replies to "#I#", which is what the
        /// constructor waits on.
        /// </summary>
        private readonly AutoResetEvent _initialised = new AutoResetEvent(false);
        private readonly BlockingCollection<ResponseArgs> _responses = new BlockingCollection<ResponseArgs>();
        private readonly Cashlogy _cashlogy;

        public DevicesCashlogyTests()
        {
            IniFile.DbType = 1;
            IniFile.DbServer = "127.0.0.1";
            IniFile.DbPort = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            IniFile.DbUser = "root";
            IniFile.DbPassword = "";
            IniFile.DbName = _name;
            // The IniFile fields now name the new database; after clearing the current one,
            // Connect makes it current and it becomes _db.
            Db.CurrentDatabase = null;
            Db.Connect();
            _db = Db.CurrentDatabase;
            // InitializeDatabase creates the schema; LogicUI supplies the demo data it asks for.
            _db.Connection().InitializeDatabase(new LogicUI());
            // The terminal configuration is read from the new database for IniFile.Terminal.
            IniFile.TerminalConfiguration = new TerminalProvider(_db).Get(IniFile.Terminal);
            // The cached XConfig is cleared before the currency and payment types are loaded from
            // this database.
            GlobalVars.GlobalXConfigBE = null;
            GlobalVars.LoadCurrency();
            GlobalVars.LoadListPaymentTypes();

            // Account 7 is a cashier with manual opening; its session, owned by user 1 since an
            // hour ago, makes it open for bookings.
            new BusinessAccountProvider(_db).Save(new BusinessAccount { Id = 7, Name = "Till", Description = "", Password = "", Type = AccountTypes.cashier, CashierControl = CashierControl.ManualOpening }, true);
            new CashierAccountSessionProvider(_db).Save(new CashierAccountSession { CashierAccountId = 7, SalesmanId = 1, OpenSalesmanId = 1, IsSessionOwner = true, StartDate = DateTime.Now.AddHours(-1) });
            SystemSettings.CurrentUser = new UserBE { Id = 1, DefaultAccountId = 7 };

            // Subscribed before Start so the "#I#" reply cannot arrive before anyone listens.
            _machine.Answered += (command, reply) => { if (command == "#I#") _initialised.Set(); };
            _machine.Start();
            // The configuration must exist before Cashlogy is created; the connector path is
            // /bin/true.
            new ConfigProvider(_db).Save(new CashlogyConfig { IP = "127.0.0.1", Port = _machine.Port, ConnectorPath = "/bin/true" });
            _cashlogy = new Cashlogy();
            _cashlogy.ResponseReceived += (sender, args) => _responses.Add(args);
            _cashlogy.StartupOperation.Execute();
            // Waits at most ten seconds for the machine to acknowledge initialisation.
            Assert.True(_initialised.WaitOne(10000));
        }

        public void Dispose()
        {
            // The driver is shut down before the machine is disposed, so it is not left talking to
            // a closed socket.
            _cashlogy.ShutdownOperation.Execute();
            _machine.Dispose();
            SystemSettings.CurrentUser = _user;
            GlobalVars.GlobalXConfigBE = _xconfig;
            IniFile.TerminalConfiguration = _terminal;
            // The database is dropped while the connection is still open; closing and clearing it
            // afterwards leaves no current database behind.
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
            Db.CurrentDatabase = null;
        }

        class LogicUI : ILogicUI
        {
            public DemoDataBE GetDemoData()
            {
                return new DemoDataBE { BusinessModelDemo = BusinessModel.PT_AT, XDProgram = XDLicence.XDProgram, DemoName = "", DemoNumber = 0 };
            }
        }

        private ResponseArgs Next()
        {
            // A ten-second TryTake turns a missing response into a failed assertion instead of a
            // hang.
            Assert.True(_responses.TryTake(out var response, 10000));
            return response;
        }

        [Fact]
        public void ChargeReportsTheChangeAndPostsWhatTheMachineKept()
        {
            // 15.00 paid with a 20.00 note; the machine holds 2.00 and 1.00 only, so 3.00 comes back and 2.00 stays.
            _machine.Insert(2000);
            var id = _cashlogy.RequestSaleWithValue(15m);

            var response = Next();
            Assert.Equal(id, response.OperationIdentifier);
            Assert.True(response.SuccessfullOperation);
            Assert.Equal(ResponseArgs.TransactionType.Sale, response.Type);
            Assert.Equal(20m, response.TotalInserted);
            Assert.Equal(15m, response.TotalOwed);
            Assert.Equal(3m, response.TotalChange);
            Assert.True(response.ExtraData.ShowMessage);
            Assert.Equal(2m, new BusinessAccountLedgerProvider(_db).GetTotalBalanceOfAccount(7));

            // 3.00 paid exactly with 2.00 and 1.00 is settled (#0#); the 3.00 paid out again is settled too
            _machine.Insert(200, 100);
            // The exact payment and the payout of the same 3.00 leave the ledger at the 2.00 from
            // the first sale.
            id = _cashlogy.RequestSaleWithValue(3m);
            response = Next();
            Assert.Equal(id, response.OperationIdentifier);
            Assert.True(response.SuccessfullOperation);
            Assert.Equal(3m, response.TotalInserted);
            id = _cashlogy.RequestPaymentWithValue(3m);
            response = Next();
            Assert.Equal(id, response.OperationIdentifier);
            Assert.True(response.SuccessfullOperation);
            Assert.Equal(3m, response.TotalPaidOut);
            Assert.Equal(2m, new BusinessAccountLedgerProvider(_db).GetTotalBalanceOfAccount(7));
        }

        [Fact]
        public void PayoutBeyondTheLevelsReportsWhatWasPaid()
        {
            // Asks for 5.00 while the machine holds only 3.00. It pays out all 3.00, warns with an
            // exclamation and books nothing, so the balance stays 0.
            var id = _cashlogy.RequestPaymentWithValue(5m);

            var response = Next();
            Assert.Equal(id, response.OperationIdentifier);
            Assert.True(response.SuccessfullOperation);
            Assert.Equal(ResponseArgs.TransactionType.Payment, response.Type);
            Assert.Equal(5m, response.TotalOwed);
            Assert.Equal(3m, response.TotalPaidOut);
            Assert.Equal(MessageImage.Exclamation, response.ExtraData.Type);
            Assert.Equal(0m, new BusinessAccountLedgerProvider(_db).GetTotalBalanceOfAccount(7));
        }

        [Fact]
        public void ChargeStillAnswersWhenTheTillRefusesWhatTheMachineKept()
        {
            // The user's till is closed, so the 2.00 the machine kept cannot be booked; the sale's own answer still comes
            new BusinessAccountProvider(_db).Save(new BusinessAccount { Id = 8, Name = "Closed", Description = "", Password = "", Type = AccountTypes.cashier, CashierControl = CashierControl.ManualOpening }, true);
            // Account 8 has no open session, so booking the kept 2.00 to it fails.
            SystemSettings.CurrentUser = new UserBE { Id = 1, DefaultAccountId = 8 };
            _machine.Insert(2000);
            var id = _cashlogy.RequestSaleWithValue(15m);

            var failure = Next();
            // The booking failure arrives first, with no operation id, and the sale's own
            // successful response follows it.
            Assert.Null(failure.OperationIdentifier);
            Assert.False(failure.SuccessfullOperation);
            var response = Next();
            Assert.Equal(id, response.OperationIdentifier);
            Assert.True(response.SuccessfullOperation);
            Assert.Equal(3m, response.TotalChange);
        }
    }
}
