/*
 * Migration step that queues one column on items and returns a single CREATE TABLE IF NOT EXISTS
 * statement for DrawerControl; there are no post-run commands.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201743 : DatabaseInitializerBase
    {
        public MySqlInit201743(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201742)
        {
        }

        /// <summary>
        /// Entries accumulate in the shared ColumnCreationDictionary, so calling this twice before
        /// the column exists queues the same clause twice.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbBool("items", "FixedCostPrice", false, "0"));
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // IF NOT EXISTS leaves an existing DrawerControl table untouched, whatever its column
            // layout.
            return string.Empty +
                    @"CREATE TABLE IF NOT EXISTS DrawerControl
                        (
                            Id              INTEGER         PRIMARY KEY AUTO_INCREMENT,
                            TerminalId      INTEGER         NOT NULL,
                            UserId          INTEGER         NOT NULL,
                            SessionDate     DATETIME        NOT NULL,
                            OsDate          DATETIME        NOT NULL
                        );";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
