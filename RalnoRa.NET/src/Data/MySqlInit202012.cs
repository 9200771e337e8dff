/*
 * Registers four columns for DbScriptRunFromVersion.Version202012: availability fields on Items
 * and itemsgroups, and ProductionDeviation on ProductionOrder. No SQL runs.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit202012 : DatabaseInitializerBase
    {
        public MySqlInit202012(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version202012)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbDateTime("Items", "UnavailableUntil", true, ""));
            // AvailableOnline is an integer column on Items but a boolean column on itemsgroups,
            // both with default "0".
            AddDatabaseColumn(new DbInt("Items", "AvailableOnline", false, "0"));
            AddDatabaseColumn(new DbBool("itemsgroups", "AvailableOnline", false, "0"));
            AddDatabaseColumn(new DbDecimal("ProductionOrder", "ProductionDeviation", 18, 6, false, "0"));

            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            string postExecCommands = string.Empty;

            return postExecCommands;
        }
    }
}
