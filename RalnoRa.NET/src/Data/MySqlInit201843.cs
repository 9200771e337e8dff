/*
 * Schema step for Version201843 whose only change is a boolean PrintOrderOnCloseAccount column on
 * XConfigSaleZonesAreaObjects, registered with "0" as its last argument. Both SQL methods return
 * empty strings.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201843: DatabaseInitializerBase
    {
        public MySqlInit201843(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201843) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "PrintOrderOnCloseAccount", false, "0"));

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
