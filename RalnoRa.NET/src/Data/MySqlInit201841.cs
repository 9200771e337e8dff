/*
 * Schema step for Version201841 whose only change is an int DocumentOrder column on
 * XConfigDocumentsTypes, registered with "0" as its last argument. Both SQL methods return empty
 * strings.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201841 : DatabaseInitializerBase
    {
        public MySqlInit201841(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201841) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbInt("XConfigDocumentsTypes", "DocumentOrder", false, "0"));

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
