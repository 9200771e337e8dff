/*
 * Schema step for Version201842. It adds ElectronicInvoice to entities and DocumentType to
 * salesnfce, and redefines ProductionOrderDetail.Quantity when that column exists.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201842: DatabaseInitializerBase
    {
        public MySqlInit201842(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201842) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbBool("entities", "ElectronicInvoice", false, "0"));
            AddDatabaseColumn(new DbInt("salesnfce", "DocumentType", false, "65"));

            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string sql = string.Empty;

            // CHANGE restates the full column definition under the same name. Quantity therefore
            // ends up as DECIMAL(18,6) with default 1, and it is nullable because NOT NULL is not
            // given. Without the ColumnExists check, the ALTER would fail on a table that has no
            // Quantity column.
            if (Database.ColumnExists("ProductionOrderDetail", "Quantity"))
            {
                sql += @"
                        ALTER TABLE ProductionOrderDetail 
                            CHANGE Quantity Quantity DECIMAL(18,6) DEFAULT 1;";

            }

            return sql; 
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }

    }
}
