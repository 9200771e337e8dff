/*
 * Schema step for Version201838 that adds AttributeOrder to ItemAttributeMapping and FcpTax to
 * Items, with no SQL text.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201838 : DatabaseInitializerBase
    {
        public MySqlInit201838(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201838) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // AttributeOrder is an int registered with "0" as its last argument. FcpTax is a
            // decimal with precision 18 and scale 6, registered with true and an empty last
            // argument.
            AddDatabaseColumn(new DbInt("ItemAttributeMapping", "AttributeOrder", false, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "FcpTax", 18, 6, true, ""));

            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            return string.Empty; 
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }


    }
}
