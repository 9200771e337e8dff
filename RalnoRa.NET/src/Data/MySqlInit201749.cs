/*
 * Migration step that queues two columns on BusinessAccounts and two on BusinessAccountLedger, and
 * returns one CREATE TABLE IF NOT EXISTS statement for CashierAccountSession. No post-run commands
 * follow.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201749 : DatabaseInitializerBase
    {
        public MySqlInit201749(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201749)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // The four calls produce at most two dictionary entries, businessaccounts and
            // businessaccountledger, each holding its add-column clauses joined by a comma and
            // newline, minus any column the database already has.
            AddDatabaseColumn(new DbDecimal("BusinessAccounts", "WorkingCapital", 18, 6, false, "0"));
            AddDatabaseColumn(new DbBool("BusinessAccounts", "CashierControl", false, "0"));
            AddDatabaseColumn(new DbInt("BusinessAccountLedger", "PaymentTypeId", true, "0"));
            AddDatabaseColumn(new DbInt("BusinessAccountLedger", "MovementType", true, "0"));
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // Id is filled by AUTO_INCREMENT; StartDate, SalesmanId, IsSessionOwner and Balance
            // are NOT NULL with no default, while the remaining columns accept NULL and only
            // EndDate states DEFAULT NULL explicitly.
            return string.Empty +
                    @"CREATE TABLE IF NOT EXISTS CashierAccountSession
                        (
                            Id                  INT             PRIMARY KEY AUTO_INCREMENT NOT NULL,
                            Guid                VARCHAR(50),
                            StartDate           DateTime        NOT NULL,
                            EndDate             DateTime        DEFAULT NULL,
                            SalesmanId          INT             NOT NULL,
                            CashierAccountId    INT,
                            IsSessionOwner      BOOLEAN         NOT NULL,
                            OpenSalesmanId      INT,
                            CloseSalesmanId     INT,
                            Balance             DECIMAL(18, 6) NOT NULL
                        );";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
