/*
 * Checks DbUniversal over MySqlDA: parameter binding, nested transactions seen from a second
 * connection, schema lookups and the server check. The constructor gives each test a database with
 * a random name and an Items table, and Dispose drops that database, so no state passes between
 * tests.
 */
using System;
using System.Data;
using System.Data.Common;
using RalnoRa.Data;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// MySqlDA through DbUniversal against the private MariaDB (port in RALNORA_DB_PORT).
    /// Each test works in a database of its own.
    /// </summary>
    public class DataAccessTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;

        public DataAccessTests()
        {
            // The port comes from RALNORA_DB_PORT, or 3306 when it is unset; int.Parse throws on a
            // value that is not a number.
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            _name = "t_data_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "`;");
            _db.ExecuteCommand("create table Items (Id int primary key, Description varchar(50), key IX_Description (Description));");
        }

        public void Dispose()
        {
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        private long Count(DbUniversal db)
        {
            // The lower-case name finds Items because the server runs with
            // lower_case_table_names=1.
            return Convert.ToInt64(db.ExecuteScalarCommand("select count(*) from items;"));
        }

        [Fact]
        public void ParameterisedInsertAndSelect()
        {
            // The quote characters go through the parameter unchanged and come back as written.
            DbParameter[] p = { _db.CreateParameter("@p_id", 7), _db.CreateParameter("@p_descr", "it's \"quoted\"") };
            Assert.Equal(1, _db.ExecuteCommand("insert into items (Id, Description) values (@p_id, @p_descr);", p));

            DataRow row = _db.GetDataRow("select Description from Items where Id = @p_id;", _db.CreateParameter("@p_id", 7));
            Assert.Equal("it's \"quoted\"", row["Description"]);
            Assert.Null(_db.GetDataRow("select Description from Items where Id = @p_id;", _db.CreateParameter("@p_id", 8)));
        }

        [Fact]
        public void NestedTransactionCommitsOnlyAtOutermostLevel()
        {
            // A second connection sees only committed rows, which shows when a commit really
            // reaches the server.
            DbUniversal other = _db.Clone();
            _db.StartTransaction();
            _db.StartTransaction();
            _db.ExecuteCommand("insert into items (Id) values (1);");
            // The inner commit only takes the depth from 2 back to 1. The row is visible on this
            // connection, but not on the other until the outer commit.
            _db.CommitTransaction();
            Assert.Equal(1, Count(_db));
            Assert.Equal(0, Count(other));
            _db.CommitTransaction();
            Assert.False(_db.HasActiveTransactions());
            Assert.Equal(1, Count(other));
            other.Close();
        }

        [Fact]
        public void RollbackInsideNestedTransactionUndoesAll()
        {
            _db.StartTransaction();
            _db.ExecuteCommand("insert into items (Id) values (1);");
            _db.StartTransaction();
            _db.ExecuteCommand("insert into items (Id) values (2);");
            // The inner rollback undoes rows 1 and 2 together, and the outer commit that follows
            // brings neither back.
            _db.RollbackTransaction();
            _db.CommitTransaction();
            Assert.Equal(0, Count(_db));

            // the counter is back at zero: a new transaction commits normally
            _db.StartTransaction();
            _db.ExecuteCommand("insert into items (Id) values (3);");
            _db.CommitTransaction();
            // Counting on a fresh clone requires row 3 to be committed.
            Assert.Equal(1, Count(_db.Clone()));
        }

        [Fact]
        public void AnswersTableAndIndexExists()
        {
            // Table, index and column names are matched whatever their case.
            Assert.True(_db.TableExists("ITEMS"));
            Assert.False(_db.TableExists("NoSuchTable"));
            Assert.True(_db.IndexExists("Items", "ix_description"));
            Assert.False(_db.IndexExists("Items", "IX_Other"));
            Assert.True(_db.ColumnExists("items", "DESCRIPTION"));
        }

        [Fact]
        public void ServerPassesTheCriticalConfigurationCheck()
        {
            // the private MariaDB runs with lower_case_table_names=1 and InnoDB, as the program needs
            MySqlDA da = (MySqlDA)_db.Connection();
            // The test passes as long as this check throws nothing.
            da.MySqlConfigurationCriticalCheck();
        }
    }
}
