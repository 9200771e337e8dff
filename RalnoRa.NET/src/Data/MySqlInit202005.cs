/*
 * Schema step for DbScriptRunFromVersion.Version202005 with no effect on the schema.
 * GetColumnCreationDictionary returns the inherited dictionary without adding to it, and both
 * command methods return empty strings.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit202005 : DatabaseInitializerBase
    {
        public MySqlInit202005( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202005 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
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
