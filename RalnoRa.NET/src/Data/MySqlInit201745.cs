/*
 * Migration step that only queues columns, three on Users and two on LoadUnloadPlace, with empty
 * table and post-run scripts.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201745 : DatabaseInitializerBase
    {
        public MySqlInit201745(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201746)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Columns for the same table merge into one dictionary value: the three Users clauses
            // end up under the key users, joined by a comma and newline, and the two
            // LoadUnloadPlace clauses under loadunloadplace.
            AddDatabaseColumn(new DbVarchar("Users", "Latitude", 20, true));
            AddDatabaseColumn(new DbVarchar("Users", "Longitude", 20, true));
            AddDatabaseColumn(new DbInt("Users", "DefaultAccountId", false, "0"));
            AddDatabaseColumn(new DbVarchar("LoadUnloadPlace", "Latitude", 20, true));
            AddDatabaseColumn(new DbVarchar("LoadUnloadPlace", "Longitude", 20, true));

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
