/*
 * Schema step for Version201906 that only creates ItemAttributeDetails and registers no columns.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201906: DatabaseInitializerBase
    {
        public MySqlInit201906(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201906) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // A fresh empty dictionary is returned instead of ColumnCreationDictionary, so entries
            // held in that field are not passed on by this step.
            return new Dictionary<string, string>();
        }

        public override string GetExecuteCommands()
        {
            // ItemAttributeDetails is keyed by (DocumentGuid, DetailGuid), which allows one row
            // per document detail. Both attribute code columns may be NULL.
            return string.Empty +
            @"CREATE TABLE IF NOT EXISTS ItemAttributeDetails
                        (
                            DocumentGuid            VARCHAR(50)     NOT NULL,
                            DetailGuid              VARCHAR(50)     NOT NULL,
                            AttributeCode           VARCHAR(100),
                            StockAttributeCode      VARCHAR(100),
                            PRIMARY KEY (DocumentGuid, DetailGuid)
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }


    }
}
