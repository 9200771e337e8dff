/*
 * Migration step whose only change is one column on EmailConfiguration; its table and post-run
 * scripts are empty strings.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201744 : DatabaseInitializerBase
    {
        public MySqlInit201744(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201743)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // If SenderName already exists, nothing is queued and the dictionary is returned
            // unchanged.
            AddDatabaseColumn(new DbVarchar("EmailConfiguration", "SenderName", 100, true));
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
