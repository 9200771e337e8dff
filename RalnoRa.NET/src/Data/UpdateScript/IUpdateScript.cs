/*
 * Internal update step with a Version number and separate MySQL and SQLite methods.
 */
namespace RalnoRa.Data.UpdateScript
{
    interface IUpdateScript
    {
        int Version { get; }
        void ExecuteMySQL(MySqlDA mySqlDA);
        void ExecuteSQLite(SqliteDA sqliteDA);
    }
}
