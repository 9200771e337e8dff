using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Views, recreated after every structure check (InitializeDatabase drops them all first). The program's SQL reads no view that it does not create itself: the disco session views are made by DiscoSessionManager, so there is none to create here.
    /// </summary>
    public class MySqlInitViews : DatabaseInitializerBase
    {
        public MySqlInitViews(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202402) { }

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
