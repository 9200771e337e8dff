using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace RalnoRa.Data
{
    /// <summary>
    /// Interfaz de clases de acceso a datos: the part shared by MySqlDA (DatabaseType 1) and
    /// SqliteDA (DatabaseType 2).
    /// </summary>
    public partial interface ISqlDA
    {
        /// <summary>1 = MySQL/MariaDB, 2 = SQLite.</summary>
        int DatabaseType { get; }
        string UserName { get; set; }
        string Password { get; set; }
        string Database { get; set; }
        string Server { get; set; }
        int Port { get; set; }
        string ExtraOptions { get; set; }

        void Open();
        void Close();
        /// <summary>A new unopened connection owned by the caller.</summary>
        IDbConnection GetNew();
        /// <summary>Inside a transaction its connection (not to be closed by the caller); otherwise a new unopened one.</summary>
        IDbConnection CurrentConnection();

        bool HasActiveTransactions();
        void StartTransaction();
        void CommitTransaction();
        void RollbackTransaction();

        DbParameter CreateParameter(string parameterName, object parameterValue);
        int ExecuteCommand(string sqlCommandText);
        int ExecuteCommand(string sqlCommandText, IDbDataParameter[] parameters);
        object ExecuteScalarCommand(string sqlCommandText);
        object ExecuteScalarCommand(string sqlCommandText, IDbDataParameter[] parameters);
        DataTable GetDataTable(string sqlCommandText);
        DataTable GetDataTable(string sqlCommandText, IDbDataParameter[] parameters);
        DataRow GetDataRow(string sqlCommandText);
        DataRow GetDataRow(string sqlCommandText, IDbDataParameter[] parameters);
        DataSet GetDataSet(string sqlCommandText);
        DataSet GetDataSet(string sqlCommandText, IDbDataParameter[] parameters);
        DbDataReader GetDataReader(string sqlCommandText);
        DbDataReader GetDataReader(string sqlCommandText, IDbDataParameter[] parameters);

        bool ColumnExists(string tableName, string columnName);
        bool TableExists(string tableName);
        bool ViewExists(string viewName);
        bool IndexExists(string tableName, string indexName);
        List<string> GetTableColumns(string tableName);
    }
}
