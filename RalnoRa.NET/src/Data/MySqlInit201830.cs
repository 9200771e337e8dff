/*
 * Schema step for Version201830 that only creates the MBReferences table. Later steps in this
 * series add columns and indexes to it.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201830 : DatabaseInitializerBase
    {
        public MySqlInit201830(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201830) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // Guid is the primary key, and every column is NOT NULL with no default, so an insert
            // must supply all five values. IF NOT EXISTS keeps a rerun from failing on an existing
            // table.
            return @"
                        CREATE TABLE IF NOT EXISTS MBReferences
                        (
                            Guid                VARCHAR(50)     NOT NULL PRIMARY KEY,
                            Entity              INTEGER         NOT NULL,
                            Reference           INTEGER         NOT NULL,
                            Amount              DECIMAL(18, 6)  NOT NULL,
                            CreateDate          DATETIME        NOT NULL
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }



    }
}
