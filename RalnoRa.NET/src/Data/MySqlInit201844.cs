/*
 * Schema step for Version201844. It adds SystemArchive to digitalarchive and issuetype to
 * salesnfce, then rebuilds the salesnfce primary key.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201844 : DatabaseInitializerBase
    {
        public MySqlInit201844(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201844) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbBool("digitalarchive", "SystemArchive", false, "0"));
            AddDatabaseColumn(new DbInt("salesnfce", "issuetype", false, "1"));

            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            return string.Empty;
        }

        public override string GetPostExecuteCommands()
        {
            // The key becomes (documentguid, issuetype), so a documentguid may appear once for
            // each issuetype value. The statement has no existence check and is returned on every
            // call.
            return string.Empty +
                   "ALTER TABLE salesnfce DROP PRIMARY KEY, ADD PRIMARY KEY(documentguid, issuetype);";
        }

    }
}
