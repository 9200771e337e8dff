/*
 * Schema step for Version201828. It adds two columns to items and creates the IcBoxEventLog table,
 * and its post-execute SQL is empty.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201828 : DatabaseInitializerBase
    {
        public MySqlInit201828(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201828) { }

        /// <summary>
        /// Each AddDatabaseColumn call registers one column definition before
        /// ColumnCreationDictionary is returned. Both new items columns pass "0" as their last
        /// argument.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            //Item Columns
            AddDatabaseColumn(new DbDecimal("items", "CompositeProductionQuantity", 18, 6, false, "0"));
            AddDatabaseColumn(new DbInt("items", "CompositeProductionDuration", false, "0"));

            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // Id is an AUTO_INCREMENT primary key, so inserts may omit it. Date, AnswerTime and
            // Duration are the only nullable columns. IF NOT EXISTS leaves an existing table
            // untouched on a rerun.
            return @"
                        CREATE TABLE IF NOT EXISTS IcBoxEventLog
                        (
                            Id                  INTEGER NOT NULL AUTO_INCREMENT PRIMARY KEY,
                            Number              VARCHAR(50)     NOT NULL,
                            LineID              VARCHAR(25)     NOT NULL,
                            Date                DATETIME ,
                            AnswerTime          TIME ,
                            Duration            TIME ,
                            ConnectionInfo      INTEGER         NOT NULL,
                            ConnectionType      INTEGER         NOT NULL,
                            OsDate              DATETIME NOT NULL,
                            Terminal            INTEGER         NOT NULL
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }

    }
}
