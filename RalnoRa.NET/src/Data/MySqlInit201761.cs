/*
 * Migration step whose only change is queuing AskPrice on ItemAttributeMapping, the table
 * MySqlInit201750 creates; its table and post-run scripts are empty.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201761 : DatabaseInitializerBase
    {
        public MySqlInit201761(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201761)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Nothing is queued when the column already exists.
            AddDatabaseColumn(new DbBool("ItemAttributeMapping", "AskPrice", true, ""));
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
