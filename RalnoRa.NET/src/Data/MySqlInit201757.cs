/*
 * Migration step that queues item and document-type columns for attribute pricing, batches and
 * serial numbers, and returns CREATE TABLE IF NOT EXISTS statements for the BatchType and
 * SerialNumberType tables. It has no post-run commands.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201757 : DatabaseInitializerBase
    {
        public MySqlInit201757(MySqlDA db)
            : base(db, DbScriptRunFromVersion.Version201757)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // These five calls yield at most three dictionary entries, covenantagreementitems,
            // items and xconfigdocumentstypes; the two Items calls and the items call share one
            // entry because keys are lower-cased.
            AddDatabaseColumn(new DbVarchar("CovenantAgreementItems", "ItemAttributeCode", 100, true));
            AddDatabaseColumn(new DbInt("Items", "ItemAttributePriceMode", true, "0"));

            AddDatabaseColumn(new DbInt("items", "BatchTypeId", true, ""));
            AddDatabaseColumn(new DbInt("XConfigDocumentsTypes", "SerialNumbersRequest", false, "0"));
            AddDatabaseColumn(new DbInt("XConfigDocumentsTypes", "BatchesRequest", false, "0"));

            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // Both tables take Id with no AUTO_INCREMENT, so inserts must provide it. BatchType
            // flags whether expiration and production dates apply, followed by nullable integer
            // settings. SerialNumberType requires Identifier1 and makes Identifier2 and
            // Identifier3 nullable, pairing those two with UseIdentifier2 and UseIdentifier3;
            // every Use flag and each IsGlobal flag defaults to 0.
            return string.Empty +
               @"CREATE TABLE IF NOT EXISTS BatchType
                        (
                            Id                      INTEGER         NOT NULL PRIMARY KEY,
                            Description             VARCHAR(200)    NOT NULL,
                            HasExpirationDate       BOOLEAN         NOT NULL DEFAULT 0,
                            HasProductionDate       BOOLEAN         NOT NULL DEFAULT 0,
                            MinimumExpirationDays   INTEGER         ,
                            MovementType            INTEGER         ,
                            MovementSugestion       INTEGER         
                        ); " +
               @"CREATE TABLE IF NOT EXISTS SerialNumberType
                        (
                            Id                      INTEGER         NOT NULL PRIMARY KEY,
                            Description             VARCHAR(200)    NOT NULL,
                            MovementType            INTEGER,
                            Identifier1             VARCHAR(200)    NOT NULL,
                            Identifier1IsGlobal     BOOLEAN         NOT NULL DEFAULT 0,
                            UseIdentifier2          BOOLEAN         NOT NULL DEFAULT 0,
                            Identifier2             VARCHAR(200),
                            Identifier2IsGlobal     BOOLEAN         NOT NULL DEFAULT 0,
                            UseIdentifier3          BOOLEAN         NOT NULL DEFAULT 0,
                            Identifier3             VARCHAR(200),
                            Identifier3IsGlobal     BOOLEAN         NOT NULL DEFAULT 0
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
