/*
 * Migration step that queues one column on XConfigDocumentsTypes and one on bankaccounts, with no
 * table or post-run scripts.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201747 : DatabaseInitializerBase
    {
        public MySqlInit201747(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201747)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Keys are lower-cased, so this table shares the key xconfigdocumentstypes with any
            // other spelling of its name queued on the same instance.
            AddDatabaseColumn(new DbBool("XConfigDocumentsTypes", "MandatoryExtraReference", false, "0"));
            AddDatabaseColumn(new DbVarchar("bankaccounts", "Holder", 255, false));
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
