using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Commands run at every start, after the structure check: this terminal's working table of board lines,
    /// TmpDocumentsBodys + terminal number, which the board moves and campaigns read, shaped like TmpDocumentsTables.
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
            return "CREATE TABLE IF NOT EXISTS TmpDocumentsBodys" + RalnoRa.Utils.IniFile.Terminal + " LIKE TmpDocumentsTables;";
        }

        public override string GetPostExecuteCommands()
        {
            return "";
        }
    }
}
