/*
 * Adds the AllowMultiSelection column, defaulting to "0", to DeliveryConfig for
 * DbScriptRunFromVersion.Version202015. GetExecuteCommands and GetPostExecuteCommands both return
 * empty strings, so the column registration is the step's only effect.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit202015 : DatabaseInitializerBase
    {
        public MySqlInit202015( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202015 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn( new DbBool( "DeliveryConfig", "AllowMultiSelection", false, "0" ) );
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
