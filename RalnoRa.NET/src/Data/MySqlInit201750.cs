/*
 * Migration step that queues ItemAttributeCode on itemsbarcodes and creates four attribute tables:
 * attribute names, their values, item-to-value mappings, and per-document-line mappings. There are
 * no post-run commands. The tables relate only through matching id columns; no foreign keys are
 * declared.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201750 : DatabaseInitializerBase
    {
        public MySqlInit201750(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201750)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbVarchar("itemsbarcodes", "ItemAttributeCode", 100, false, "''"));
            // The returned dictionary gains at most one entry here, itemsbarcodes.
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // ItemAttributeValue ids are unique only within one attribute, since its key is (Id,
            // ItemAttribute_Id). ItemAttributeMapping holds one row per item, attribute and value,
            // so an item can map to several values of one attribute. DetailItemAttributeMapping
            // uses the same three-column key and only indexes DetailGuid, so a given item,
            // attribute and value combination fits in a single row regardless of line. The
            // statements are joined into one string, each ending with a semicolon.
            return string.Empty +
                   @"CREATE TABLE IF NOT EXISTS ItemAttribute
                        (
                            Id              INTEGER         NOT NULL PRIMARY KEY,
                            Name            VARCHAR(255)    NOT NULL
                        );" +
                   @"CREATE TABLE IF NOT EXISTS ItemAttributeValue
                        (
                            Id                  INTEGER         NOT NULL,
                            ItemAttribute_Id    INTEGER         NOT NULL,
                            Value               VARCHAR(255)    NOT NULL,
                            AttributeOrder      INTEGER         NOT NULL DEFAULT 0,
                            Tag                 VARCHAR(255),
                           PRIMARY KEY (Id, ItemAttribute_Id)
                        ); " +
                    @"CREATE TABLE IF NOT EXISTS ItemAttributeMapping
                        (
                            ItemKeyId           VARCHAR(25)     NOT NULL,
                            AttributeId         INTEGER         NOT NULL,
                            AttributeValueId    INTEGER         NOT NULL,
                            ValueOrder          INTEGER         NOT NULL DEFAULT 0,
                            StockControl        BOOLEAN         NOT NULL DEFAULT 0,
                            PRIMARY KEY (ItemKeyId, AttributeId, AttributeValueId)
                        ); " +
                    @"CREATE TABLE IF NOT EXISTS DetailItemAttributeMapping
                        (
                            DetailGuid          VARCHAR(50)     NOT NULL,
                            ItemKeyId           VARCHAR(25)     NOT NULL,
                            AttributeId         INTEGER         NOT NULL,
                            AttributeValueId    INTEGER         NOT NULL,
                            ValueOrder          INTEGER         NOT NULL DEFAULT 0,
                            PRIMARY KEY (ItemKeyId, AttributeId, AttributeValueId),
                            INDEX `DetailGuidX` (`DetailGuid` ASC)
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
