/*
 * Registers Inactive and SyncGuid columns on PriceTables and ItemsGroups for
 * DbScriptRunFromVersion.Version201920, with no SQL to execute or post-execute.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit201920 : DatabaseInitializerBase
    {
        public MySqlInit201920( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version201920 )
        {
            // These calls sit in the constructor, which C# runs after the base constructor. The
            // definitions are therefore passed to AddDatabaseColumn once per instance, and
            // GetColumnCreationDictionary adds nothing further.
            AddDatabaseColumn( new DbBool( "PriceTables", "Inactive", false, "0" ) );
            AddDatabaseColumn( new DbVarchar( "PriceTables", "SyncGuid", 50, true ) );

            AddDatabaseColumn( new DbBool( "ItemsGroups", "Inactive", false, "0" ) );
            AddDatabaseColumn( new DbVarchar( "ItemsGroups", "SyncGuid", 50, true ) );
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
