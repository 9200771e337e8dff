/*
 * Schema step for Version201847 whose only change is an ItemPriceLineId int column on
 * pricetableitems.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201847: DatabaseInitializerBase
    {
        public MySqlInit201847(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201847) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // The last argument is the text "null", not the C# null that varchar registrations in
            // other steps pass.
            AddDatabaseColumn(new DbInt("pricetableitems", "ItemPriceLineId", true, "null"));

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
