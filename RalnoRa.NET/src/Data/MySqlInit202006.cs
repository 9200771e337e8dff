/*
 * Adds the ExternalOrderId column to deliverystatus for DbScriptRunFromVersion.Version202006, with
 * no SQL statements to execute.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit202006 : DatabaseInitializerBase
    {
        public MySqlInit202006( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202006 )
        {
            // Registered in the constructor, so GetColumnCreationDictionary only returns what this
            // call contributed.
            AddDatabaseColumn( new DbVarchar( "deliverystatus", "ExternalOrderId", 50, true ) );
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
