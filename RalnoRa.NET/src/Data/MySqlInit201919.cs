/*
 * Schema step for DbScriptRunFromVersion.Version201919 that adds four columns across
 * TerminalDocDefaultsConfig, itemstaxesbrasil and documentsheadersextradata, then creates the
 * TPAPaymentDetail and CloudwareIntegrationId tables. Two of the extended tables are created by
 * the 201915 and 201908 steps, so those must have run first. There are no post-execute statements.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit201919 : DatabaseInitializerBase
    {
        public MySqlInit201919( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version201919 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn( new DbVarchar( "TerminalDocDefaultsConfig", "Observations", 1000, false, "''" ) );
            AddDatabaseColumn( new DbInt( "itemstaxesbrasil", "BenefCode", false, "0" ) );

            AddDatabaseColumn( new DbInt( "documentsheadersextradata", "CloudWareId", false, "0" ) );
            // CloudWareDate is the only one of the four registered without a default value
            // argument.
            AddDatabaseColumn( new DbDateTime( "documentsheadersextradata", "CloudWareDate", true ) );

            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;
            
            // Guid alone is the primary key, so there is one row per payment detail. DeferredDate
            // and Amount fall back to their defaults, while both receipt columns accept NULL.
            executeCommands += @"CREATE TABLE IF NOT EXISTS TPAPaymentDetail
                        (
                            Guid                    VARCHAR(50)     NOT NULL    PRIMARY KEY,
                            DocumentTypeId          INT(11)         NOT NULL,
                            DocumentSerieId         INT(11)         NOT NULL,
                            DocumentNumber          INT(11)         NOT NULL,
                            PaymentTypeId           INT(11)         NOT NULL,
                            DeferredDate            DateTime        NOT NULL DEFAULT '1900-01-01',
                            Amount                  DECIMAL(18,6)   NOT NULL DEFAULT 0,
                            PaymentIdentification   VARCHAR(25)     NOT NULL,
                            MerchantReceipt         VARCHAR(1000),
                            CustomerReceipt         VARCHAR(1000)
                        ); ";

            // The key (EntityType, EntityKeyId) stores one EntityId per local key within each
            // entity type, so saving a second mapping for the same pair fails on the key.
            executeCommands += @"CREATE TABLE IF NOT EXISTS CloudwareIntegrationId
                        (
                            EntityType              VARCHAR(50)     NOT NULL,
                            EntityKeyId             VARCHAR(50)     NOT NULL,
                            EntityId                VARCHAR(50)     NOT NULL,
                            PRIMARY KEY (EntityType, EntityKeyId)
                        ); ";

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            string postExecCommands = string.Empty;

            return postExecCommands;
        }
    }
}
