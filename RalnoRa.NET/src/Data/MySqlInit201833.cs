/*
 * Step for DbScriptRunFromVersion.Version201833 with no schema effect. No column is registered
 * before ColumnCreationDictionary is returned, and both SQL methods return an empty string.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201833 : DatabaseInitializerBase
    {
        public MySqlInit201833(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201833) { }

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
