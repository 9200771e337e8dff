/*
 * Migration step that queues three composite-item columns on Items and a DocumentGuid column on
 * ItemSerialNumberDetail, and creates the tefhistory and CompositeDetail tables. It has no
 * post-run commands.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201759 : DatabaseInitializerBase
    {
        public MySqlInit201759(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201759)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // The three Items columns merge into a single items entry, joined by a comma and
            // newline.
            AddDatabaseColumn(new DbInt("Items", "CompositeType", true, "0"));
            AddDatabaseColumn(new DbInt("Items", "CompositePriceType", true, "0"));
            AddDatabaseColumn(new DbInt("Items", "CompositeDetailsPriceType", true, "0"));
            // This targets the table created by MySqlInit201758, whose script defines no
            // DocumentGuid column.
            AddDatabaseColumn(new DbVarchar("ItemSerialNumberDetail", "DocumentGuid", 50));
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // tefhistory keeps one row per DocumentGuid and NSUCTF pair, with Data as required
            // longtext and Cupom and Cupom2Via nullable. CompositeDetail gives Id no
            // AUTO_INCREMENT, so inserts provide it, and its quantity columns are INTEGER values
            // defaulting to 0, except QuantityType, which has no default.
            return string.Empty +
                    @"CREATE TABLE IF NOT EXISTS tefhistory (
                          DocumentGuid varchar(50) NOT NULL,
                          NSUCTF varchar(6) NOT NULL,
                          Data longtext NOT NULL,
                          Cupom text,
                          Cupom2Via text,
                          TransactionDate datetime NOT NULL,
                          PRIMARY KEY (DocumentGuid,NSUCTF)
                        ); " +
                   @"CREATE TABLE IF NOT EXISTS CompositeDetail
                        (
                            Id                      INTEGER         NOT NULL PRIMARY KEY,
                            ItemKeyId               VARCHAR(25)     NOT NULL,
                            Ordering                INTEGER         NOT NULL,
                            ComponentKeyId          VARCHAR(25)     NOT NULL,
                            DetailType              INTEGER         NOT NULL,
                            MaxRangedQuantity       INTEGER         NOT NULL DEFAULT 0,
                            MinRangedQuantity       INTEGER         NOT NULL DEFAULT 0,
                            Quantity                INTEGER         NOT NULL DEFAULT 0,
                            QuantityType            INTEGER         NOT NULL 
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
