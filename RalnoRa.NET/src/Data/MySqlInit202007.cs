/*
 * Creates two cloud synchronisation tables and four accumulated-total tables for
 * DbScriptRunFromVersion.Version202007, then widens two columns of productionorderdetail. Every
 * statement is appended to one string in GetExecuteCommands, so whatever runs it receives all
 * seven statements together, in the order written. The CREATE statements use IF NOT EXISTS, so an
 * existing table is left untouched. No columns are registered and nothing runs after execute.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit202007 : DatabaseInitializerBase
    {
        public MySqlInit202007( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202007 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;

            // SyncDate is a DATE here, so the key (SyncDate, EntityType) allows one row per
            // calendar day per entity type. The NeedSync and NeedUpdate flags and
            // ExclusiveTerminal start at 0, and ExpiryDate may be NULL.
            executeCommands += @"CREATE TABLE IF NOT EXISTS CloudAccSync (
                            SyncDate            DATE            NOT NULL,
                            NeedSync            TINYINT         NOT NULL    DEFAULT 0,
                            NeedUpdate          TINYINT         NOT NULL    DEFAULT 0,
                            ExclusiveTerminal   INT             NOT NULL    DEFAULT 0,
                            ExpiryDate          DATETIME        NULL,
                            EntityType          VARCHAR(50)     NOT NULL    DEFAULT '',
                        PRIMARY KEY (SyncDate, EntityType));
                        ";
            // Unlike CloudAccSync, SyncDate is a DATETIME, so two rows for the same entity type on
            // the same day are allowed as long as their times differ. This table has no NeedSync
            // or NeedUpdate flags.
            executeCommands += @"CREATE TABLE IF NOT EXISTS CloudSync (
                            SyncDate            DATETIME        NOT NULL,
                            EntityType          VARCHAR(50)     NOT NULL    DEFAULT '',
                            ExclusiveTerminal   INT             NOT NULL    DEFAULT 0,
                            ExpiryDate          DATETIME        NULL,
                         PRIMARY KEY (SyncDate, EntityType));
                        ";

            //Accumulated Totals

            executeCommands +=
            @"CREATE TABLE IF NOT EXISTS itemgroupaccumulatedtotal (
                              SyncDate          DATE            NOT NULL,
                              TotalNet          DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Total             DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Qnt               DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              TotalDiscountsNet DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              TotalDiscounts    DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              CostNet           DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Cost              DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              ProfitNet         DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Profit            DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              GroupId           INT             NOT NULL    DEFAULT 0,
                          PRIMARY KEY (SyncDate, GroupId)); ";

            // One row per day and salesman, keyed by (SyncDate, SalesmanId).
            executeCommands +=
            @"CREATE TABLE IF NOT EXISTS salesmanaccumulatedtotal (
                              SyncDate              DATE            NOT NULL,
                              TotalNet          DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Total             DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Qnt               DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              TotalDiscountsNet DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              TotalDiscounts    DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              CostNet           DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Cost              DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              ProfitNet         DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Profit            DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              SalesmanId        INT             NOT NULL    DEFAULT 0,
                          PRIMARY KEY (SyncDate, SalesmanId)); ";

            // ItemKeyId is a VARCHAR(50) defaulting to an empty string, unlike the integer
            // dimension keys of the other three tables. The key (SyncDate, ItemKeyId) allows one
            // row per day and item.
            executeCommands +=
            @"CREATE TABLE IF NOT EXISTS itemaccumulatedtotal (
                              SyncDate              DATE            NOT NULL,
                              TotalNet          DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Total             DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Qnt               DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              TotalDiscountsNet DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              TotalDiscounts    DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              CostNet           DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Cost              DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              ProfitNet         DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Profit            DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              ItemKeyId         VARCHAR(50)     NOT NULL    DEFAULT '',
                          PRIMARY KEY (SyncDate, ItemKeyId)); ";

            // One row per day and terminal, keyed by (SyncDate, TerminalId), with the same ten
            // amount columns as the other three totals tables.
            executeCommands +=
            @"CREATE TABLE IF NOT EXISTS terminalaccumulatedtotal (
                              SyncDate              DATE            NOT NULL,
                              TotalNet          DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Total             DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Qnt               DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              TotalDiscountsNet DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              TotalDiscounts    DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              CostNet           DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Cost              DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              ProfitNet         DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              Profit            DECIMAL(18,6)   NOT NULL    DEFAULT 0,
                              TerminalId        INT             NOT NULL    DEFAULT 0,
                          PRIMARY KEY (SyncDate, TerminalId)); ";

            // MODIFY COLUMN redefines each column in full, so ItemUnitPrice and Quantity end up as
            // DECIMAL(18,6) with only the attributes restated here. Running the statement again
            // yields the same definition. MySQL rounds any existing value with more than six
            // decimals, so 1.2345678 becomes 1.234568.
            executeCommands +=
            @"alter table productionorderdetail 
	                        modify column ItemUnitPrice decimal(18,6),
                            modify column Quantity decimal(18,6);";

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            string postExecCommands = string.Empty;

            return postExecCommands;
        }
    }
}
