/*
 * Gives the rest of the program one handle on a database of either kind: the constructor picks the
 * data access layer once, and every later call is passed to it unchanged. The connection settings
 * are kept in fields so Clone can build a second, independent handle with the same settings. A
 * handle from the constructor is not open, so Open must be called before commands run, while Clone
 * opens its copy itself. Other parts of this partial class reach the same layer through
 * _connection and choose their path by its concrete type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Handle on one database, whatever its kind: it holds the ISqlDA chosen by the database type
    /// (1 = MySqlDA, 2 = SqliteDA) and forwards every call to it.
    /// </summary>
    public partial class DbUniversal
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so every member of this handle works on
        /// the same layer, with its connection and its transaction state.
        /// </summary>
        private readonly ISqlDA _connection;
        private readonly int _dbType;
        private readonly string _user;
        private readonly string _password;
        private readonly string _database;
        private readonly string _server;
        private readonly int _port;
        private readonly string _extraOptions;
        /// <summary>
        /// Given only to MySqlDA and carried on to clones; SqliteDA is built without it.
        /// </summary>
        private readonly string _pool;

        /// <param name="dbType">1 = MySQL/MariaDB, 2 = SQLite</param>
        /// <param name="database">database name; for SQLite the file name under Constant.PathDatabase, or a path</param>
        /// <param name="extraOptions">appended to the MySQL connection string</param>
        /// <param name="pool">pooling part of the MySQL connection string</param>
        public DbUniversal(int dbType, string user, string password, string database, string server, int port, string extraOptions, string pool)
        {
            // The fields are filled before the switch, so an unknown type still throws after them,
            // and the exception reaches the caller instead of a handle.
            _dbType = dbType;
            _user = user;
            _password = password;
            _database = database;
            _server = server;
            _port = port;
            _extraOptions = extraOptions;
            _pool = pool;

            // For example, dbType 2 with database "pos.db" builds a SqliteDA from the name and
            // extraOptions alone; user, password, server, port and pool are kept for Clone but not
            // passed to it.
            switch (dbType)
            {
                case 1:
                    _connection = new MySqlDA(user, password, database, server, port, extraOptions, pool);
                    break;
                case 2:
                    _connection = new SqliteDA(database, extraOptions);
                    break;
                default:
                    // Any value other than 1 or 2, including 0, throws here, so no handle ever
                    // exists without a layer.
                    throw new NotSupportedException("Unknown database type " + dbType);
            }
        }

        /// <summary>1 = MySQL/MariaDB, 2 = SQLite.</summary>
        public int DbType
        {
            get { return _dbType; }
        }

        public string Database
        {
            get { return _database; }
        }

        /// <summary>The data access layer behind this handle.</summary>
        public ISqlDA Connection()
        {
            // Returns the same object as GetUnderlyingConnection, so work done directly on it
            // shares this handle's connection and transactions.
            return _connection;
        }

        /// <summary>The data access layer behind this handle, for callers that keep it apart (DbWrapper).</summary>
        public ISqlDA GetUnderlyingConnection()
        {
            return _connection;
        }

        /// <summary>
        /// A new handle on the same database with its own connection and transactions, for use on
        /// another thread.
        /// </summary>
        public DbUniversal Clone()
        {
            // Passes the stored settings rather than the live layer, so the clone gets a layer of
            // its own and does not join a transaction open on this handle.
            DbUniversal clone = new DbUniversal(_dbType, _user, _password, _database, _server, _port, _extraOptions, _pool);
            // Opened here, unlike a handle from the constructor, so the caller can use it at once
            // and owns closing it.
            clone.Open();
            return clone;
        }

        public void Open()
        {
            _connection.Open();
        }

        public void Close()
        {
            _connection.Close();
        }

        public IDbConnection CurrentConnection()
        {
            return _connection.CurrentConnection();
        }

        public bool HasActiveTransactions()
        {
            // The same check DbContexts makes on a layer before closing it, to roll back work
            // still open.
            return _connection.HasActiveTransactions();
        }

        #region Transactions
        /// <summary>Nested: only the outermost Start/Commit pair begins and commits.</summary>
        public void StartTransaction()
        {
            _connection.StartTransaction();
        }

        public void CommitTransaction()
        {
            _connection.CommitTransaction();
        }

        /// <summary>Rolls back the whole transaction, whatever the nesting level.</summary>
        public void RollbackTransaction()
        {
            _connection.RollbackTransaction();
        }
        #endregion

        #region Commands
        public DbParameter CreateParameter(string parameterName, object parameterValue)
        {
            // Built by the layer behind this handle, so pass the result to a command on this same
            // handle, as DeliveryProvider does.
            return _connection.CreateParameter(parameterName, parameterValue);
        }

        public int ExecuteCommand(string sqlCommandText)
        {
            return _connection.ExecuteCommand(sqlCommandText);
        }

        public int ExecuteCommand(string sqlCommandText, params IDbDataParameter[] parameters)
        {
            return _connection.ExecuteCommand(sqlCommandText, parameters);
        }

        public object ExecuteScalarCommand(string sqlCommandText)
        {
            return _connection.ExecuteScalarCommand(sqlCommandText);
        }

        public object ExecuteScalarCommand(string sqlCommandText, params IDbDataParameter[] parameters)
        {
            return _connection.ExecuteScalarCommand(sqlCommandText, parameters);
        }

        public DataTable GetDataTable(string sqlCommandText)
        {
            return _connection.GetDataTable(sqlCommandText);
        }

        public DataTable GetDataTable(string sqlCommandText, params IDbDataParameter[] parameters)
        {
            return _connection.GetDataTable(sqlCommandText, parameters);
        }

        public DataRow GetDataRow(string sqlCommandText)
        {
            return _connection.GetDataRow(sqlCommandText);
        }

        public DataRow GetDataRow(string sqlCommandText, params IDbDataParameter[] parameters)
        {
            return _connection.GetDataRow(sqlCommandText, parameters);
        }

        public DataSet GetDataSet(string sqlCommandText)
        {
            return _connection.GetDataSet(sqlCommandText);
        }

        public DataSet GetDataSet(string sqlCommandText, params IDbDataParameter[] parameters)
        {
            return _connection.GetDataSet(sqlCommandText, parameters);
        }

        /// <summary>The caller must close the reader.</summary>
        public DbDataReader GetDataReader(string sqlCommandText)
        {
            return _connection.GetDataReader(sqlCommandText);
        }

        public DbDataReader GetDataReader(string sqlCommandText, params IDbDataParameter[] parameters)
        {
            // Nothing here closes the reader either; the caller owns it, as with the overload
            // above.
            return _connection.GetDataReader(sqlCommandText, parameters);
        }
        #endregion

        #region Structure
        /// <summary>
        /// The layer answers in terms of its own database kind; with these checks a caller can test
        /// for a table or column before using it, as GetOrdinalIfExists does for a reader's
        /// columns.
        /// </summary>
        public bool ColumnExists(string tableName, string columnName)
        {
            return _connection.ColumnExists(tableName, columnName);
        }

        public bool TableExists(string tableName)
        {
            return _connection.TableExists(tableName);
        }

        public bool ViewExists(string viewName)
        {
            return _connection.ViewExists(viewName);
        }

        public bool IndexExists(string tableName, string indexName)
        {
            return _connection.IndexExists(tableName, indexName);
        }

        public List<string> GetTableColumns(string tableName)
        {
            return _connection.GetTableColumns(tableName);
        }
        #endregion
    }
}
