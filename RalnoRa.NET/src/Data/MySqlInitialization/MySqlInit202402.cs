/*
 * Defines the schema changes for database version 202402: two integer columns on scheduledtasks,
 * two dropped views, and two tables created only when absent. Column definitions build up in
 * ColumnCreationDictionary through AddDatabaseColumn, while GetExecuteCommands returns all the SQL
 * as one string.
 */
using System;
using System.Collections.Generic;
using Dapper;

namespace RalnoRa.Data.MySqlInitialization
{
    public class MySqlInit202402 : DatabaseInitializerBase
    {
        public MySqlInit202402(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202402)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Each call adds to ColumnCreationDictionary, which the method then returns.
            AddDatabaseColumn(new DbInt("scheduledtasks", "RecoveryOption"   , false, "0"));
            AddDatabaseColumn(new DbInt("scheduledtasks", "NotifyOption"     , false, "0"));
            
            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeString = string.Empty;
            // The views are dropped without any existence check in C#; IF EXISTS keeps the
            // statement from failing when they are already gone.
            executeString       += " DROP VIEW IF EXISTS xdview_cardstatus;";
            executeString       += " DROP VIEW IF EXISTS xdview_carddetails ;";
            
            // The existence check runs while the string is built, so the CREATE statement is only
            // included when the table is missing.
            if (!Database.TableExists("Guitapaymentdetails"))
                executeString += @"  
                    -- Create Guitapaymentdetails Table
                    CREATE TABLE Guitapaymentdetails 
                    (
                       Guid                  VARCHAR(50)     NOT NULL,
                       DocumentGuid          VARCHAR(50)     NOT NULL,
                       TransactionId         VARCHAR(50)     NOT NULL,
                       DocumentNumber        INT(11)         NOT NULL,      
                       DocumentSerieId       INT(11)         NOT NULL,
                       DocumentTypeId        INT(11)         NOT NULL,
                       Amount                DECIMAL(18,6)   NOT NULL DEFAULT 0,
                       PRIMARY KEY (Guid)
                    ); ";

            // The table holds one row per TefClient name, and the counter starts at 0.
            if (!Database.TableExists("tefcounter")) 
                executeString += @"
                    CREATE TABLE `tefcounter` (
	                    `TefClient` varchar(100) NOT NULL PRIMARY KEY,
	                    `Counter` int(11) NOT NULL DEFAULT 0
                    );
                ";

            return executeString;
        }

        public override string GetPostExecuteCommands()
        {
            // This version needs no SQL after the main commands.
            return string.Empty;
        }

    }
}
