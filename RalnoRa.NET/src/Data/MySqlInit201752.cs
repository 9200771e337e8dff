/*
 * Migration step that drops the per-line attribute mapping table created by MySqlInit201750 and
 * creates a renamed one in its place; it queues no columns and has no post-run commands.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201752 : DatabaseInitializerBase
    {
        public MySqlInit201752(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201752)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // The DROP discards DetailItemAttributeMapping and its rows without copying them. The
            // new DetailItemAttributesMapping adds DocumentGuid and is keyed by (DetailGuid,
            // AttributeId), so each document line holds one value per attribute, with item,
            // attribute and value searchable through the ItemKeyIdX index.
            return string.Empty +
                    @" DROP TABLE IF EXISTS DetailItemAttributeMapping; " +
                    @"CREATE TABLE IF NOT EXISTS DetailItemAttributesMapping
                        (
                            DocumentGuid        VARCHAR(50)     NOT NULL,
                            DetailGuid          VARCHAR(50)     NOT NULL,
                            ItemKeyId           VARCHAR(25)     NOT NULL,
                            AttributeId         INTEGER         NOT NULL,
                            AttributeValueId    INTEGER         NOT NULL,
                            ValueOrder          INTEGER         NOT NULL DEFAULT 0,
                            PRIMARY KEY (DetailGuid, AttributeId),
                            INDEX `ItemKeyIdX` (`ItemKeyId`,`AttributeId`,`AttributeValueId` ASC)
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
