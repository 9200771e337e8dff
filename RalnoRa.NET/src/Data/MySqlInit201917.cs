/*
 * Schema step for DbScriptRunFromVersion.Version201917 that changes nothing: it adds no columns,
 * has no execute script and returns an empty post-execute string.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201917 : DatabaseInitializerBase
    {

        private MySqlDA _db;
        public MySqlInit201917( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version201917 )
        {
            _db = db;
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Returns null, whereas the other steps return an empty string when they have nothing to
        /// run.
        /// </summary>
        public override string GetExecuteCommands()
        {
            return null;
        }

        public override string GetPostExecuteCommands()
        {
            string postExecCommands = string.Empty;
            
            return postExecCommands;
        }
    }
}
