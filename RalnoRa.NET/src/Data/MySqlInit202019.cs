/*
 * Registers a LongText ExternalReferences column on ItemAttribute and on ItemAttributeValue for
 * DbScriptRunFromVersion.Version202019, matching the two columns of the 202018 step. No SQL runs
 * before or after.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit202019 : DatabaseInitializerBase
    {
        public MySqlInit202019( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202019 )
        {

        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Both definitions differ only in the table name.
            AddDatabaseColumn( new DbLongText( "ItemAttribute", "ExternalReferences", true, "" ) );
            AddDatabaseColumn( new DbLongText( "ItemAttributeValue", "ExternalReferences", true, "" ) );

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
