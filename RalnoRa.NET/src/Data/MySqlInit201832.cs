/*
 * Step for DbScriptRunFromVersion.Version201832 that changes nothing. It returns
 * ColumnCreationDictionary untouched, and it returns empty strings for both the execute and the
 * post-execute SQL.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201832 : DatabaseInitializerBase
    {
        public MySqlInit201832(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201832) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            return string.Empty;
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }


    }
}
