/*
 * The step registers no columns and returns empty post-execute SQL. All its work is in the two
 * CREATE TABLE statements that GetExecuteCommands returns joined together.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    /// <summary>
    /// Version 201853 creates TaltaNexSyncLog and MenuAuxiliaryData.
    /// </summary>
    public class MySqlInit201853 : DatabaseInitializerBase
    {
        /// <summary>
        /// Hands the MySqlDA and the Version201853 tag to the base. The class stores nothing
        /// itself.
        /// </summary>
        public MySqlInit201853(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201853) { }

        /// <summary>
        /// Returns ColumnCreationDictionary unchanged, since no column is registered in this step.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return this.ColumnCreationDictionary;
        }

        /// <summary>
        /// TaltaNexSyncLog.Id is neither AUTO_INCREMENT nor a key, so inserts must supply it and
        /// repeated Ids are allowed. The version columns default to 0.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // Four secondary indexes let TaltaNexSyncLog be searched by Id, Timestamp, Terminal or
            // LogLevel. MenuAuxiliaryData is keyed by Guid and leaves its two price columns and
            // TableId nullable, with the prices defaulting to 0. Backquoted names keep words such
            // as Timestamp read as identifiers. IF NOT EXISTS on both statements leaves existing
            // tables as they are on a rerun.
            return string.Empty +
                   @"CREATE TABLE IF NOT EXISTS TaltaNexSyncLog
                        (
                            `Id`                      INT(11)         NOT NULL,
                            `Timestamp`               DATETIME        NOT NULL,
                            `LogLevel`                VARCHAR(20)     NOT NULL,
                            `Terminal`                INT(11)         NOT NULL DEFAULT 0,
                            `DBVersion`               DECIMAL(18, 6)  NOT NULL DEFAULT 0.000000,
                            `SyncVersion`             DECIMAL(18, 6)  NOT NULL DEFAULT 0.000000,
                            `Message`                 VARCHAR(255)    NOT NULL,
                            INDEX `IdX` (`Id`),
                            INDEX `TimestampX` (`Timestamp`),
                            INDEX `TerminalX` (`Terminal`),
                            INDEX `LogLevelX` (`LogLevel`)
                        ); " +
                    @"CREATE TABLE IF NOT EXISTS MenuAuxiliaryData (
                            Guid             VARCHAR (50)    NOT NULL,
                            NetPrice         DECIMAL (18, 6) DEFAULT 0,
                            TaxIncludedPrice DECIMAL (18, 6) DEFAULT 0,
                            TableId          INTEGER,
                            PRIMARY KEY (Guid)
                        );";
        }

        /// <summary>
        /// Empty, so this step has no follow-up SQL.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
