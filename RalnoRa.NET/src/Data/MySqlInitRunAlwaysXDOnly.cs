using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Commands run at every start of the programs other than POS and store operations, before MySqlInitRunAlways. None is needed.
    /// </summary>
    public class MySqlInitRunAlwaysXDOnly : DatabaseInitializerBase
    {
        public MySqlInitRunAlwaysXDOnly(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202402) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            return "";
        }

        public override string GetPostExecuteCommands()
        {
            return "";
        }
    }
}
