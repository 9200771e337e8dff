using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Commands run at every start, after the structure check. None is needed beyond what the structure steps and the standard data do, so GetExecuteCommands gives null, which InitializeDatabase skips.
    /// </summary>
    public class MySqlInitRunAlways : DatabaseInitializerBase
    {
        public MySqlInitRunAlways(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202402) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            return null;
        }

        public override string GetPostExecuteCommands()
        {
            return "";
        }
    }
}
