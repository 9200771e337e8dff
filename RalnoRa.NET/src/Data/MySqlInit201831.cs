/*
 * Schema step for Version201831. It extends MBReferences with four columns and a CreateDate index,
 * and adds GenerateMBReference to XConfigPaymentTypes. It also gives serviceorderdetails an
 * OrderIndex column when that table lacks one.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201831 : DatabaseInitializerBase
    {
        public MySqlInit201831(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201831) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbVarchar("MBReferences", "RelatedGuid", 50, false, null));
            AddDatabaseColumn(new DbInt("MBReferences", "RelationType", false, "0"));
            AddDatabaseColumn(new DbBool("MBReferences", "Paid", false, "0"));
            AddDatabaseColumn(new DbDateTime("MBReferences", "PaidDate", false, ""));

            // The index is queued as raw ALTER text, keyed by table name, directly in
            // ColumnCreationDictionary. It is queued only when IndexExists is false, so a rerun
            // does not try to create it again.
            if (!Database.IndexExists("MBReferences", "CreateDateIndex"))
                ColumnCreationDictionary.Add("MBReferences", "ADD INDEX CreateDateIndex (CreateDate DESC);");

            AddDatabaseColumn(new DbBool("XConfigPaymentTypes", "GenerateMBReference", false, "0"));

            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string sql = "";
            // MySQL requires an AUTO_INCREMENT column to belong to a key, so the column and its
            // unique index are added in one ALTER, and MySQL numbers the existing rows as it fills
            // the column. Once the column exists, the check makes this method return an empty
            // string.
            if (!Database.ColumnExists("serviceorderdetails", "OrderIndex"))
            {
                sql += @"
                    ALTER TABLE serviceorderdetails 
                        ADD COLUMN OrderIndex INT NOT NULL AUTO_INCREMENT,
                        ADD UNIQUE INDEX Order_UNIQUE (OrderIndex ASC); ";
            }
            return sql;
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }



    }
}
