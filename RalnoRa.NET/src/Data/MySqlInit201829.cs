/*
 * Schema step for Version201829 whose only change is an IdNumber VARCHAR(50) column on
 * CustomersContacts. Both SQL methods return empty strings.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201829 : DatabaseInitializerBase
    {
        public MySqlInit201829(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201829) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {

            // The column is registered with true and a null last argument, and it reaches the
            // caller through the returned dictionary.
            AddDatabaseColumn(new DbVarchar("CustomersContacts", "IdNumber", 50, true, null));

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
