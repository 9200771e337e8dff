/*
 * Migration step that queues no columns and returns one CREATE TABLE IF NOT EXISTS statement for
 * itemattributeprices, a price table per item and attribute code. It has no post-run commands.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201751 : DatabaseInitializerBase
    {
        public MySqlInit201751(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201751)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // No columns are added here, so the inherited dictionary is returned as it stands,
            // empty unless something else on this instance filled it.
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // The key (ItemKeyId, ItemAttributeCode) allows one price row per item and attribute
            // code; each of the twelve price columns is DECIMAL(18, 6) defaulting to 0, so a row
            // inserted with only the two key columns holds zero prices.
            return string.Empty +
                    @"CREATE TABLE IF NOT EXISTS itemattributeprices
                        (
                            ItemKeyId VARCHAR(25) NOT NULL,
                            ItemAttributeCode VARCHAR(100) NOT NULL,
                            NetPrice1 DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            NetPrice2 DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            NetPrice3 DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            NetPrice4 DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            NetPrice5 DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            TaxIncludedPrice1 DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            TaxIncludedPrice2 DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            TaxIncludedPrice3 DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            TaxIncludedPrice4 DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            TaxIncludedPrice5 DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            PurchaseNetPrice DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            PurchaseTaxIncludedPrice DECIMAL(18, 6) NOT NULL DEFAULT 0,
                            PRIMARY KEY(ItemKeyId, ItemAttributeCode)
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
