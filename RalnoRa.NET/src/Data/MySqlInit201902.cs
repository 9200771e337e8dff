/*
 * Schema step for Version201902 that only creates the orderstatus table. No columns are
 * registered, and the post-execute SQL is empty.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201902 : DatabaseInitializerBase
    {
        public MySqlInit201902(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201902) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // The statement is built from plain string pieces with explicit \r\n breaks, which
            // affect only layout. orderstatus numbers rows with an AUTO_INCREMENT Id and only
            // indexes DocBodyGuid, so several status rows may share one DocBodyGuid.
            return string.Empty +
                    "CREATE TABLE IF NOT EXISTS `orderstatus` (\r\n" +
                    "                          `Id` int(11) NOT NULL AUTO_INCREMENT PRIMARY KEY,\r\n" +
                    "                          `DocBodyGuid` varchar(50) NOT NULL,\r\n" +
                    "                          `Status` int(11) NOT NULL DEFAULT 0,\r\n" +
                    "                          `Time` datetime NOT NULL,\r\n" +
                    "                           INDEX `idx_DocBodyGuid` (`DocBodyGuid`)\r\n" +
                    "                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
