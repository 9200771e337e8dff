/*
 * Step for Version201904 that changes nothing. With no access modifier, the class is internal and
 * visible only inside its assembly.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    class MySqlInit201904: DatabaseInitializerBase
    {
        public MySqlInit201904(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201904) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Returns a new empty dictionary rather than ColumnCreationDictionary.
            return new Dictionary<string, string>();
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
