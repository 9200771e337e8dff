/*
 * Describes one MySQL schema upgrade step by overriding three DatabaseInitializerBase hooks: a
 * list of columns to add to existing tables, a batch of CREATE TABLE statements, and post-execute
 * SQL. Column definitions are queued through the base helpers and returned as the base's
 * ColumnCreationDictionary. The two command methods return raw SQL text for the caller to run. The
 * table statements use IF NOT EXISTS, and the post-execute step checks the live schema through
 * Database.ColumnExists before emitting its migration.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInitFirstVersion13 : DatabaseInitializerBase
    {
        /// <summary>
        /// Passes the data-access object and DbScriptRunFromVersion.Version201735 to the base
        /// constructor; MySqlInitFirstVersion14 passes the same version value.
        /// </summary>
        public MySqlInitFirstVersion13(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735)
        {
        }

        /// <summary>
        /// Each call registers one column definition with the base. The method then returns the
        /// base's ColumnCreationDictionary instead of building a dictionary of its own.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbVarchar("EquipmentModels", "BrandKeyId", 10));
            AddDatabaseColumn(new DbVarchar("Users", "X64Password", 255, true, "NULL"));
            AddDatabaseColumn(new DbBool("entitylayouts", "internal", false, "0"));
            AddDatabaseColumn(new DbBool("Users", "FixedUser", true, "0"));
            AddDatabaseColumn(new DbVarchar("Entities", "WebPassword", 255, true, "NULL"));
            AddDatabaseColumn(new DbVarchar("Entities", "RelatedEntityKeyId", 25, true, "NULL"));
            AddDatabaseColumn(new DbVarchar("customerscontacts", "PictureId", 255));
            AddDatabaseColumn(new DbVarchar("customerscontacts", "ThumbId", 255));
            AddDatabaseColumn(new DbVarchar("customerscontacts", "Latitude", 20));
            AddDatabaseColumn(new DbVarchar("customerscontacts", "Longitude", 20));
            AddDatabaseColumn(new DbVarchar("xconfigdocumentsseries", "Ral", 512));
            AddDatabaseColumn(new DbVarchar("xconfigdocumentstypes", "HtmlLayout", 45, true, "'Default'"));
            AddDatabaseColumn(new DbVarchar("BusinessAccounts", "Password", 255));
            AddDatabaseColumn(new DbInt("Items", "VisibleOnFamiX", false, "0"));
            AddDatabaseColumn(new DbInt("Items", "VisibleOnAutoPLU", false, "0"));
            AddDatabaseColumn(new DbInt("Items", "VisibleOnDelivery", false, "0"));
            AddDatabaseColumn(new DbBool("Items", "VisibleOnFamiN", false, "1"));
            AddDatabaseColumn(new DbInt("Items", "VisibleOnMobile", false, "0"));
            AddDatabaseColumn(new DbBool("ItemsGroups", "VisibleOnMobile", false, "1"));
            AddDatabaseColumn(new DbVarchar("BusinessAccounts", "UserPermissions", 510, true, "NULL"));
            AddDatabaseColumn(new DbVarchar("BusinessAccountLedger", "CreatedBy", 55, true, "NULL"));
            AddDatabaseColumn(new DbInt("BusinessAccounts", "AccountOwner", true, ""));
            AddDatabaseColumn(new DbVarchar("XConfigDocumentsPrinters", "Driver", 255));
            AddDatabaseColumn(new DbVarchar("XConfigDocumentsPrinters", "Port", 255));
            AddDatabaseColumn(new DbInt("XConfigDocumentsPrinters", "DriverId", true, ""));
            AddDatabaseColumn(new DbVarchar("xconfigpaymenttypes", "ImageName", 255));
            // documentsheaders columns go through AddDatabaseColumnToHeaders, while the matching
            // suspendeddocumentsheaders columns below use the plain helper, so each pair has to be
            // kept in step by hand.
            AddDatabaseColumnToHeaders(new DbBool("documentsheaders", "FullyConverted", false, "0"));
            AddDatabaseColumnToHeaders(new DbBool("documentsheaders", "Closed", false, "0"));
            AddDatabaseColumn(new DbBool("suspendeddocumentsheaders", "FullyConverted", false, "0"));
            AddDatabaseColumn(new DbBool("suspendeddocumentsheaders", "Closed", false, "0"));
            AddDatabaseColumn(new DbDecimal("itemcostchanges", "PreviousCostPrice", 18, 6, true, ""));
            AddDatabaseColumn(new DbDecimal("itemcostchanges", "CurrentCostPrice", 18, 6, true, ""));
            AddDatabaseColumn(new DbInt("itemtempprices", "NewTax", true, ""));
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Joins three CREATE TABLE IF NOT EXISTS statements into one string. licenceusage is keyed
        /// on terminal, so a terminal holds at most one licence number. ItemTempTaxCodes is keyed
        /// on task guid and item, giving one row per item per task.
        /// </summary>
        public override string GetExecuteCommands()
        {
            return
                string.Empty +
                @"CREATE TABLE if not exists `licencerepository` (
                          `licencenumber` varchar(45) NOT NULL,
                          `data` longtext NOT NULL,
                          PRIMARY KEY (`licencenumber`)
                        );" +
                @"CREATE TABLE if not exists `licenceusage` (
                          `terminal` int(11) NOT NULL,
                          `licencenumber` varchar(45) NOT NULL,
                          PRIMARY KEY (`terminal`)
                           ) ;" +
                @"
                        create table if not exists ItemTempTaxCodes
                        (
                            AppTaskGuid varchar(50) not null,
                            ItemKeyId varchar(25) not null,
                            IsTaxIncluded bool not null,
                            NewTaxCode int not null,
                            primary key pk_itemtemptaxcodes (apptaskguid, itemkeyid)
                        );";
        }
        /// <summary>
        /// If itemsbarcodes already has UseItemPrice, the result is an empty string and the
        /// migration is not emitted again.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            string commands = string.Empty;
            if (!Database.ColumnExists("itemsbarcodes", "UseItemPrice"))
            {
                // The order matters. The column is added with default 0, the UPDATE fills it from
                // config, and only then are the config rows deleted, since deleting first would
                // leave the LEFT JOIN nothing to read. A barcode with no config row gets 1 when
                // RetailPrice is 0 and 0 otherwise; config data 'true' gives 1 and any other data
                // gives 0. For example, a barcode priced 0 with no config row ends with
                // UseItemPrice = 1.
                commands += @"ALTER TABLE ItemsBarcodes Add Column UseItemPrice BOOLEAN NOT NULL DEFAULT 0;
                                        UPDATE itemsbarcodes
                                                LEFT JOIN
                                            config ON itemsbarcodes.Barcode = config.Id
                                                AND secondaryid = 'UseItemPrice' 
                                        SET 
                                            itemsbarcodes.UseItemPrice = CASE
                                                WHEN
                                                    Config.data IS NULL
                                                THEN
                                                    CASE
                                                        WHEN itemsbarcodes.RetailPrice = 0 THEN 1
                                                        ELSE 0
                                                    END
                                                WHEN config.data = 'true' THEN 1
                                                ELSE 0
                                            END;
                                        Delete from Config where secondaryid = 'UseItemPrice';";
            }
            return commands;
        }
    }
}
