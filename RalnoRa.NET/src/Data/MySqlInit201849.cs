/*
 * Schema step for Version201849. It adds columns to itemsupplier, salesnfce, BatchType and
 * mbreferences, plus a hashCode index. It adds ItemAttributeCode to ItemTempPrices, then creates
 * MBReferencesGroup and SaftExportation and rekeys ItemTempPrices. The ItemTempPrices change is
 * split across two methods: GetExecuteCommands adds the column, and GetPostExecuteCommands builds
 * the key on it. The key statement needs that column to exist when it runs.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201849 : DatabaseInitializerBase
    {
        public MySqlInit201849(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201849) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbVarchar("itemsupplier", "ItemAttributes", 100, false, null));
            AddDatabaseColumn(new DbBool("itemsupplier", "DefaultSupplier", false, "0"));
            AddDatabaseColumn(new DbInt("itemsupplier", "PriceDecimalPlaces", false, "-1"));
            AddDatabaseColumn(new DbDecimal("itemsupplier", "ExtraCost", 18, 6, true, ""));
            AddDatabaseColumn(new DbInt("salesnfce", "trycount", false, "0"));
            AddDatabaseColumn(new DbInt("BatchType", "ExpirationOption", false, "0"));
            AddDatabaseColumn(new DbVarchar("mbreferences", "hashCode", 40, true, null));

            // Same pattern as the RelatedGuid index: the index is queued only when IndexExists
            // reports no hashCodeIndex.
            if (!Database.IndexExists("mbreferences", "hashCodeIndex"))
                AddDatabaseTableInstruction("mbreferences", "ADD INDEX hashCodeIndex (hashCode ASC);");


            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string sql = string.Empty;
            // AFTER ItemKeyId only sets the column position. NOT NULL DEFAULT '' gives every
            // existing row a value, which MySQL needs before the column can join a primary key.
            if (!Database.ColumnExists("ItemTempPrices", "ItemAttributeCode"))
            {
                sql += @"
                    ALTER TABLE ItemTempPrices 
                        ADD COLUMN ItemAttributeCode VARCHAR(100) NOT NULL DEFAULT '' AFTER ItemKeyId; ";

            }
            return sql; 
        }

        public override string GetPostExecuteCommands()
        {
            // MBReferencesGroup has no primary key, only two indexes, so repeated pairs are
            // accepted. The DROP and ADD PRIMARY KEY statement has no existence check and is
            // returned on every call. It rekeys ItemTempPrices to (ItemKeyId, ItemAttributeCode)
            // and fails if two rows share both values. SaftExportation numbers its rows with an
            // AUTO_INCREMENT Id.
            return
            @"
                CREATE TABLE IF NOT EXISTS MBReferencesGroup
                (
                  GroupGuid         VARCHAR(50) NOT NULL Default '',
                  DocumentGuid      VARCHAR(50) NOT NULL Default '',

                  INDEX idx_GroupGuid (GroupGuid),
                  INDEX idx_DocumentGuid (DocumentGuid)
                )
                ENGINE=InnoDB DEFAULT CHARSET=utf8;
                ALTER TABLE ItemTempPrices DROP Primary Key, ADD Primary Key(ItemKeyId, ItemAttributeCode);"

                + 
           @"CREATE TABLE IF NOT EXISTS SaftExportation
                    (
                        Id                        INT NOT NULL PRIMARY KEY AUTO_INCREMENT,
                        UserId                    INT,
                        TerminalId                INT,
                        Version                   VARCHAR(25),                  
                        Type                      VARCHAR(25),
                        SyncStamp                 DATETIME
                    )
                    ENGINE=InnoDB DEFAULT CHARSET=utf8;";
        }



    }
}
