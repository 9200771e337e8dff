/*
 * Schema step for Version201848 whose only change is an int decimalPlaces column on
 * xconfigitemsunits, registered with "-1" as its last argument. Both SQL methods return empty
 * strings.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201848 : DatabaseInitializerBase
    {
        public MySqlInit201848(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201848) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbInt("xconfigitemsunits", "decimalPlaces", false, "-1"));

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
