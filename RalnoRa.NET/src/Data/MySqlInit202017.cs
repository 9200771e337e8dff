/*
 * Adds a Type column to ItemDescription for DbScriptRunFromVersion.Version202017 and rebuilds its
 * primary key to include it.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit202017 : DatabaseInitializerBase
    {
        public MySqlInit202017( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202017 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn( new DbInt( "ItemDescription", "Type", false, "0" ) );
            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            // The new key names Type, so it depends on the column registered above existing when
            // this runs. Once rebuilt, an item may hold one row per IsoCode and Type instead of
            // one per IsoCode.
            string postCommands = "ALTER TABLE ItemDescription DROP Primary Key, ADD Primary Key(KeyId, IsoCode, Type);";

            return postCommands;
        }
    }
}
