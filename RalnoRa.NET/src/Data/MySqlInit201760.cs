/*
 * Migration step that queues no columns and returns one CREATE TABLE IF NOT EXISTS statement for
 * advanceddiscount; it has no post-run commands.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201760 : DatabaseInitializerBase
    {
        public MySqlInit201760(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201760)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Returns the inherited dictionary untouched.
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // Id is a VARCHAR(50) key with no generated value, so inserts supply it; only Active
            // is NOT NULL, defaulting to '0', so every other column may be left NULL. Target is
            // text and Object is longtext.
            return string.Empty +
                    @"CREATE TABLE IF NOT EXISTS advanceddiscount (
                          Id varchar(50) NOT NULL,
                          Active BOOLEAN NOT NULL DEFAULT '0',
                          Description varchar(255) DEFAULT NULL,
                          IncludedTerminals varchar(45) DEFAULT NULL,
                          DiscountOrder int(11) DEFAULT NULL,
                          Cumulative BOOLEAN DEFAULT NULL,
                          StartDate datetime DEFAULT NULL,
                          EndDate datetime DEFAULT NULL,
                          Target text,
                          HasPreCompiledObject BOOLEAN DEFAULT NULL,
                          PreCompiledObjectType varchar(45) DEFAULT NULL,
                          Object longtext,
                          PRIMARY KEY (Id)
                        );";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
