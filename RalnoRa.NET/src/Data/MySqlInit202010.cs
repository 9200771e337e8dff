/*
 * Adds three columns to Items and Entities for DbScriptRunFromVersion.Version202010. It also
 * creates QeroContingency, remaps two salesnfce issuetype values and copies five tax codes from
 * items into itemstaxesbrasil. All four statements run as one appended string.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit202010 : DatabaseInitializerBase
    {
        public MySqlInit202010( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202010 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn( new DbBool( "Items", "IgnoreTaxDeduction", false, "0" ) );
            AddDatabaseColumn( new DbBool( "Entities", "QeroSubscriber", false, "0" ) );
            AddDatabaseColumn( new DbInt( "Items", "RestrictedAvailability", false, "0" ) );

            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;

            executeCommands +=
            @"CREATE TABLE IF NOT EXISTS QeroContingency (
                              DocumentGuid          Varchar(50) NOT NULL PRIMARY KEY,
                              ContentRequest        LongText
                         ); ";

            // Each UPDATE touches only its own source value: a row with issuetype 7 ends as 9, and
            // a row with 0 ends as 1. Neither target value is the other's source, so swapping the
            // two statements gives the same result.
            executeCommands +=
            @"UPDATE salesnfce SET issuetype = 9 WHERE issuetype = 7; ";

            executeCommands +=
            @"UPDATE salesnfce SET issuetype = 1 WHERE issuetype = 0; ";

            // The multi-table UPDATE joins on ItemKeyId = KeyId and overwrites five codes with the
            // values from items. itemstaxesbrasil rows with no matching item are left as they
            // were.
            executeCommands +=
            @"UPDATE
                    itemstaxesbrasil,
                    items
                SET
                    itemstaxesbrasil.NcmCode = items.NcmCode,
                    itemstaxesbrasil.NcmRegion = items.NcmRegion,
                    itemstaxesbrasil.CestCode = items.CestCode,
                    itemstaxesbrasil.CofinsOutCode = items.CofinsOutCode,
                    itemstaxesbrasil.PisOutCode = items.PisOutCode
                WHERE
                    itemstaxesbrasil.ItemKeyId = items.KeyId; ";

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            string postExecCommands = string.Empty;

            return postExecCommands;
        }
    }
}
