/*
 * Schema step for Version201851 whose only change is creating MobileInventoryItemBatches. No
 * columns are registered, and the post-execute SQL is empty.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201851 : DatabaseInitializerBase
    {
        public MySqlInit201851(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201851) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // The primary key is the triple (KeyId, ItemKeyId, AttributeCode). A second row with
            // KeyId B1, item A and the same AttributeCode is rejected even when its Guid differs,
            // because Guid is only indexed, not unique. As key columns, KeyId, ItemKeyId and
            // AttributeCode are NOT NULL. ExpirationDate, ProductionDate and SystemEntryDate are
            // the nullable columns. IF NOT EXISTS keeps a rerun from failing.
            return string.Empty +
            @"CREATE TABLE IF NOT EXISTS MobileInventoryItemBatches
                        (
                            Guid                    VARCHAR(50)     NOT NULL,
                            MobileInventoryGuid     VARCHAR(50)     NOT NULL,
                            MobileInventoryItemGuid VARCHAR(50)     NOT NULL,
                            KeyId                   VARCHAR(100)    NOT NULL,
                            ItemKeyId               VARCHAR(25)     NOT NULL,
                            AttributeCode           VARCHAR(100)    NOT NULL,
                            Quantity                DECIMAL(18, 6)  NOT NULL DEFAULT 0,
                            ExpirationDate          DATETIME        ,
                            ProductionDate          DATETIME        ,
                            BatchTypeId             INTEGER         NOT NULL,
                            SystemEntryDate         DATETIME        ,
                            PRIMARY KEY (KeyId, ItemKeyId, AttributeCode),
                            INDEX `GuidX` (`Guid`),
                            INDEX `ItemKeyIdX` (`ItemKeyId`),
                            INDEX `KeyIdX` (`KeyId`)
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
