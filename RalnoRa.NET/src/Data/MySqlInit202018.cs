/*
 * Registers a LongText ExternalReferences column on DigitalArchive and on itemsextrafields for
 * DbScriptRunFromVersion.Version202018. Both command methods return empty strings, so these
 * registrations are the whole step.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit202018 : DatabaseInitializerBase
    {
        public MySqlInit202018( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202018 )
        {

        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Both calls pass the same arguments apart from the table name.
            AddDatabaseColumn( new DbLongText( "DigitalArchive", "ExternalReferences", true, "" ) );
            AddDatabaseColumn( new DbLongText( "itemsextrafields", "ExternalReferences", true, "" ) );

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
