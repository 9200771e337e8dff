/*
 * Creates the DokPrinters table for DbScriptRunFromVersion.Version201916. It registers no columns,
 * so GetColumnCreationDictionary just returns the inherited dictionary, and it has no post-execute
 * statements.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201916 : DatabaseInitializerBase
    {
        public MySqlInit201916( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version201916 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;
            
            // Id is AUTO_INCREMENT and the primary key, so inserts may omit it and MySQL assigns
            // the next number. TerminalId and DriverId carry no foreign key or index here.
            executeCommands +=
            @"CREATE TABLE IF NOT EXISTS `DokPrinters` (
                              `Id` INT(11) NOT NULL AUTO_INCREMENT,
                              `Description` VARCHAR(100) NOT NULL ,
                              `TerminalId` INT(11) NOT NULL,
                              `DriverId` INT(11) NOT NULL,
                              `Port` VARCHAR(100) NOT NULL,
                            PRIMARY KEY (Id)
                        )
                        CHARACTER SET utf8 COLLATE utf8_general_ci;";

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            string postExecCommands = string.Empty;

            return postExecCommands;
        }
    }
}
