/*
 * Exercises the budget, fixed expense and revenue, account category and digital archive folder
 * providers against a throwaway MySQL database. The nested Database fixture points IniFile at a
 * local server, connects a fresh Db.CurrentDatabase and builds the schema once for the class. Each
 * test instance takes that connection into _db, and the fixture drops the database when the class
 * is done. Every test saves through a provider and reads back through its queries, checking how
 * rows are filtered, ordered or defaulted.
 */
using System;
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
    /// Budgets, fixed expenses and revenues, account categories and the digital archive's folders,
    /// on a database of the program's own schema (MySqlDA.InitializeDatabase) made the current one.
    /// </summary>
    [Collection("IniFile")]
    public class BudgetTests : IClassFixture<BudgetTests.Database>
    {
        /// <summary>
        /// As a class fixture, xUnit creates it once before this class's tests and disposes it
        /// after them, so the schema is built and dropped once per class.
        /// </summary>
        public class Database : IDisposable
        {
            /// <summary>
            /// A random ten-character suffix keeps this database apart from other runs and other
            /// test classes on the same server.
            /// </summary>
            public readonly string Name = "t_bud_" + Guid.NewGuid().ToString("N").Substring(0, 10);

            public Database()
            {
                IniFile.DbType = 1;
                IniFile.DbServer = "127.0.0.1";
                // The port can be moved through RALNORA_DB_PORT; without that variable 3306 is
                // used, and a value that is not a number makes int.Parse throw.
                IniFile.DbPort = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
                IniFile.DbUser = "root";
                IniFile.DbPassword = "";
                IniFile.DbName = Name;
                // Clearing the current database first makes Connect build a new connection to the
                // database named above rather than reuse an earlier one.
                Db.CurrentDatabase = null;
                Db.Connect();
                // Builds the program's schema in the new database; the LogicUI below supplies the
                // demo data that InitializeDatabase asks for.
                Db.CurrentDatabase.Connection().InitializeDatabase(new LogicUI());
            }

            public void Dispose()
            {
                // Drops the database by its random name before closing the connection, so the run
                // leaves nothing behind on the server.
                Db.CurrentDatabase.ExecuteCommand("drop database if exists `" + Name + "`;");
                Db.CurrentDatabase.Close();
                Db.CurrentDatabase = null;
            }
        }

        /// <summary>
        /// A minimal ILogicUI for InitializeDatabase that answers with an empty demo name and demo
        /// number 0.
        /// </summary>
        class LogicUI : ILogicUI
        {
            public DemoDataBE GetDemoData()
            {
                return new DemoDataBE { BusinessModelDemo = BusinessModel.PT_AT, XDProgram = XDLicence.XDProgram, DemoName = "", DemoNumber = 0 };
            }
        }

        /// <summary>
        /// This field is read when each test instance is made, after the fixture has connected, so
        /// it holds the fixture's database.
        /// </summary>
        private readonly DbUniversal _db = Db.CurrentDatabase;

        [Fact]
        public void BudgetLinesOfAYearAreReadBackByDescriptionAndUpdated()
        {
            var provider = new BudgetProvider(_db);
            int budget = provider.GetNextFreeBudgetId();
            // The first line is for entity 2, with values in M1, M12 and T1, under secondary id
            // "5".
            var first = new BusinessAccountBudget { Id = provider.GetNextFreeId(), BudgetId = budget, Year = 2026, EntityId = 2, EntityDescription = "Heading", M1 = 100m, M12 = 40m, T1 = 1, SecundaryId = "5" };
            Assert.True(provider.Save(first, true));
            Assert.True(provider.Save(new BusinessAccountBudget { Id = provider.GetNextFreeId(), BudgetId = budget, Year = 2026, EntityId = 1, EntityDescription = "Heading", M1 = 7m, SecundaryId = "5" }, true));
            first.M1 = 120m;
            // Saving again with false updates the same row: M1 goes from 100 to 120, while M12 and
            // T1 keep their values.
            Assert.True(provider.Save(first, false));

            var lines = provider.getBudgetEntriesList("Heading", 2026, "5");
            // Lines come back ordered by EntityId, so the line saved second (entity 1) comes first
            // and lines[1] is the updated entity 2.
            Assert.Equal(new[] { 1, 2 }, lines.Select(l => l.EntityId).ToArray());
            Assert.Equal(120m, lines[1].M1);
            Assert.Equal(40m, lines[1].M12);
            Assert.Equal(1, lines[1].T1);
            Assert.Equal(new[] { 2026 }, provider.getBudgetList("Heading", "5").ToArray());
            Assert.Equal(budget, provider.getCurrentBudgetID("Heading", 2026, "5"));
            // Secondary id "6" has no lines, so the description and year alone do not match.
            Assert.Empty(provider.getBudgetEntriesList("Heading", 2026, "6"));
            // The budget id taken at the start is now in use, so the next free budget id is one
            // higher.
            Assert.Equal(budget + 1, provider.GetNextFreeBudgetId());
        }

        [Fact]
        public void FullBudgetListGivesEveryHeadingWithZerosWhereNoneIsBudgeted()
        {
            var headings = new AccountHeadingBO();
            headings.DbInsert(new AccountHeadingBE { Id = 71, Name = "Rent" });
            headings.DbInsert(new AccountHeadingBE { Id = 72, Name = "Power" });
            var provider = new BudgetProvider(_db);
            provider.Save(new BusinessAccountBudget { Id = provider.GetNextFreeId(), BudgetId = 9, Year = 2025, EntityId = 71, EntityDescription = "AccountHeading", M3 = 800m, T3 = 1 }, true);

            // The where clause limits the list to headings above 70, which are the two headings
            // inserted here.
            var lines = provider.getBudgetFullEntriesList("AccountHeading", 2025, "AccountHeading", "Id", null, " where AccountHeading.Id > 70 ");
            Assert.Equal(new[] { 71, 72 }, lines.Select(l => l.EntityId).ToArray());
            Assert.Equal(800m, lines[0].M3);
            // Heading 72 has no budget row yet still appears, with 0 in M3, 2 in T3 and the entity
            // description filled in.
            Assert.Equal(0m, lines[1].M3);
            Assert.Equal(2, lines[1].T3);
            Assert.Equal("AccountHeading", lines[1].EntityDescription);
        }

        [Fact]
        public void FixedExpenseIsSavedAndOnlyThePendingOnesAreListedAsDue()
        {
            var provider = new FixedExpensesAndRevenuesProvider(_db);
            // A pending, periodic record whose next movement falls on 8 February 2026.
            var rent = new FixedExpensesAndRevenues { Id = provider.getNextId(), BusinessAccountId = 3, Name = "Rent", Amount = 650.5m, BalanceType = 1, IsPending = true, IsPeriodic = true, RecurrenceType = 2, OnEach = 1, CreationDate = new DateTime(2026, 1, 1), PaymentDate = new DateTime(2026, 1, 8), InitialDate = new DateTime(2026, 1, 1), FinalDate = new DateTime(2026, 12, 31), NextMovementDate = new DateTime(2026, 2, 8), LastMovementDate = new DateTime(2026, 1, 8) };
            Assert.True(provider.Save(rent, true));
            // A second record for the same account, with IsPending and IsPeriodic left unset.
            Assert.True(provider.Save(new FixedExpensesAndRevenues { Id = provider.getNextId(), BusinessAccountId = 3, Name = "Paid", Amount = 1m, CreationDate = new DateTime(2026, 1, 2), PaymentDate = new DateTime(2026, 1, 2), InitialDate = new DateTime(2026, 1, 2), FinalDate = new DateTime(2026, 1, 2), NextMovementDate = new DateTime(2026, 1, 2), LastMovementDate = new DateTime(2026, 1, 2) }, true));

            var stored = provider.Get(rent.Id);
            Assert.Equal("Rent", stored.Name);
            Assert.Equal(650.5m, stored.Amount);
            Assert.True(stored.IsPeriodic);
            Assert.Equal(new DateTime(2026, 2, 8), stored.NextMovementDate);
            // By 31 December the rent's next movement (8 February) has come, so only the rent is
            // listed; the second record is not pending.
            Assert.Equal("Rent", Assert.Single(provider.GetFixedExpensesAndRevenuesPendingByDate(new DateTime(2026, 12, 31))).Name);
            Assert.Empty(provider.GetFixedExpensesAndRevenuesPendingByDate(new DateTime(2026, 1, 31)));   // not due yet
            // Called with 3, the BusinessAccountId both records carry, this overload returns both
            // records, the one not pending included.
            Assert.Equal(2, provider.GetFixedExpensesAndRevenuesPendingByDate(3).Count);
            Assert.True(provider.Delete(stored));
            // Get returns null for an id that no longer has a row.
            Assert.Null(provider.Get(rent.Id));
        }

        [Fact]
        public void AccountCategoryIsStoredAndCannotBeDeletedOnceTheLedgerUsesIt()
        {
            var categories = new AccountCategoriesBO();
            int id = categories.GetNextSugestedId();
            categories.DbInsert(new AccountCategoriesBE { Id = id, Name = "Services", Description = "Paid services" });

            Assert.Equal("Paid services", categories.DbSelect(id).Description);
            Assert.Contains(categories.GetAllAccountCategories(), c => c.Id == id && c.Name == "Services");
            // While no ledger row uses the new category, it can be deleted.
            Assert.True(categories.CanDelete(id));
            Assert.False(categories.HasDocumentsAssociated(id));
            // A debit of 90 booked under the category puts it in use, which turns CanDelete false
            // and HasDocumentsAssociated true.
            new BusinessAccountLedgerProvider(_db).Save(new BusinessAccountLedgerBE { BusinessAccountId = 1, Amount = 90m, BalanceType = BalanceTypes.debit, MovementType = CashierMovementType.Outlet, AccountCategoryId = id, CreationDate = DateTime.Now });
            Assert.False(categories.CanDelete(id));
            Assert.True(categories.HasDocumentsAssociated(id));
        }

        [Fact]
        public void SystemFoldersNestUnderTheirParentAndAreFoundAgainByNameTypeAndCaption()
        {
            var provider = new DigitalArchiveDirectoryProvider(_db);
            // The root folder has no parent, and the child below is created under it.
            var root = provider.CreateFolderWithParent<Entity>("Customer C1", null, "C1");
            var child = provider.CreateFolderWithParent<Entity>("Contracts", root, "Contracts");

            Assert.Equal(root.Id, provider.Get("C1", typeof(Entity), "Customer C1").Id);
            var stored = provider.Get(child.FolderIdentifier);
            Assert.Equal(root.Id, stored.IdParent);
            // The child's Path is its parent's Path followed by "/" and the child's
            // FolderIdentifier.
            Assert.Equal(root.Path + "/" + child.FolderIdentifier, stored.Path);
            Assert.Equal(typeof(Entity), stored.Type);
            Assert.True(provider.VerifyIfExists("Contracts", root.Id, typeof(Entity)));
            // The same name under parent 0 is not found, so the lookup depends on the parent id.
            Assert.False(provider.VerifyIfExists("Contracts", 0, typeof(Entity)));
            Assert.Equal("Contracts", provider.Get(root.Id, "Contracts").Name);
        }

        [Fact]
        public void PrivateFolderIsListedForItsCreatorOnly()
        {
            var provider = new DigitalArchiveDirectoryProvider(_db);
            // This folder has PermissionType 1 and creator 7; the second folder has PermissionType
            // 0 and creator 8.
            var mine = new DigitalArchiveDirectory { FolderIdentifier = Guid.NewGuid(), Name = "E7", Caption = "Mine", IdParent = 0, Path = "/mine", Type = typeof(BankAccount), CreationUserId = 7, PermissionType = 1 };
            Assert.True(provider.Save(mine, true));
            provider.Save(new DigitalArchiveDirectory { FolderIdentifier = Guid.NewGuid(), Name = "E7", Caption = "Public", IdParent = 0, Path = "/pub", Type = typeof(BankAccount), CreationUserId = 8, PermissionType = 0 }, true);

            // User 7 sees its own folder with PermissionType 1 and the one with 0, while user 9
            // sees only the one with 0, whether listed by type alone or by type and name.
            Assert.Equal(new[] { "Mine", "Public" }, provider.GetEntityListByType(typeof(BankAccount), 7, 0).Select(d => d.Caption).ToArray());
            Assert.Equal(new[] { "Public" }, provider.GetEntityListByType(typeof(BankAccount), 9, 0).Select(d => d.Caption).ToArray());
            Assert.Equal(new[] { "Public" }, provider.GetEntityList(typeof(BankAccount), "E7", 9, 0).Select(d => d.Caption).ToArray());
            var stored = provider.Get(mine.FolderIdentifier);
            stored.Caption = "Renamed";
            // Saving with false updates the row, which is then read back by its numeric Id.
            Assert.True(provider.Save(stored, false));
            Assert.Equal("Renamed", provider.Get(stored.Id).Caption);
            Assert.True(provider.Delete(stored));
            Assert.Null(provider.Get(mine.FolderIdentifier));
        }
    }
}
