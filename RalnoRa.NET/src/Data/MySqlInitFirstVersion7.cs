/*
 * Supplies, as one schema step for a MySQL database, the SQL that creates the starting tables for
 * stock, bank and MBWay payment details, business accounts and their ledger, covenant agreements,
 * sales zones, price tables, item suppliers, document references, consigned items, batches and
 * item issues. The constructor forwards a MySqlDA and the Version201735 marker to
 * DatabaseInitializerBase, and the class declares no fields of its own. The whole schema is one
 * string from GetExecuteCommands, made only of CREATE TABLE IF NOT EXISTS statements, so running
 * it again against a database that already has these tables changes nothing. GetExecuteCommands
 * and GetPostExecuteCommands return fixed text, and GetColumnCreationDictionary registers no
 * columns.
 */
using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Base de datos de partida: stock, bank payment details, business accounts, price tables, covenant agreements, sales zones, suppliers
    /// </summary>
    public class MySqlInitFirstVersion7 : DatabaseInitializerBase
    {
        /// <summary>
        /// Forwards both arguments to the base constructor; this class declares no fields to keep
        /// them, so whatever holds the database handle and the version marker is
        /// DatabaseInitializerBase. MySqlInitFirstVersion8 passes the same Version201735 value, so
        /// changing it here makes the two steps differ on that marker.
        /// </summary>
        public MySqlInitFirstVersion7(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735) { }

        /// <summary>
        /// Adds no entries, because no AddDatabaseColumn call comes before the return, so this step
        /// contributes only whole tables. Calling it more than once writes nothing and so has no
        /// effect of its own.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Because every table below is created with IF NOT EXISTS, MySQL skips a statement
            // whose table already exists, so a column added to that CREATE TABLE text reaches only
            // databases that still lack the table. For tables already present,
            // MySqlInitFirstVersion8 shows the other route, with columns registered through
            // AddDatabaseColumn before this same return.
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Tables in their plainest form: the key and the columns the program's SQL uses that no
        /// later step adds. Every statement is CREATE TABLE IF NOT EXISTS, so it can be re-run.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // Most tables are keyed by an AUTO_INCREMENT Id, but PaymentBankDetails, ItemIssue and
            // MBWayPaymentDetails use a caller-supplied Guid, CovenantAgreementItems a
            // caller-supplied VARCHAR Id, and ItemBatchStock the pair (Guid, WarehouseId), so
            // inserts there must supply the key and a repeated key is rejected. WarehouseId is NOT
            // NULL DEFAULT 0 because MySQL key columns cannot hold NULL; a row inserted without it
            // gets 0, and one Guid may have one row per warehouse. DECIMAL(18,6) keeps 12 integer
            // and 6 fraction digits: 1.2345678 is stored as 1.234568. ItemIssueDetail alone gets a
            // secondary index, on DocumentGuid.
            return @"
                    CREATE TABLE IF NOT EXISTS ItemStock
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `ItemKeyId` VARCHAR(25) NULL,
                            `WarehouseId` INT NULL,
                            `AttributeCode` VARCHAR(255) NULL,
                            `AvailableQuantity` DECIMAL(18,6) NULL,
                            `CustomerOrderQuantity` DECIMAL(18,6) NULL,
                            `CustomerConsignmentQuantity` DECIMAL(18,6) NULL,
                            `SupplierOrderQuantity` DECIMAL(18,6) NULL,
                            `SupplierConsignmentQuantity` DECIMAL(18,6) NULL,
                            `LastCostPrice` DECIMAL(18,6) NULL,
                            `LastEntrance` DATETIME NULL,
                            `LastExit` DATETIME NULL,
                            `MinimumQuantity` DECIMAL(18,6) NULL,
                            `RestockQuantity` DECIMAL(18,6) NULL,
                            `WarehouseDescription` VARCHAR(255) NULL,
                            `WarehouseLocation` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS PaymentBankDetails
                        (
                            `AccountNumber` VARCHAR(255) NULL,
                            `Amount` DECIMAL(18,6) NULL,
                            `BankDescription` VARCHAR(255) NULL,
                            `BankKeyId` VARCHAR(50) NULL,
                            `CheckSequenceNumber` VARCHAR(255) NULL,
                            `DeferredDate` DATETIME NULL,
                            `DocumentTypeId` INT NULL,
                            `ImageGuid` VARCHAR(50) NULL,
                            `Number` INT NULL,
                            `Observation` VARCHAR(255) NULL,
                            `PaymentMechanism` VARCHAR(255) NULL,
                            `PaymenttypeId` INT NULL,
                            `SerieId` INT NULL,
                            `Guid` VARCHAR(50) NOT NULL,
                            `Type` INT NULL,
                            `DocumentIdentifier` VARCHAR(255) NULL,
                            `PaymenTypeId` INT NULL,
                            `EntityBusinessAccountId` INT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS BusinessAccounts
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Name` VARCHAR(255) NULL,
                            `Type` INT NULL,
                            `Description` VARCHAR(255) NULL,
                            `MaxBalance` DECIMAL(18,6) NULL,
                            `WarningBalance` DECIMAL(18,6) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS BusinessAccountLedger
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Amount` DECIMAL(18,6) NULL,
                            `BalanceType` INT NULL,
                            `BusinessAccountId` INT NULL,
                            `CreationDate` DATETIME NULL,
                            `CurrencyId` INT NULL,
                            `CurrencyRate` DECIMAL(18,6) NULL,
                            `DocumentNumber` INT NULL,
                            `DocumentSerieId` INT NULL,
                            `DocumentTypeId` INT NULL,
                            `EntityKeyId` VARCHAR(50) NULL,
                            `IsPending` TINYINT(1) NULL,
                            `PaymentDate` DATETIME NULL,
                            `AccountCategoryId` INT NULL,
                            `AccountHeadingId` INT NULL,
                            `ApplicationSessionDate` DATETIME NULL,
                            `Comments` VARCHAR(255) NULL,
                            `CreationUserId` INT NULL,
                            `DocReferences` VARCHAR(255) NULL,
                            `EntityType` INT NULL,
                            `IsManual` TINYINT(1) NULL,
                            `OriginalTransferId` INT NULL,
                            `Shift` INT NULL,
                            `Terminal` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CustomerCovenantAgreements
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `CovenantId` INT NULL,
                            `EntityKeyId` VARCHAR(50) NULL,
                            `finalDate` DATETIME NULL,
                            `IgnoreCustomerDiscount` TINYINT(1) NULL,
                            `InicialDate` DATETIME NULL,
                            `LastProcessDate` DATETIME NULL,
                            `NextDate` DATETIME NULL,
                            `paymentMode` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CovenantAgreementItems
                        (
                            `Id` VARCHAR(50) NOT NULL,
                            `ItemKeyId` VARCHAR(50) NULL,
                            `Description` VARCHAR(255) NULL,
                            `Quantity` DECIMAL(18,6) NULL,
                            `NetPrice` DECIMAL(18,6) NULL,
                            `TaxIncludedPrice` DECIMAL(18,6) NULL,
                            `UnitPrice` DECIMAL(18,6) NULL,
                            `Discount` DECIMAL(18,6) NULL,
                            `AttributesKey` VARCHAR(255) NULL,
                            `Reference` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS SalesZone
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Description` VARCHAR(255) NULL,
                            `Name` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS PriceTables
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS PriceTableItems
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ItemSupplier
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `CostPriceDate` DATETIME NULL,
                            `CurrencyKeyId` VARCHAR(50) NULL,
                            `CurrencyRate` DECIMAL(18,6) NULL,
                            `Discount1` DECIMAL(18,6) NULL,
                            `Discount2` DECIMAL(18,6) NULL,
                            `Discount3` DECIMAL(18,6) NULL,
                            `ItemId` VARCHAR(255) NULL,
                            `LastDocNumber` INT NULL,
                            `LastDocSeries` INT NULL,
                            `LastDocType` VARCHAR(255) NULL,
                            `LastNetAmount` DECIMAL(18,6) NULL,
                            `LastQuantity` DECIMAL(18,6) NULL,
                            `MinOrder` DECIMAL(18,6) NULL,
                            `NetPrice` DECIMAL(18,6) NULL,
                            `RetailPrice` DECIMAL(18,6) NULL,
                            `SupplierId` VARCHAR(255) NULL,
                            `SupplierItemId` VARCHAR(255) NULL,
                            `UnitOfMeasure` INT NULL,
                            `AttributeKey` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DocumentsReferences
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `DestinationBodyGuid` VARCHAR(50) NULL,
                            `DestinationDocumentGuid` VARCHAR(50) NULL,
                            `OriginBodyGuid` VARCHAR(50) NULL,
                            `OriginDocumentGuid` VARCHAR(50) NULL,
                            `RelationType` INT NULL,
                            `deductedGross` VARCHAR(255) NULL,
                            `deductedNet` VARCHAR(255) NULL,
                            `Quantity` DECIMAL(18,6) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CheckingAccountCards
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Amount` DECIMAL(18,6) NULL,
                            `CardNumber` INT NULL,
                            `CreationDate` DATETIME NULL,
                            `Description` VARCHAR(255) NULL,
                            `Flow` INT NULL,
                            `FlowType` VARCHAR(255) NULL,
                            `ExpirationDate` DATETIME NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ConsignedItems
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `KeyId` VARCHAR(50) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ItemBatchStock
                        (
                            `AvailableQuantity` DECIMAL(18,6) NULL,
                            `FirstEntryDate` DATETIME NULL,
                            `Guid` VARCHAR(50) NOT NULL,
                            `LastEntryDate` DATETIME NULL,
                            `LastExitDate` DATETIME NULL,
                            `WarehouseId` INT NOT NULL DEFAULT 0,
                            PRIMARY KEY (Guid, WarehouseId)
                        );

                    CREATE TABLE IF NOT EXISTS ItemBatchStockOrders
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `BatchGuid` VARCHAR(50) NULL,
                            `CustomerConsignmentQuantity` DECIMAL(18,6) NULL,
                            `DetailGuid` VARCHAR(50) NULL,
                            `DocumentGuid` VARCHAR(50) NULL,
                            `Quantity` DECIMAL(18,6) NULL,
                            `StockFlow` VARCHAR(255) NULL,
                            `SupplierConsignmentQuantity` DECIMAL(18,6) NULL,
                            `TaxPointDate` DATETIME NULL,
                            `WarehouseId` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ItemIssue
                        (
                            `ItemKeyId` VARCHAR(50) NULL,
                            `RetailPrice` DECIMAL(18,6) NULL,
                            `Guid` VARCHAR(50) NOT NULL,
                            `IssueId` VARCHAR(255) NULL,
                            `ReturnWeek` INT NULL,
                            `ReturnYear` INT NULL,
                            `Quantity` DECIMAL(18,6) NULL,
                            `WarehouseId` INT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS ItemIssueDetail
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `DocumentGuid` VARCHAR(50) NULL,
                            `DetailGuid` VARCHAR(50) NULL,
                            `ItemIssueGuid` VARCHAR(50) NULL,
                            `Quantity` DECIMAL(18,6) NULL,
                            PRIMARY KEY (Id),
                            INDEX `DocumentGuidX` (`DocumentGuid`)
                        );

                    CREATE TABLE IF NOT EXISTS ItemIssueStock
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `ItemIssueGuid` VARCHAR(50) NULL,
                            `IssueGuid` VARCHAR(50) NULL,
                            `ItemKeyId` VARCHAR(50) NULL,
                            `ItemDescription` VARCHAR(255) NULL,
                            `IssueId` VARCHAR(255) NULL,
                            `WarehouseId` INT NULL,
                            `WarehouseDescription` VARCHAR(255) NULL,
                            `AvailableQuantity` DECIMAL(18,6) NULL,
                            `CustomerConsignmentQuantity` DECIMAL(18,6) NULL,
                            `SupplierConsignmentQuantity` DECIMAL(18,6) NULL,
                            `ReturnWeek` INT NULL,
                            `ReturnYear` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ItemIssueStockOrders
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `ItemIssueGuid` VARCHAR(50) NULL,
                            `ItemIssueId` VARCHAR(255) NULL,
                            `ItemKeyId` VARCHAR(50) NULL,
                            `WarehouseId` INT NULL,
                            `DestinationWarehouseId` INT NULL,
                            `DocumentGuid` VARCHAR(50) NULL,
                            `DetailGuid` VARCHAR(50) NULL,
                            `Quantity` DECIMAL(18,6) NULL,
                            `CustomerConsignmentQuantity` DECIMAL(18,6) NULL,
                            `SupplierConsignmentQuantity` DECIMAL(18,6) NULL,
                            `StockFlow` INT NULL,
                            `StockBehaviour` INT NULL,
                            `EntityType` INT NULL,
                            `TaxPointDate` DATETIME NULL,
                            `IsTransfer` TINYINT(1) NULL,
                            `IsUndoOperation` TINYINT(1) NULL,
                            `IsInventory` TINYINT(1) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS MBWayPaymentDetails
                        (
                            `Guid` VARCHAR(50) NOT NULL,
                            `DocumentGuid` VARCHAR(50) NULL,
                            `Type` INT NULL,
                            `Number` INT NULL,
                            `SerieId` INT NULL,
                            `DocumentTypeId` INT NULL,
                            `PaymentTypeId` INT NULL,
                            `PaymentMechanism` VARCHAR(255) NULL,
                            `TransactionId` VARCHAR(255) NULL,
                            `Date` DATETIME NULL,
                            `PhoneNumber` VARCHAR(50) NULL,
                            `Amount` DECIMAL(18,6) NULL,
                            `BusinessAccountId` INT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS ItemContractDetail
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `ItemKeyId` VARCHAR(50) NULL,
                            `ComponentKeyId` VARCHAR(50) NULL,
                            `DetailType` INT NULL,
                            `MaxValue` DECIMAL(18,6) NULL,
                            `MaxQuantity` DECIMAL(18,6) NULL,
                            `AttributeCode` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ManualItemPriceChanges
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `ItemKeyId` VARCHAR(50) NULL,
                            `AttributeCode` VARCHAR(255) NULL,
                            `PreviousNetPrice` DECIMAL(18,6) NULL,
                            `PreviousPrice` DECIMAL(18,6) NULL,
                            `Price` DECIMAL(18,6) NULL,
                            `NetPrice` DECIMAL(18,6) NULL,
                            `PriceLine` INT NULL,
                            `UserId` INT NULL,
                            `TerminalId` INT NULL,
                            `ChangeDate` DATETIME NULL,
                            PRIMARY KEY (Id)
                        );
                    ";
        }

        /// <summary>
        /// Returns no statements for the post-execute phase, so none of the tables created above,
        /// from ItemStock through ManualItemPriceChanges, gets starting rows from this class.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            // An empty string rather than null is returned, the same as GetPostExecuteCommands in
            // MySqlInitFirstVersion8 and both command methods of MySqlInitDevelopment.
            return "";
        }
    }
}
