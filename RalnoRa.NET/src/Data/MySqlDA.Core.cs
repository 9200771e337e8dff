using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using MySqlConnector;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// 	Database Abstraction Layer for MySQL/MariaDB (MySqlConnector): connection, commands,
    /// 	queries, nested transactions and structure checks. The other MySqlDA pieces build on these.
    /// </summary>
    public partial class MySqlDA : ISqlDA
    {
        private MySqlConnection _connection;
        private string _userName;
        private string _password;
        private string _database;
        private string _server;
        private int _port;
        private string _extraOptions;
        private string _pool;
        private bool _databaseExists;
        private MySqlTransaction _transaction;
        private int _transactionCounter;
        private readonly object transactionLock = new object();

        #region Constructor
        /// <param name="pool">pooling part of the connection string (IniFile.DbPool), may be empty</param>
        public MySqlDA(string userName, string password, string database, string server, int port, string extraOptions, string pool)
        {
            _userName = userName;
            _password = password;
            _database = database;
            _server = server;
            _port = port;
            _extraOptions = extraOptions;
            _pool = pool;
            _connection = new MySqlConnection(BuildConnectionString(false));
        }
        #endregion

        #region Properties
        public int DatabaseType
        {
            get
            {
                // Fixed identifier this layer reports for its database kind.
                return 1;
            }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string Database
        {
            get { return _database; }
            set { _database = value; _databaseExists = false; }
        }

        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public string ExtraOptions
        {
            get { return _extraOptions; }
            set { _extraOptions = value; }
        }
        #endregion

        #region Connection
        /// <summary>
        /// Fills Constant.MySQLConnectionString and adds the timeouts from IniFile as they are now
        /// (0 = no limit), so a connection opened after they change uses the new values. The database
        /// is named only when asked, so a server-level connection can create it first.
        /// IgnoreCommandTransaction lets callers run their own commands (Dapper, table adapters) on
        /// the connection of the open transaction.
        /// </summary>
        private string BuildConnectionString(bool withDatabase)
        {
            string cs = Constant.MySQLConnectionString
                .Replace("<<SERVER>>", _server ?? "")
                .Replace("<<PORT>>", _port.ToString())
                .Replace("<<USERNAME>>", _userName ?? "")
                .Replace("<<PASSWORD>>", _password ?? "")
                .Replace("<<DBPOOL>>", _pool ?? "")
                .Replace("<<EXTRAOPTIONS>>", _extraOptions ?? "");
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(cs);
            builder.DefaultCommandTimeout = (uint)Math.Max(0, IniFile.DbCommandTimeout);
            builder.ConnectionLifeTime = (uint)Math.Max(0, IniFile.DbConnectionLifetime);
            builder.IgnoreCommandTransaction = true;
            if (withDatabase && !string.IsNullOrEmpty(_database))
                builder.Database = _database;
            return builder.ConnectionString;
        }

        /// <summary>
        /// True once the database exists on the server; until then connections are server-level.
        /// </summary>
        private bool IsDatabaseCreated()
        {
            if (!_databaseExists && !string.IsNullOrEmpty(_database))
                _databaseExists = DatabaseExists(_database);
            return _databaseExists;
        }

        /// <summary>Returns true if the database exists in the server.</summary>
        public bool DatabaseExists(string databaseName)
        {
            using (MySqlConnection conn = new MySqlConnection(BuildConnectionString(false)))
            {
                conn.Open();
                using (MySqlCommand cmd = new MySqlCommand("select 1 from information_schema.SCHEMATA where schema_name = @p_schema;", conn))
                {
                    cmd.Parameters.AddWithValue("@p_schema", databaseName);
                    return cmd.ExecuteScalar() != null;
                }
            }
        }

        /// <summary>A new, unopened connection; the caller owns it.</summary>
        public IDbConnection GetNew()
        {
            return new MySqlConnection(BuildConnectionString(IsDatabaseCreated()));
        }

        /// <summary>
        /// Opens this layer's own connection (a fresh one on every call), on the database once it
        /// exists.
        /// </summary>
        public void Open()
        {
            try
            {
                _connection = (MySqlConnection)GetNew();
                _connection.Open();
            }
            catch (Exception e)
            {
                Log.Write(e);
                Log.Write("Failed to open connection to " + _server + ":" + _port + " database " + _database);
                throw;
            }
        }

        public void Close()
        {
            try
            {
                if (_connection != null)
                    _connection.Close();
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw;
            }
        }

        /// <summary>
        /// Outside a transaction each call returns a new, unopened connection that the caller owns
        /// and must dispose; inside one it returns the shared transaction connection, which the
        /// caller must not close.
        /// </summary>
        public IDbConnection CurrentConnection()
        {
            MySqlTransaction transaction = _transaction;
            if (transaction == null)
                return GetNew();
            return transaction.Connection;
        }
        #endregion

        #region Transaction
        public bool HasActiveTransactions()
        {
            return (this._transaction != null);
        }

        /// <summary>
        /// Nested: only the outermost call begins a transaction; inner calls count.
        /// </summary>
        public void StartTransaction()
        {
            lock (transactionLock)
            {
                this._transactionCounter = this._transactionCounter + 1;

                if (_transactionCounter == 1)
                {
                    if (_connection == null || _connection.State != ConnectionState.Open)
                    {
                        this.Open();
                    }
                    else if (string.IsNullOrEmpty(_connection.Database) && IsDatabaseCreated())
                    {
                        // opened at server level before the database was created
                        _connection.ChangeDatabase(_database);
                    }
                    this._transaction = this._connection.BeginTransaction();
                }
            }
        }

        /// <summary>
        /// Only the commit that matches the outermost StartTransaction commits; inner ones count down.
        /// </summary>
        public void CommitTransaction()
        {
            lock (transactionLock)
            {
                if (_transaction != null && _transactionCounter == 1)
                {
                    this._transactionCounter = 0;
                    this._transaction.Commit();
                    this._transaction = null;
                }
                else if (_transactionCounter > 0)
                {
                    this._transactionCounter = this._transactionCounter - 1;
                }
            }
        }

        /// <summary>
        /// Rolls back the whole transaction at any nesting level; the commits of the outer levels
        /// that follow do nothing.
        /// </summary>
        public void RollbackTransaction()
        {
            lock (transactionLock)
            {
                try
                {
                    if (_transaction != null)
                    {
                        this._transaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                finally
                {
                    this._transactionCounter = 0;
                    this._transaction = null;
                }
            }
        }
        #endregion

        #region Execution Methods
        /// <summary>
        /// Runs the action with a command on the transaction's connection when one is open, or on a
        /// new connection that is closed afterwards. Errors are logged with the SQL and rethrown.
        /// </summary>
        private T Run<T>(string sqlCommandText, IDbDataParameter[] parameters, Func<MySqlCommand, T> action)
        {
            MySqlTransaction transaction = _transaction;
            MySqlConnection conn = null;
            try
            {
                MySqlCommand cmd;
                if (transaction != null)
                {
                    cmd = new MySqlCommand(sqlCommandText, transaction.Connection, transaction);
                }
                else
                {
                    conn = (MySqlConnection)GetNew();
                    conn.Open();
                    cmd = new MySqlCommand(sqlCommandText, conn);
                }
                if (parameters != null)
                {
                    foreach (IDbDataParameter p in parameters)
                    {
                        if (p != null)
                            cmd.Parameters.Add(p);
                    }
                }
                try
                {
                    return action(cmd);
                }
                finally
                {
                    // a parameter can belong to one command only; callers reuse their arrays
                    cmd.Parameters.Clear();
                }
            }
            catch (Exception error)
            {
                Log.Write(error);
                Log.Write(sqlCommandText);
                throw;
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }

        public object ExecuteScalarCommand(string sqlCommandText)
        {
            return this.ExecuteScalarCommand(sqlCommandText, null);
        }

        /// <summary>First column of the first row, or null when there is no row.</summary>
        public object ExecuteScalarCommand(string sqlCommandText, IDbDataParameter[] parameters)
        {
            return Run(sqlCommandText, parameters, cmd => cmd.ExecuteScalar());
        }

        public int ExecuteCommand(string sqlCommandText)
        {
            return this.ExecuteCommand(sqlCommandText, null);
        }

        /// <summary>Runs one or more statements and returns the rows affected.</summary>
        public int ExecuteCommand(string sqlCommandText, IDbDataParameter[] parameters)
        {
            return Run(sqlCommandText, parameters, cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>A Guid is bound as its string form; every other value as it is.</summary>
        public DbParameter CreateParameter(string parameterName, object parameterValue)
        {
            if (parameterValue != null && parameterValue.GetType().Equals(typeof(Guid)))
            {
                return new MySqlParameter(parameterName, parameterValue.ToString());
            }
            return new MySqlParameter(parameterName, parameterValue);
        }
        #endregion

        #region Data Retrieval
        public DataSet GetDataSet(string sqlCommandText)
        {
            return GetDataSet(sqlCommandText, null);
        }

        /// <summary>Every result set of the command, disconnected.</summary>
        public DataSet GetDataSet(string sqlCommandText, IDbDataParameter[] parameters)
        {
            return Run(sqlCommandText, parameters, cmd =>
            {
                DataSet data = new DataSet();
                using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                {
                    da.Fill(data);
                }
                return data;
            });
        }

        public DataTable GetDataTable(string sqlCommandText)
        {
            return GetDataTable(sqlCommandText, null);
        }

        /// <summary>The first result table, or null when the command produced none.</summary>
        public DataTable GetDataTable(string sqlCommandText, IDbDataParameter[] parameters)
        {
            DataSet data = GetDataSet(sqlCommandText, parameters);
            return data.Tables.Count > 0 ? data.Tables[0] : null;
        }

        public DataRow GetDataRow(string sqlCommandText)
        {
            return GetDataRow(sqlCommandText, null);
        }

        /// <summary>The first row of the first result, or null when there is none.</summary>
        public DataRow GetDataRow(string sqlCommandText, params IDbDataParameter[] parameters)
        {
            DataTable dt = GetDataTable(sqlCommandText, parameters);
            return (dt != null && dt.Rows.Count > 0) ? dt.Rows[0] : null;
        }

        public DbDataReader GetDataReader(string sqlCommandText)
        {
            return this.GetDataReader(sqlCommandText, null);
        }

        /// <summary>
        /// The caller must close the reader. Outside a transaction, closing it also closes the
        /// connection opened here; inside one, the shared connection stays open.
        /// </summary>
        public DbDataReader GetDataReader(string sqlCommandText, IDbDataParameter[] parameters)
        {
            MySqlTransaction transaction = _transaction;
            MySqlConnection conn = null;
            try
            {
                MySqlCommand cmd;
                if (transaction != null)
                {
                    cmd = new MySqlCommand(sqlCommandText, transaction.Connection, transaction);
                }
                else
                {
                    conn = (MySqlConnection)GetNew();
                    conn.Open();
                    cmd = new MySqlCommand(sqlCommandText, conn);
                }
                if (parameters != null)
                {
                    foreach (IDbDataParameter p in parameters)
                    {
                        if (p != null)
                            cmd.Parameters.Add(p);
                    }
                }
                return transaction == null ? cmd.ExecuteReader(CommandBehavior.CloseConnection) : cmd.ExecuteReader();
            }
            catch (Exception ex)
            {
                if (conn != null)
                    conn.Dispose();
                Log.Write(ex);
                Log.Write(sqlCommandText);
                throw;
            }
        }
        #endregion

        #region Database tools
        // Table names are compared without case: the server runs with lower_case_table_names=1
        // and the code's SQL mixes the case of table names.

        public bool ColumnExists(string tableName, string columnName)
        {
            return Exists(@"select 1 from information_schema.COLUMNS
                where table_schema = database() and lower(table_name) = lower(@p_table) and lower(column_name) = lower(@p_name);",
                tableName, columnName);
        }

        /// <summary>Base tables and views.</summary>
        public bool TableExists(string tableName)
        {
            return Exists(@"select 1 from information_schema.TABLES
                where table_schema = database() and lower(table_name) = lower(@p_table);",
                tableName, null);
        }

        public bool ViewExists(string viewName)
        {
            return Exists(@"select 1 from information_schema.VIEWS
                where table_schema = database() and lower(table_name) = lower(@p_table);",
                viewName, null);
        }

        /// <summary>True only when the index exists on the given table.</summary>
        public bool IndexExists(string tableName, string indexName)
        {
            return Exists(@"select 1 from information_schema.STATISTICS
                where table_schema = database() and lower(table_name) = lower(@p_table) and lower(index_name) = lower(@p_name) limit 1;",
                tableName, indexName);
        }

        /// <summary>True when the table has a constraint (key, unique, foreign key) of that name.</summary>
        public bool ConstraintExists(string tableName, string constraintName)
        {
            return Exists(@"select 1 from information_schema.TABLE_CONSTRAINTS
                where constraint_schema = database() and lower(table_name) = lower(@p_table) and lower(constraint_name) = lower(@p_name) limit 1;",
                tableName, constraintName);
        }

        /// <summary>Errors are logged and reported as false.</summary>
        private bool Exists(string query, string tableName, string name)
        {
            try
            {
                IDbDataParameter[] parameters = {
                    new MySqlParameter("@p_table", tableName ?? ""),
                    new MySqlParameter("@p_name", name ?? "")
                };
                DataTable dt = GetDataTable(query, parameters);
                return dt != null && dt.Rows.Count > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Column names in table order; null when the query fails.
        /// </summary>
        public List<string> GetTableColumns(string tableName)
        {
            try
            {
                IDbDataParameter[] parameters = { new MySqlParameter("@p_table", tableName ?? "") };
                DataTable dt = GetDataTable(@"select column_name from information_schema.COLUMNS
                    where table_schema = database() and lower(table_name) = lower(@p_table) order by ordinal_position;", parameters);
                if (dt == null)
                    return null;
                List<string> list = new List<string>();
                foreach (DataRow row in dt.Rows)
                    list.Add(row[0].ToString());
                return list;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>Drops every view of the current database.</summary>
        public void DropAllTableViews()
        {
            DataTable dt = GetDataTable("select table_name from information_schema.VIEWS where table_schema = database();");
            if (dt == null)
                return;
            foreach (DataRow row in dt.Rows)
            {
                ExecuteCommand("drop view if exists `" + row[0].ToString().Replace("`", "``") + "`;");
            }
        }

        /// <summary>
        /// Drops every index of the table except the primary key. An index that a foreign key
        /// still needs cannot be dropped; that failure is logged and the index stays.
        /// </summary>
        public void DropAllIndexesFrom(string databaseName, string tableName)
        {
            IDbDataParameter[] parameters = {
                new MySqlParameter("@p_schema", databaseName ?? ""),
                new MySqlParameter("@p_table", tableName ?? "")
            };
            DataTable dt = GetDataTable(@"select distinct index_name from information_schema.STATISTICS
                where table_schema = @p_schema and lower(table_name) = lower(@p_table) and index_name <> 'PRIMARY';", parameters);
            if (dt == null)
                return;
            foreach (DataRow row in dt.Rows)
            {
                try
                {
                    ExecuteCommand("alter table `" + databaseName.Replace("`", "``") + "`.`" + tableName.Replace("`", "``") + "` drop index `" + row[0].ToString().Replace("`", "``") + "`;");
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }
        }
        #endregion
    }
}
