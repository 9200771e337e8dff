/*
 * Creates the TerminalDocDefaultsConfig table for DbScriptRunFromVersion.Version201915, with no
 * added columns and no post-execute statements.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit201915 : DatabaseInitializerBase
    {
        public MySqlInit201915( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version201915 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Returns a fresh empty dictionary rather than the inherited ColumnCreationDictionary,
            // so this step contributes no column definitions.
            return new Dictionary<string, string>();
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;

            // The primary key on (TerminalId, DocId) allows one defaults row per terminal and
            // document pair, while Guid gets a non-unique index. The five id columns default to 0
            // when an insert omits them.
            executeCommands += @"CREATE TABLE IF NOT EXISTS TerminalDocDefaultsConfig
                        (
                            Guid                    VARCHAR(50)     NOT NULL,
                            TerminalId              INT(11)         NOT NULL,
                            DocId                   INT(11)         NOT NULL,
                            SalesmanId              INT(11)         NOT NULL DEFAULT 0,
                            PaymentTypeId           INT(11)         NOT NULL DEFAULT 0,
                            PriceLineId             INT(11)         NOT NULL DEFAULT 0,
                            WarehouseId             INT(11)         NOT NULL DEFAULT 0,
                            SerieId                 INT(11)         NOT NULL DEFAULT 0,
                            INDEX `GuidX` (`Guid`),
                            PRIMARY KEY (TerminalId, DocId)
                        ); ";
            return executeCommands;
        }
        public override string GetPostExecuteCommands()
        {
            string postCommands = string.Empty;

            return postCommands;
        }
    }
}
