/*
 * Runs DbUniversal with database type 2 over SqliteDA on a temporary file. Each test calls Open,
 * which creates the connection and an indexed Items table. Dispose closes that connection if one
 * was made and deletes the file; File.Delete does not throw when the file is missing.
 */
using System;
using System.Data;
using System.IO;
using RalnoRa.Data;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// SqliteDA through DbUniversal (database type 2) on a file of its own.
    /// </summary>
    public class DataSqliteTests : IDisposable
    {
        private readonly string _file;
        private DbUniversal _db;

        public DataSqliteTests()
        {
            _file = Path.Combine(Path.GetTempPath(), "t_sqlite_" + Guid.NewGuid().ToString("N") + ".db");
        }

        private DbUniversal Open()
        {
            // The file path goes where the database name goes, and the file exists once the
            // connection is open.
            _db = new DbUniversal(2, "", "", _file, "", 0, "", "");
            _db.Open();
            _db.ExecuteCommand("create table Items (Id integer primary key, Description text); create index IX_Description on Items (Description);");
            return _db;
        }

        public void Dispose()
        {
            if (_db != null)
                _db.Close();
            File.Delete(_file);
        }

        [Fact]
        public void ParameterisedInsertAndSelectOnAFile()
        {
            DbUniversal db = Open();
            Assert.Equal(1, db.ExecuteCommand("insert into Items (Id, Description) values (@p_id, @p_descr);",
                db.CreateParameter("@p_id", 7), db.CreateParameter("@p_descr", "it's")));
            DataRow row = db.GetDataRow("select Description from Items where Id = @p_id;", db.CreateParameter("@p_id", 7));
            Assert.Equal("it's", row["Description"]);
            Assert.True(File.Exists(_file));
        }

        [Fact]
        public void NestedTransactionCommitsAtOutermostLevelAndRollbackUndoesAll()
        {
            DbUniversal db = Open();
            db.StartTransaction();
            db.StartTransaction();
            db.ExecuteCommand("insert into Items (Id) values (1);");
            // After the inner commit the depth is 1, so a transaction is still active; only the
            // second commit ends it.
            db.CommitTransaction();
            Assert.True(db.HasActiveTransactions());
            db.CommitTransaction();
            Assert.False(db.HasActiveTransactions());

            db.StartTransaction();
            db.ExecuteCommand("insert into Items (Id) values (2);");
            // This rollback undoes only row 2, so row 1 from the committed transaction stays and
            // the count is 1.
            db.RollbackTransaction();
            Assert.Equal(1L, Convert.ToInt64(db.ExecuteScalarCommand("select count(*) from Items;")));
        }

        [Fact]
        public void ACommitAfterAnInnerRollbackLeavesTheNextTransactionAtomic()
        {
            DbUniversal db = Open();
            db.StartTransaction();
            db.StartTransaction();
            db.RollbackTransaction();
            // Inner rollback, then outer commit. The depth must be back at zero so that the next
            // transaction is a single level, which its own rollback fully undoes, leaving a count
            // of 0.
            db.CommitTransaction();

            db.StartTransaction();
            db.ExecuteCommand("insert into Items (Id) values (3);");
            db.RollbackTransaction();
            Assert.Equal(0L, Convert.ToInt64(db.ExecuteScalarCommand("select count(*) from Items;")));
        }

        [Fact]
        public void TheNumberOfADocumentWithoutLinesYetIsInUse()
        {
            DbUniversal db = Open();
            // DocumentsHeaders holds type 1, serie 2, number 3 while DocumentsBodys stays empty,
            // so that number counts as taken by its header alone.
            db.ExecuteCommand("create table DocumentsHeaders (DocumentTypeId integer, SerieId integer, Number integer); create table DocumentsBodys (DocumentTypeId integer, SerieId integer, Number integer); insert into DocumentsHeaders values (1, 2, 3);");
            var sqlite = (SqliteDA)db.Connection();
            Assert.True(sqlite.DocumentAlreadyExistsInDatabase(1, 2, 3, "DocumentsHeaders"));
            Assert.False(sqlite.DocumentAlreadyExistsInDatabase(1, 2, 4, "DocumentsHeaders"));
        }

        [Fact]
        public void AnswersTableAndIndexExists()
        {
            DbUniversal db = Open();
            Assert.True(db.TableExists("Items"));
            Assert.False(db.TableExists("NoSuchTable"));
            Assert.True(db.IndexExists("Items", "IX_Description"));
            Assert.False(db.IndexExists("Items", "IX_Other"));
        }
    }
}
