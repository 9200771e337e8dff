/*
 * Declares the MySQL schema step tagged Version202401. It lists columns to add across
 * configuration, document, entity, receipt, item and other tables. It also returns DDL that
 * changes the e-mail configuration key columns to VARCHAR(50) and creates the CovenantsAgreement
 * table. The columns are gathered through the inherited AddDatabaseColumn helpers, with separate
 * helpers used for the header and body tables, and are then returned as the base's
 * ColumnCreationDictionary. The DDL comes back as one semicolon-separated string, and the
 * post-step string is empty.
 */
using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Columns the program's SQL reads and writes that no other step adds, on tables the earlier steps create.
    /// </summary>
    public class MySqlInit202401 : DatabaseInitializerBase
    {
        /// <summary>
        /// The MySqlDA instance and the Version202401 marker are passed straight to the base
        /// constructor. This class keeps no state of its own.
        /// </summary>
        public MySqlInit202401(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202401) { }

        /// <summary>
        /// Each column is added only where it is missing, so the step can run again.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Each column is given a table name, a column name, a flag and, for most calls, a
            // default written as text. IsValued defaults to "1", while the other flags in this
            // group default to "0".
            AddDatabaseColumn(new DbBool("XConfigDocumentsTypes", "IsValued", true, "1"));
            AddDatabaseColumn(new DbInt("XConfigDocumentsTypes", "StockBehaviour", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigDocumentsTypes", "MoveSetting", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigDocumentsTypes", "ShowCostChanges", true, "0"));
            // Columns for DocumentsHeaders go through AddDatabaseColumnToHeaders rather than
            // AddDatabaseColumn, and the DocumentsBodys columns below use
            // AddDatabaseColumnToBodys.
            AddDatabaseColumnToHeaders(new DbInt("DocumentsHeaders", "CashierFlow", true, "0"));
            AddDatabaseColumnToHeaders(new DbInt("DocumentsHeaders", "CheckingAccountFlow", true, "0"));
            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "DocumentKeyId", 10, true));
            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "InvoiceType", 10, true));
            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "EntityCountry", 20, true));
            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "ExtraDocReference", 100, true));
            AddDatabaseColumnToHeaders(new DbInt("DocumentsHeaders", "EntityAddressId", true, "0"));
            // These six body columns match names in the column list of MySqlDA.DocumentBodyInsert:
            // StockFlow, StockBehavior, LastCostPrice, AverageCostPrice, HeaderDiscountAmount and
            // Commission.
            AddDatabaseColumnToBodys(new DbInt("DocumentsBodys", "StockFlow", true, "0"));
            AddDatabaseColumnToBodys(new DbInt("DocumentsBodys", "StockBehavior", true, "0"));
            AddDatabaseColumnToBodys(new DbDecimal("DocumentsBodys", "LastCostPrice", 18, 6, true, "0"));
            AddDatabaseColumnToBodys(new DbDecimal("DocumentsBodys", "AverageCostPrice", 18, 6, true, "0"));
            AddDatabaseColumnToBodys(new DbDecimal("DocumentsBodys", "HeaderDiscountAmount", 18, 6, true, "0"));
            AddDatabaseColumnToBodys(new DbDecimal("DocumentsBodys", "Commission", 18, 6, true, "0"));
            AddDatabaseColumn(new DbVarchar("XConfig", "DatabaseIdentifier", 50, true));
            AddDatabaseColumn(new DbBool("XConfig", "ManualMovementsCashier", true, "0"));
            AddDatabaseColumn(new DbInt("XConfig", "OrderCounterDelivery", true, "0"));
            AddDatabaseColumn(new DbBool("XConfig", "PrintByFiles", true, "0"));
            AddDatabaseColumn(new DbBool("XConfig", "PrintFreePass", true, "0"));
            AddDatabaseColumn(new DbInt("XConfig", "SecoundDefaultCurrency", true, "0"));
            // For varchar columns, the third argument is the length, for example 255 for CheckSum
            // and 1 for ATSeriesState. No default text is given for these.
            AddDatabaseColumn(new DbVarchar("XConfigDocumentsCounters", "CheckSum", 255, true));
            AddDatabaseColumn(new DbVarchar("XConfigDocumentsCounters", "ATSeriesState", 1, true));
            AddDatabaseColumn(new DbInt("XConfigDocumentsSeries", "CertificationNumber", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigDocumentsSeries", "SourceBilling", true, "0"));
            // Date-time columns pass the text "NULL" as their default, where numeric and flag
            // columns pass "0" or "1".
            AddDatabaseColumn(new DbDateTime("XConfigDocumentsSeries", "FinalDate", true, "NULL"));
            AddDatabaseColumn(new DbInt("XConfigDocumentsSeries", "NewSerieId", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigDocumentsTypes", "ForceAskBatches", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "AutoRecalculateDocument", true, "0"));
            // DefaultWarehouseId defaults to "1", unlike the other terminal columns here, which
            // default to "0".
            AddDatabaseColumn(new DbInt("XConfigTerminals", "DefaultWarehouseId", true, "1"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "OfflineDefaultAccountId", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "ShowLastSaleInformation", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigPaymentMode", "PaymentDay", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigPaymentMode", "PaymentModeType", true, "0"));
            AddDatabaseColumn(new DbDateTime("XConfigSaleZonesAreaObjects", "SessionDate", true, "NULL"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "Inactive", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "ServiceTxSuspended", true, "0"));
            // The table name is passed in lower case exactly as written, while the other tables in
            // this list use mixed case.
            AddDatabaseColumn(new DbBool("documentsheadersextradata", "IsPublicEntity", true, "0"));
            AddDatabaseColumn(new DbBool("documentsheadersextradata", "WasSubmitted", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigTaxesGroups", "TaxCodeId", true, "0"));
            AddDatabaseColumn(new DbInt("EntityTypes", "Padding", true, "0"));
            AddDatabaseColumn(new DbVarchar("EntityTypes", "Prefix", 10, true));
            AddDatabaseColumn(new DbInt("EntityTypes", "SensitiveLevel", true, "0"));
            AddDatabaseColumn(new DbInt("EntityTypes", "StartingNumber", true, "0"));
            AddDatabaseColumn(new DbBool("EntityTypes", "UseConfig", true, "0"));
            // Decimal columns take the two numbers 18 and 6 before the flag, the same pair used
            // for every decimal column in this list.
            AddDatabaseColumn(new DbDecimal("Entities", "EntityCommission", 18, 6, true, "0"));
            AddDatabaseColumn(new DbInt("CustomersContacts", "EntityConsentmentStatus", true, "0"));
            AddDatabaseColumn(new DbInt("CustomersContacts", "EntityType", true, "0"));
            AddDatabaseColumn(new DbInt("CustomersContacts", "SensitiveDataLevel", true, "0"));
            AddDatabaseColumn(new DbDecimal("ReceiptsHeaders", "OtherValues", 18, 6, true, "0"));
            AddDatabaseColumn(new DbInt("ReceiptsHeaders", "PaymentType", true, "0"));
            AddDatabaseColumn(new DbDecimal("ReceiptsHeaders", "TotalNetAmount", 18, 6, true, "0"));
            AddDatabaseColumn(new DbVarchar("ReceiptsPaymentDetails", "PaymentMechanism", 10, true));
            AddDatabaseColumn(new DbInt("ItemAttributeDetails", "AttributeId", true, "0"));
            AddDatabaseColumn(new DbInt("ItemAttributeDetails", "AttributeValueId", true, "0"));
            AddDatabaseColumn(new DbVarchar("ItemStockOrders", "AttributeCode", 50, true));
            AddDatabaseColumn(new DbText("MobileInventory", "AdditionalInfo", true));
            AddDatabaseColumn(new DbVarchar("MobileInventory", "EntityKeyId", 25, true));
            AddDatabaseColumn(new DbVarchar("MobileInventoryItem", "AttributeCode", 50, true));
            AddDatabaseColumn(new DbVarchar("SeriesDiscount", "DocumentGuid", 50, true));
            AddDatabaseColumn(new DbInt("SeriesDiscount", "SaleZoneAreaObjectId", true, "0"));
            AddDatabaseColumn(new DbInt("SeriesDiscount", "SerieId", true, "0"));
            AddDatabaseColumn(new DbInt("LoadUnloadPlace", "WarehouseId", true, "0"));
            AddDatabaseColumn(new DbBool("InvoicePaymentDetails", "IsCheckingAccount", true, "0"));
            AddDatabaseColumn(new DbVarchar("InvoicePaymentDetails", "ChildGuid", 50, true));
            AddDatabaseColumn(new DbDateTime("CheckingAccountCustomers", "CloudSyncStamp", true, "NULL"));
            AddDatabaseColumn(new DbInt("AdvancedDiscount", "AppliedTo", true, "0"));
            AddDatabaseColumn(new DbText("AdvancedDiscount", "TargetObject", true));
            AddDatabaseColumn(new DbVarchar("AdvancedDiscount", "WeekDaysAvailability", 50, true));
            AddDatabaseColumn(new DbDecimal("Items", "Commission", 18, 6, true, "0"));
            AddDatabaseColumn(new DbVarchar("Items", "DefaultSupplierKeyId", 25, true));
            AddDatabaseColumn(new DbInt("Items", "StockType", true, "0"));
            AddDatabaseColumn(new DbVarchar("Items", "Guid", 50, true));
            // From here through Max_Value, the calls pass no default text, unlike the Items
            // columns above them.
            AddDatabaseColumn(new DbInt("Items", "BarcodeAttributeMaskId", true));
            AddDatabaseColumn(new DbInt("Items", "BlockSalesBelowCostPrice", true));
            AddDatabaseColumn(new DbInt("Items", "CompositeNeededComponents", true));
            AddDatabaseColumn(new DbInt("Items", "ExpireTime", true));
            AddDatabaseColumn(new DbInt("Items", "ExpireTimeUnit", true));
            AddDatabaseColumn(new DbInt("Items", "MaxQuantityFractionated", true));
            AddDatabaseColumn(new DbInt("Items", "MinimumStockWarning", true));
            AddDatabaseColumn(new DbInt("Items", "NegativeStockPermission", true));
            AddDatabaseColumn(new DbInt("Items", "VisibleOnAutoPLU", true));
            AddDatabaseColumn(new DbBool("Items", "ClosedComposite", true));
            AddDatabaseColumn(new DbBool("Items", "ExcludeDetailOnDocs", true));
            AddDatabaseColumn(new DbBool("Items", "TaxInclude", true));
            AddDatabaseColumn(new DbDecimal("Items", "Max_Value", 18, 6, true));
            // Ten name and value pairs, numbered 1 to 10, are each added as varchar(255) columns.
            AddDatabaseColumn(new DbVarchar("Items", "PropertyName1", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyValue1", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyName2", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyValue2", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyName3", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyValue3", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyName4", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyValue4", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyName5", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyValue5", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyName6", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyValue6", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyName7", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyValue7", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyName8", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyValue8", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyName9", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyValue9", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyName10", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "PropertyValue10", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "SchedulerResource", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "SyncGuid", 255, true));
            AddDatabaseColumn(new DbVarchar("Items", "WarningMessage", 255, true));
            AddDatabaseColumn(new DbDecimal("ItemsGroups", "Commission", 18, 6, true, "0"));
            AddDatabaseColumn(new DbVarchar("EntityComunicationLog", "Guid", 50, true));
            AddDatabaseColumn(new DbVarchar("DetailItemAttributesMapping", "AttributeCode", 50, true));
            AddDatabaseColumn(new DbInt("EmailConfiguration", "PermissionType", true, "0"));
            AddDatabaseColumn(new DbVarchar("EmailConfiguration", "UserGroupIds", 255, true));
            // The dictionary is returned only after every Add call above has been made.
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// E-mail accounts are keyed by a Guid (EmailConfiguration, and the usages that point at
        /// one); the covenants agreements hold the series that MySqlDA.ReplaceSeries moves on.
        /// MODIFY and CREATE TABLE IF NOT EXISTS can run again.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // The two MODIFY statements change EmailConfiguration.Id to VARCHAR(50) NOT NULL and
            // the referencing EmailConfigurationUsage.EmailConfigurationId to VARCHAR(50) NULL, so
            // both key columns have the same length. MySQL converts existing integer values to
            // their decimal text during the change, so an Id of 7 becomes '7'.
            return "ALTER TABLE EmailConfiguration MODIFY Id VARCHAR(50) NOT NULL; "
                + "ALTER TABLE EmailConfigurationUsage MODIFY EmailConfigurationId VARCHAR(50) NULL; "
                + @"CREATE TABLE IF NOT EXISTS CovenantsAgreement
                    (
                        Id                  VARCHAR(50)     NOT NULL PRIMARY KEY,
                        Name                VARCHAR(255),
                        Description         VARCHAR(255),
                        DescriptionInDocument BOOLEAN       NOT NULL DEFAULT 0,
                        IsGlobal            BOOLEAN         NOT NULL DEFAULT 0,
                        PeriodicityType     INT             NOT NULL DEFAULT 0,
                        PeriodicityValue    INT             NOT NULL DEFAULT 0,
                        DocumentTypeToConvert INT           NOT NULL DEFAULT 0,
                        DocumentSerie       INT             NOT NULL DEFAULT 0,
                        DocumentType        INT             NOT NULL DEFAULT 0,
                        PaymentMode         INT             NOT NULL DEFAULT 0,
                        PriceType           INT             NOT NULL DEFAULT 0,
                        WithTax             BOOLEAN         NOT NULL DEFAULT 0
                    );";
        }

        /// <summary>
        /// This step has no statements to run after the columns and commands above.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            return "";
        }
    }
}
