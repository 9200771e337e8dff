/*
 * Migration step that queues SerialNumberTypeId on Items and creates four tables for serial
 * numbers and batches: the serials themselves, their links to document lines, the batches, and
 * batch quantities per document line. There are no post-run commands.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201758 : DatabaseInitializerBase
    {
        public MySqlInit201758(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201758)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Skipped when Items already has the column, in which case the returned dictionary
            // stays as it was.
            AddDatabaseColumn(new DbInt("Items", "SerialNumberTypeId", true, ""));
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // ItemSerialNumber rows are keyed by Guid and indexed by item and by BatchGuid;
            // ItemSerialNumberDetail allows each serial once per document line and has no
            // DocumentGuid here, which MySqlInit201759 queues as a column. ItemBatch is keyed by
            // (KeyId, ItemKeyId, AttributeCode), so one batch code can repeat across items and
            // attribute codes, and its Guid column is neither key nor indexed. ItemBatchDetail
            // refers to a batch by ItemBatchKeyId and keys on (DetailGuid, ItemBatchKeyId), so one
            // line lists each batch once with its Quantity.
            return string.Empty +
                    @"CREATE TABLE IF NOT EXISTS ItemSerialNumber
                        (
                            Guid                    VARCHAR(50)     NOT NULL PRIMARY KEY,
                            ItemKeyId               VARCHAR(25)     NOT NULL,
                            Identifier1             VARCHAR(200)    NOT NULL,
                            Identifier2             VARCHAR(200),
                            Identifier3             VARCHAR(200),
                            SerialNumberType        INTEGER         NOT NULL,
                            AttributeCode           VARCHAR(100),
                            BatchGuid               VARCHAR(50),
                            INDEX `ItemKeyIdX` (`ItemKeyId`),
                            INDEX `BatchGuidX` (`BatchGuid`)
                        ); " +
                    @"CREATE TABLE IF NOT EXISTS ItemSerialNumberDetail
                        (
                            DetailGuid              VARCHAR(50)    NOT NULL,
                            SerialNumberGuid        VARCHAR(50)    NOT NULL,
                            SerialNumberType        INTEGER,
                            PRIMARY KEY (DetailGuid, SerialNumberGuid)
                        ); " +
                    @"CREATE TABLE IF NOT EXISTS ItemBatch
                        (
                            Guid                     VARCHAR(50)        NOT NULL,
                            KeyId                    VARCHAR(100)       NOT NULL,
                            ItemKeyId                VARCHAR(25)        NOT NULL,
                            AttributeCode            VARCHAR(100)       NOT NULL,
                            ExpirationDate           DATETIME           ,
                            ProductionDate           DATETIME           ,
                            BatchTypeId              INTEGER            NOT NULL,
                            SystemEntryDate          DATETIME           ,
                            PRIMARY KEY (KeyId, ItemKeyId, AttributeCode),
                            INDEX `ItemKeyIdX` (`ItemKeyId`)
                        ); " +
                    @"CREATE TABLE IF NOT EXISTS ItemBatchDetail
                        (
                            DocumentGuid            VARCHAR(50)     NOT NULL,
                            DetailGuid              VARCHAR(50)     NOT NULL,
                            ItemBatchKeyId          VARCHAR(100)    NOT NULL,
                            Quantity                DECIMAL(18, 6)  NOT NULL,
                            BatchTypeId             INTEGER         NOT NULL,
                            PRIMARY KEY (DetailGuid, ItemBatchKeyId)
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
