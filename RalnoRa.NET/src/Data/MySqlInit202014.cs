/*
 * Registers four columns for DbScriptRunFromVersion.Version202014: 255-character text columns on
 * DeliveryStatus and DocumentsReferences, and OnDigitalMenu on Items and ItemsGroups. The command
 * methods return empty strings.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit202014 : DatabaseInitializerBase
    {
        public MySqlInit202014( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202014 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn( new DbVarchar( "DeliveryStatus", "ExtenderType", 255, true ) );
            AddDatabaseColumn( new DbVarchar( "DocumentsReferences", "Tag", 255, true ) );
            // OnDigitalMenu follows the same split as the availability columns: an integer on
            // Items and a boolean on ItemsGroups, both defaulting to "0".
            AddDatabaseColumn( new DbInt( "Items", "OnDigitalMenu", false, "0" ) );
            AddDatabaseColumn( new DbBool( "ItemsGroups", "OnDigitalMenu", false, "0" ) );

            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;
            
            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            string postCommands = string.Empty;

            return postCommands;
        }
    }
}
