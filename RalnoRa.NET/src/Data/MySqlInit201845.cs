/*
 * Schema step for Version201845. It adds DownloadUrl to documentsheadersextradata and redefines
 * CompositeDetail.Quantity when that column exists.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201845 : DatabaseInitializerBase
    {
        public MySqlInit201845(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201845) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbVarchar("documentsheadersextradata", "DownloadUrl", 255, true, null));

            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string sql = string.Empty;

            // Because CHANGE gives the whole definition, Quantity becomes DECIMAL(18,6) with
            // default 1, and it is nullable since NOT NULL is omitted. When Quantity is absent,
            // the check leaves sql empty.
            if (Database.ColumnExists("CompositeDetail", "Quantity"))
            {
                sql += @"
                    ALTER TABLE CompositeDetail 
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
