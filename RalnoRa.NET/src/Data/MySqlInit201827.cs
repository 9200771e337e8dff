/*
 * Step for DbScriptRunFromVersion.Version201827 that changes nothing. It returns
 * ColumnCreationDictionary without adding to it, and it returns empty execute and post-execute
 * SQL.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201827 : DatabaseInitializerBase
    {
        public MySqlInit201827(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201827) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            return string.Empty ;
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
