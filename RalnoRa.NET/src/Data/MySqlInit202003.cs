/*
 * Creates the Notifications table for DbScriptRunFromVersion.Version202003 and registers no
 * columns or post-execute statements.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit202003 : DatabaseInitializerBase
    {
        public MySqlInit202003( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202003 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;

            // Guid is the primary key, and all other columns are required: TargetTypeId and
            // TargetValue are integers, DataType is a VARCHAR(1000) string and Data is a TEXT
            // column. IF NOT EXISTS keeps a rerun from failing when the table is already there.
            executeCommands += @"CREATE TABLE IF NOT EXISTS Notifications
                        (
                            Guid                    VARCHAR(50)     NOT NULL    PRIMARY KEY,
                            TargetTypeId            INT(11)         NOT NULL,
                            TargetValue             INT(11)         NOT NULL,
                            DataType                VARCHAR(1000)   NOT NULL,
                            Data                    TEXT            NOT NULL
                        ); ";

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            string postExecCommands = string.Empty;

            return postExecCommands;
        }
    }
}
