/*
 * Migration step whose only change is queuing DefaultSalesmanId on SalesZone; its table and
 * post-run scripts return string.Empty, so nothing else runs.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201748 : DatabaseInitializerBase
    {
        public MySqlInit201748(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201748)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Nothing is queued when the column is already present in the database.
            AddDatabaseColumn(new DbInt("SalesZone", "DefaultSalesmanId", false, "0"));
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
