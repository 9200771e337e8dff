/*
 * Schema step for Version201903. It adds InitialUserOnly to BoardZones and creates
 * DocumentsBodysExtraInfo, and the post-execute SQL is empty.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201903 : DatabaseInitializerBase
    {
        public MySqlInit201903(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201903) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbBool("BoardZones", "InitialUserOnly", false, "0"));

            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // DocumentsBodysExtraInfo has no primary key. Guid and DocumentGuid are only indexed,
            // so duplicate Guids are accepted, and ExtraCost defaults to 0. IF NOT EXISTS lets the
            // text run again without error.
            return string.Empty +
            @"CREATE TABLE IF NOT EXISTS DocumentsBodysExtraInfo
                        (
                            Guid                    VARCHAR(50)     NOT NULL,
                            DocumentGuid            VARCHAR(50)     NOT NULL,
                            ExtraCost               DECIMAL(18, 6)  NOT NULL DEFAULT 0,
                            INDEX `GuidX` (`Guid`),
                            INDEX `DocumentGuidX` (`DocumentGuid`)
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }


    }
}
