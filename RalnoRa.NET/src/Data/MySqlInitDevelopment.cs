using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Structure commands under development. When RunAlways is true, InitializeDatabase runs the
    /// structure check at every start with this step at its end; released builds leave it false
    /// and have no commands here.
    /// </summary>
    public class MySqlInitDevelopment : DatabaseInitializerBase
    {
        public static bool RunAlways = false;

        public MySqlInitDevelopment(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202402) { }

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
