/*
 * Each test runs on its own new database, built with the program's schema by InitializeDatabase
 * and closed and dropped by Dispose. The tests drive providers and managers directly: bank
 * accounts, archive files and folders, a cashier closure followed by the day close check, manual
 * cash movements and account headings. The constructor writes the static IniFile settings, and
 * some tests swap GlobalVars or SystemSettings.CurrentUser. Those tests put the old values back in
 * finally blocks, so other tests see them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.BusinessAccountFlow;
using RalnoRa.BusinessAccountFlow.Authorization;
using RalnoRa.BusinessAccountFlow.BlindClosure;
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.BusinessAccountFlow.Operator;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Bank accounts, the digital archive and the day close figures on a database of the program's
    /// own schema (MySqlDA.InitializeDatabase), made the current database (Db.CurrentDatabase).
    /// </summary>
    [Collection("IniFile")]
    public class AccountsTests : IDisposable
    {
        /// <summary>
        /// The name is "t_acc_" followed by the first ten hex digits of a new Guid, for example
        /// t_acc_3f9a0c1b2d. xUnit builds a new instance for every test method, so every test gets
        /// its own database.
        /// </summary>
        private readonly string _name = "t_acc_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly DbUniversal _db;

        public AccountsTests()
        {
            // These settings live in the static IniFile, which is why the class is in the
            // "IniFile" collection. xUnit does not run tests of one collection in parallel, so
            // another class cannot overwrite them mid-test.
            IniFile.DbType = 1;
            IniFile.DbServer = "127.0.0.1";
            // The port comes from RALNORA_DB_PORT and falls back to 3306 when the variable is
            // unset. A value that is not a number makes int.Parse throw, so the test fails here.
            IniFile.DbPort = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            IniFile.DbUser = "root";
            IniFile.DbPassword = "";
            IniFile.DbName = _name;
            // Reset before Db.Connect, so _db on the next line is what this constructor's connect
            // leaves, not a database left by an earlier test.
            Db.CurrentDatabase = null;
            Db.Connect();
            _db = Db.CurrentDatabase;
            _db.Connection().InitializeDatabase(new LogicUI());
        }

        public void Dispose()
        {
            // Runs before Close because it needs the open connection. The name is backquoted, and
            // no other escaping is needed, because it is only letters, digits and an underscore.
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
            // Cleared so no later code picks up the closed connection.
            Db.CurrentDatabase = null;
        }

        /// <summary>
        /// Passed to InitializeDatabase. Its GetDemoData describes a PT_AT business model with an
        /// empty demo name and demo number 0.
        /// </summary>
        class LogicUI : ILogicUI
        {
            public DemoDataBE GetDemoData()
            {
                return new DemoDataBE { BusinessModelDemo = BusinessModel.PT_AT, XDProgram = XDLicence.XDProgram, DemoName = "", DemoNumber = 0 };
            }
        }

        [Fact]
        public void BankAccountIsSavedUnderTheSuggestedIdFoundByOwnerAndUpdated()
        {
            var provider = new BankAccountProvider(_db);
            int id = provider.GetNextSugestedBankAccountId();
            var account = new BankAccount { Id = id, BankAccountType = BankAccountType.Entity, EntityKeyId = "C7", Description = "Main", IBAN = "PT50000201231234567890154", RemittanceAccount = true, LocalInstrumentCode = 2 };
            Assert.True(provider.Save(account, true));

            // After the insert, the suggestion moves past the saved id. For example, 1 suggested
            // before the save gives 2 after it.
            Assert.Equal(id + 1, provider.GetNextSugestedBankAccountId());
            var stored = provider.Get("C7", BankAccountType.Entity);
            Assert.Equal(id, stored.Id);
            Assert.Equal("PT50000201231234567890154", stored.IBAN);
            Assert.True(stored.RemittanceAccount);
            Assert.Equal(2, stored.LocalInstrumentCode);
            // Lookups match on the account type as well as the owner key, so the same "C7" under
            // Account finds nothing.
            Assert.Null(provider.Get("C7", BankAccountType.Account));
            Assert.True(Assert.Single(provider.GetAll("C7", BankAccountType.Entity)).RemittanceAccount);
            Assert.Equal("C7", Assert.Single(provider.GetAll(BankAccountType.Entity)).EntityKeyId);

            account.Description = "Other";
            // Passing false updates the row already stored under account.Id instead of inserting a
            // new one. The return value is not checked here; the read-back on the next line is.
            provider.Save(account, false);
            Assert.Equal("Other", provider.Get(id).Description);
            Assert.False(provider.HasBankReceipts(id));
        }

        [Fact]
        public void DigitalArchiveKeepsItsContentInTheDatabase()
        {
            var provider = new DigitalArchiveProvider(_db);
            var folders = new DigitalArchiveDirectoryProvider(_db);
            // The top folder gets a null parent. The subfolder takes its Path from the folder the
            // provider returns, and files are filed under that Path.
            var folder = folders.CreateFolderWithParent<Entity>("Customer C7", null, "C7");
            var subfolder = folders.CreateFolderWithParent<Entity>("Contracts", folder, "C7");
            provider.Save(new DigitalArchive { Guid = Guid.NewGuid(), Name = "contract", Extension = ".pdf", Path = subfolder.Path, HashTag = "", CreationDate = new DateTime(2026, 3, 1), LastChange = new DateTime(2026, 3, 1), LastUserChange = new DateTime(2026, 3, 1), CreationUserId = 1, Content = new byte[] { 9 } }, true);
            var file = new DigitalArchive { Guid = Guid.NewGuid(), Name = "scan", Extension = ".pdf", Path = folder.Path, HashTag = "", CreationDate = new DateTime(2026, 3, 1), LastChange = new DateTime(2026, 3, 1), LastUserChange = new DateTime(2026, 3, 1), CreationUserId = 1, Content = new byte[] { 1, 2, 3, 250 } };
            provider.Save(file, true);

            var stored = provider.Get(file.Guid);
            Assert.Equal("scan", stored.Name);
            // Get loads only the file's details and leaves Content null. FillContent, which takes
            // the object by ref, reads the bytes separately.
            Assert.Null(stored.Content);
            provider.FillContent(ref stored);
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, stored.Content);
            // Listing the top folder with its subfolders must find both files. The names are
            // sorted because the listing order is not part of what is checked.
            Assert.Equal(new[] { "contract", "scan" }, provider.GetAllFilesFromFolderAndSubfolders(typeof(Entity), 1, 0, "C7", "").Select(f => f.Name).OrderBy(n => n).ToArray());
            Assert.Null(provider.Get(Guid.NewGuid()));
        }

        [Fact]
        public void DigitalArchiveReadsBackItsLastChangeAndLastUserChangeApart()
        {
            var provider = new DigitalArchiveProvider(_db);
            var folder = new DigitalArchiveDirectoryProvider(_db).CreateFolderWithParent<Entity>("Customer C6", null, "C6");
            // LastChange (March 2) and LastUserChange (March 3) are given different dates. If the
            // two fields were swapped, or one were read twice, the assertions below would fail.
            var file = new DigitalArchive { Guid = Guid.NewGuid(), Name = "memo", Extension = ".txt", Path = folder.Path, HashTag = "", CreationDate = new DateTime(2026, 3, 1), LastChange = new DateTime(2026, 3, 2), LastUserChange = new DateTime(2026, 3, 3), CreationUserId = 1 };
            provider.Save(file, true);

            var expected = new[] { new DateTime(2026, 3, 2), new DateTime(2026, 3, 3) };
            var stored = provider.Get(file.Guid);
            Assert.Equal(expected, new[] { stored.LastChange, stored.LastUserChange });
            // Single with a predicate requires exactly one entry of Item2 to carry this Guid. It
            // then checks the same two dates on the listing path as well.
            var listed = Assert.Single(provider.GetAllFilesAndFolders(1, 0).Item2, f => f.Guid == file.Guid);
            Assert.Equal(expected, new[] { listed.LastChange, listed.LastUserChange });
        }

        [Fact]
        public void DayCloseSetsTheDeclaredCashAgainstTheMovementsOfTheTerminal()
        {
            var ledger = new BusinessAccountLedgerProvider(_db);
            var sessions = new CashierAccountSessionProvider(_db);
            var day = new DateTime(2026, 4, 2, 9, 0, 0);
            // The session starts an hour back and the ledger rows are dated 30 minutes back, so
            // every movement falls inside the open session.
            sessions.Save(new CashierAccountSession { CashierAccountId = 1, SalesmanId = 1, OpenSalesmanId = 1, IsSessionOwner = true, StartDate = DateTime.Now.AddHours(-1) });
            // Every row is on account 1, payment type 1 and currency 1, with the same
            // ApplicationSessionDate. Only the movement type, the balance side, the amount and the
            // terminal vary.
            Action<CashierMovementType, BalanceTypes, decimal, int> add = (type, balance, amount, terminal) => ledger.Save(new BusinessAccountLedgerBE
                { BusinessAccountId = 1, Amount = amount, BalanceType = balance, MovementType = type, PaymentTypeId = 1, CurrencyId = 1, Terminal = terminal, CreationDate = DateTime.Now.AddMinutes(-30), ApplicationSessionDate = day });
            add(CashierMovementType.Opening, BalanceTypes.credit, 50m, 1);
            add(CashierMovementType.sales, BalanceTypes.credit, 30m, 1);
            add(CashierMovementType.Outlet, BalanceTypes.debit, 20m, 1);
            // A terminal 2 row whose large amount would show up at once if the terminal 1 figures
            // took it in.
            add(CashierMovementType.Inlet, BalanceTypes.credit, 999m, 2);

            // the cashier closes the 60 of the drawer, counting 55 in cash (payment group 0) of the session
            var session = sessions.GetOpenSession(1);
            // The closure carries an Amount of 60 and a single currency declaration of 55 in
            // payment group 0, tied to the open session's Guid. The card and other lists are
            // empty, not null.
            var close = new CashierAccountClosureOperation(new CashierAccountOperationRecord(new BusinessAccount { Id = 1, Type = AccountTypes.cashier }, new UserBE { Id = 1, Name = "admin" }, new TerminalProvider(_db).Get(1)),
                session, new BusinessAccountGetterByDefaultEntityConfiguration(new BusinessAccountProvider(_db)))
            {
                Amount = 60m, ApplicationSessionDate = day, DocumentCurrency = new DocumentCurrencyBE { Id = 1, EuroConvertionRate = 1m },
                CashierSessionClosureDeclaration = new CashierSessionClosureDeclaration { CardDeclarations = new List<CashierAccountSessionDeclaration>(), OthersDeclarations = new List<CashierAccountSessionDeclaration>(),
                    CurrencyDeclarations = new List<CashierAccountSessionDeclaration> { new CashierAccountSessionDeclaration { CashierAccountSessionGuid = session.Guid, Amount = 55m, CurrencyId = 1, PaymentGroupId = 0 } } }
            };
            // The no-password requester lets the operator save without asking for a password. The
            // closure must succeed before the day close can compare anything.
            Assert.True(new CashierAccountClosureOperator(new AccountOperationWithoutNeedPasswordRequester(), _db.Connection(), ledger, sessions, new CashierAccountSessionDeclarationProvider(_db),
                new BlindCashierClosureValidator(new CXLogProvider(_db), new TerminalProvider(_db), ledger)).SaveBusinessAccountFlowOperation(close).Success);

            // The globals changed below are kept here and put back in the finally block, even when
            // an assertion fails.
            XConfigBE config = GlobalVars.GlobalXConfigBE;
            var printers = GlobalVars.GlobalListPrintersFDIA;
            var layouts = GlobalVars.GlobalDictDok;
            string layout = System.IO.Path.Combine(Constant.PathDocLayout, "fdia_t.dok");
            DataTable check;
            try
            {
                GlobalVars.GlobalXConfigBE = new XConfigBE { CloseDaySendEmail = true };
                // The first check runs with CloseDaySendEmail set. Its table is kept and asserted
                // only after finally, so the globals are restored first.
                check = new DayCloseManager().GetDailyCxMovementsDiferences(day, day, TipoFecho.CDIATERMINAL, 1);
                // not e-mailed: the layout of this terminal's day close printer turns the cashier check on
                GlobalVars.GlobalXConfigBE = new XConfigBE();
                // The second way the check is turned on: a layout file that sets $CashierCheck to
                // 1, and an FDIA printer row for terminal 1 naming it. The reload calls then
                // refresh the printer list and layout dictionary the manager reads.
                System.IO.Directory.CreateDirectory(Constant.PathDocLayout);
                System.IO.File.WriteAllText(layout, "<<SET=[$CashierCheck],1>>\n");
                _db.ExecuteCommand("insert into XConfigDocumentsPrinters (FunctionName, FunctionParameter, PrinterId, TerminalId, Report, DriverId, Port) values ('FDIA', '', 1, 1, 'FDIA_T.dok', 2, '');");
                GlobalVars.LoadListPrinters();
                GlobalVars.LoadDictDok();
                Assert.Equal(1, new DayCloseManager().GetDailyCxMovementsDiferences(day, day, TipoFecho.CDIATERMINAL, 1).Rows.Count);
            }
            finally
            {
                // Restoring the saved globals and deleting the layout file keep this test's
                // printer and layout out of later tests.
                GlobalVars.GlobalXConfigBE = config;
                GlobalVars.GlobalListPrintersFDIA = printers;
                GlobalVars.GlobalDictDok = layouts;
                System.IO.File.Delete(layout);
            }

            // On terminal 1 the expected cash is 50 + 30 - 20 = 60, with terminal 2's 999 left
            // out. The declared cash is 55, so the difference is 55 - 60 = -5.
            Assert.Equal(1, check.Rows.Count);
            Assert.Equal(60m, Convert.ToDecimal(check.Rows[0]["Expected"]));
            Assert.Equal(55m, Convert.ToDecimal(check.Rows[0]["Declared"]));
            Assert.Equal(-5m, Convert.ToDecimal(check.Rows[0]["Difference"]));
        }

        [Fact]
        public void ManualMovementIsRefusedOnAClosedCashierAndPostedOnceItIsOpen()
        {
            // Account 4 opens by hand (ManualOpening). Until a session is open, manual movements
            // must be turned down.
            var cashier = new BusinessAccount { Id = 4, Type = AccountTypes.cashier, CashierControl = CashierControl.ManualOpening };
            var cash = new PaymentTypeBE { Id = 1 };
            // CurrentUser is swapped for user 1 during the test and put back in finally.
            UserBE user = SystemSettings.CurrentUser;
            try
            {
                SystemSettings.CurrentUser = new UserBE { Id = 1 };
                var manager = new CashRegisterTransactionManager(_db);

                // No session is open yet, so the 25 in is refused and nothing reaches the ledger;
                // the balance stays 0.
                Assert.False(manager.Transact(CashRegisterTransactionManager.CROperation.MoneyIn, 25m, "float", cashier, cash).Success);
                Assert.Equal(0m, new BusinessAccountLedgerProvider(_db).GetTotalBalanceOfAccount(4));

                new CashierAccountSessionProvider(_db).Save(new CashierAccountSession { CashierAccountId = 4, SalesmanId = 1, OpenSalesmanId = 1, IsSessionOwner = true, StartDate = DateTime.Now.AddHours(-1) });
                var r = manager.Transact(CashRegisterTransactionManager.CROperation.MoneyIn, 25m, "float", cashier, cash);
                // If it fails, the error list is joined into the assertion message.
                Assert.True(r.Success, string.Join(" | ", r.ErrorList));
                Assert.True(manager.Transact(CashRegisterTransactionManager.CROperation.MoneyOut, 10m, "change", cashier, cash).Success);
                // 25 in minus 10 out leaves 15.
                Assert.Equal(15m, new BusinessAccountLedgerProvider(_db).GetTotalBalanceOfAccount(4));
            }
            finally
            {
                SystemSettings.CurrentUser = user;
            }
        }

        [Fact]
        public void AccountHeadingIsStoredUnderTheNextFreeIdAndKnownUsedOnceTheLedgerNamesIt()
        {
            var headings = new AccountHeadingBO();
            int id = headings.GetNextFreeAccountHeadingId();
            headings.DbInsert(new AccountHeadingBE { Id = id, Name = "Rent", Description = "Shop rent" });

            Assert.Equal("Rent", headings.GetAllAccountHeadings().Single(h => h.Id == id).Name);
            // Only checks that the next free id has moved off the one just used, not what it moved
            // to.
            Assert.NotEqual(id, headings.GetNextFreeAccountHeadingId());
            Assert.False(headings.HasDocumentsAssociated(id));
            // A ledger row naming the heading is what makes HasDocumentsAssociated turn true.
            new BusinessAccountLedgerProvider(_db).Save(new BusinessAccountLedgerBE { BusinessAccountId = 1, Amount = 300m, BalanceType = BalanceTypes.debit, MovementType = CashierMovementType.Outlet, AccountHeadingId = id, CreationDate = DateTime.Now });
            Assert.True(headings.HasDocumentsAssociated(id));
        }
    }
}
