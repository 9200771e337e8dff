/*
 * Extends a MySQL database in one schema step: six columns for the Entities table are registered
 * through the column dictionary, and a single string of CREATE TABLE IF NOT EXISTS statements
 * creates delivery, customer and entity address, production order, account category and heading,
 * appointment, cashier declaration, fixed expense and other tables. Entities is not among the
 * tables this step creates, so its new columns come only through the dictionary. The constructor
 * hands the MySqlDA and Version201735 to DatabaseInitializerBase, and the class keeps no fields of
 * its own. GetColumnCreationDictionary calls AddDatabaseColumn each time it runs, while the other
 * two methods return fixed text.
 */
using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Base de datos de partida: delivery, production orders, entity addresses and types, appointments
    /// </summary>
    public class MySqlInitFirstVersion8 : DatabaseInitializerBase
    {
        /// <summary>
        /// Passes the same Version201735 value as MySqlInitFirstVersion7; nothing in either class
        /// decides which of the two runs first.
        /// </summary>
        public MySqlInitFirstVersion8(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735) { }

        /// <summary>
        /// Each call registers one Entities column before the inherited dictionary is returned. The
        /// calls run every time this method is invoked, so calling it twice repeats all six
        /// registrations, and how a repeated table and column pair is handled rests with
        /// AddDatabaseColumn.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // The length 200 matches EntityAddresses.AddressLine2 VARCHAR(200) below; the trailing
            // true is passed in every one of the six calls.
            AddDatabaseColumn(new DbVarchar("Entities", "AddressLine2", 200, true));
            // The length 20 matches EntityAddresses.PortNumber VARCHAR(20), so a value from either
            // column fits the other.
            AddDatabaseColumn(new DbVarchar("Entities", "PortNumber", 20, true));
            // Only 100 here, while Complement in EntityAddresses and CustomerAddress is
            // VARCHAR(255), so text of 101 to 255 characters fits those tables but not this
            // column.
            AddDatabaseColumn(new DbVarchar("Entities", "Complement", 100, true));
            // Same gap as Complement: 100 here against VARCHAR(255) for Neighborhood in
            // EntityAddresses and CustomerAddress.
            AddDatabaseColumn(new DbVarchar("Entities", "Neighborhood", 100, true));
            // 255 matches Reference in both address tables, so this one address text column
            // carries no length difference.
            AddDatabaseColumn(new DbVarchar("Entities", "Reference", 255, true));
            // The only integer column of the six and the only call with the extra "0" argument;
            // the DeliveryRegionId columns of EntityAddresses and CustomerAddress are nullable INT
            // with no default.
            AddDatabaseColumn(new DbInt("Entities", "DeliveryRegionId", true, "0"));
            // The returned dictionary is the inherited one, holding whatever the six calls above
            // put in it together with anything it held before.
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Tables in their plainest form: the key and the columns the program's SQL uses that no
        /// later step adds. Every statement is CREATE TABLE IF NOT EXISTS, so it can be re-run.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // ProductionOrder, ProductionOrderDetail and MobileInventoryItemSerialNumbers are
            // keyed by a caller-supplied Guid, and AccountCategory and AccountHeading by an Id
            // without AUTO_INCREMENT, so inserts into these must supply the key.
            // AccountCategory.ParentId is NOT NULL DEFAULT 0, so a row inserted without it stores
            // 0. EntitiesTypes has no key, so inserting the same EntityKeyId and EntityTypeId
            // twice yields two rows. DeliveryItem keeps Price and Quantity as VARCHAR beside a
            // DECIMAL QuantityDecimal; Observations, RecurrenceInfo and ReminderInfo are TEXT and
            // can exceed 255 characters. XDfree01, XDfree02 and XDfree03 share one shape.
            return @"
                    CREATE TABLE IF NOT EXISTS DeliveryStatus
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `OrderDate` DATETIME NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DeliveryItem
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `DeliveryStatusId` INT NULL,
                            `Description` VARCHAR(255) NULL,
                            `GroupNumber` INT NULL,
                            `ItemKeyId` VARCHAR(25) NULL,
                            `OrderNumber` INT NULL,
                            `Price` VARCHAR(255) NULL,
                            `ProductionOrder` INT NULL,
                            `Quantity` VARCHAR(255) NULL,
                            `Status` VARCHAR(255) NULL,
                            `Type` VARCHAR(255) NULL,
                            `QuantityDecimal` DECIMAL(18,6) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DeliveryRegion
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Description` VARCHAR(255) NULL,
                            `Type` INT NULL,
                            `Value` DECIMAL(18,6) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DeliveryBlackList
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Description` VARCHAR(255) NULL,
                            `Phone` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CustomerAddress
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Address` VARCHAR(255) NULL,
                            `City` VARCHAR(255) NULL,
                            `Complement` VARCHAR(255) NULL,
                            `CustomerKeyId` VARCHAR(50) NULL,
                            `DeliveryRegionId` INT NULL,
                            `Neighborhood` VARCHAR(255) NULL,
                            `Number` INT NULL,
                            `Reference` VARCHAR(255) NULL,
                            `ZipCode` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ProductionOrder
                        (
                            `Number` INT NULL,
                            `SerieId` INT NULL,
                            `AttributeCode` VARCHAR(50) NULL,
                            `CompositeType` INT NULL,
                            `CreationDate` DATETIME NULL,
                            `finalDate` DATETIME NULL,
                            `FinalWarehouseId` INT NULL,
                            `Guid` VARCHAR(50) NOT NULL,
                            `IsDeleted` TINYINT(1) NULL,
                            `ItemKeyId` VARCHAR(50) NULL,
                            `MaterialsWarehouseId` INT NULL,
                            `Observations` TEXT NULL,
                            `ProductionDate` DATETIME NULL,
                            `ProductionQuantity` DECIMAL(18,6) NULL,
                            `ProductionState` INT NULL,
                            `ProductionWarehouseId` INT NULL,
                            `UserId` INT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS ProductionOrderDetail
                        (
                            `ProductionOrderId` INT NULL,
                            `ItemKeyId` VARCHAR(50) NULL,
                            `Quantity` DECIMAL(18,6) NULL,
                            `ItemUnitPrice` DECIMAL(18,6) NULL,
                            `AttributeCode` VARCHAR(50) NULL,
                            `Guid` VARCHAR(50) NOT NULL,
                            `IsWastedProduct` TINYINT(1) NULL,
                            `ProductionOrderGuid` VARCHAR(50) NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS EntityAddresses
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `AddressType` INT NULL,
                            `EntityType` INT NULL,
                            `EntityKeyId` VARCHAR(25) NULL,
                            `AddressLine1` VARCHAR(200) NULL,
                            `AddressLine2` VARCHAR(200) NULL,
                            `PortNumber` VARCHAR(20) NULL,
                            `Neighborhood` VARCHAR(255) NULL,
                            `Complement` VARCHAR(255) NULL,
                            `Reference` VARCHAR(255) NULL,
                            `DeliveryRegionId` INT NULL,
                            `City` VARCHAR(255) NULL,
                            `PostalCode` VARCHAR(20) NULL,
                            `Country` VARCHAR(20) NULL,
                            `State` VARCHAR(255) NULL,
                            `Latitude` VARCHAR(50) NULL,
                            `Longitude` VARCHAR(50) NULL,
                            `MunicipalCode` INT NULL,
                            `SensitiveDataLevel` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS EntitiesTypes
                        (
                            `EntityKeyId` VARCHAR(25) NULL,
                            `EntityTypeId` INT NULL
                        );

                    CREATE TABLE IF NOT EXISTS AddressType
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Description` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS AccountType
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Description` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS AccountCategory
                        (
                            Id INT NOT NULL,
                            `ParentId` INT NOT NULL DEFAULT 0,
                            `Name` VARCHAR(255) NULL,
                            `Description` VARCHAR(255) NULL,
                            `PictureId` VARCHAR(50) NULL,
                            `ThumbId` VARCHAR(50) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS AccountHeading
                        (
                            Id INT NOT NULL,
                            `Name` VARCHAR(255) NULL,
                            `Description` VARCHAR(255) NULL,
                            `PictureId` VARCHAR(50) NULL,
                            `ThumbId` VARCHAR(50) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS Appointment
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `EventType` INT NULL,
                            `Label` BIGINT NULL,
                            `AllDay` TINYINT(1) NULL,
                            `ResourceId` INT NULL,
                            `RecurrenceInfo` TEXT NULL,
                            `Status` INT NULL,
                            `Description` VARCHAR(255) NULL,
                            `EndTime` DATETIME NULL,
                            `Location` VARCHAR(255) NULL,
                            `ReminderInfo` TEXT NULL,
                            `StartTime` DATETIME NULL,
                            `Subject` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CashierAccountSessionDeclarations
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Amount` DECIMAL(18,6) NULL,
                            `CashierAccountSessionGuid` VARCHAR(50) NULL,
                            `CurrencyId` INT NULL,
                            `Description` VARCHAR(255) NULL,
                            `PaymentGroupId` INT NULL,
                            `PaymentTypeId` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CashierDeclarationsCorrection
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `BusinessAccountId` INT NULL,
                            `CashierAccountSessionGuid` VARCHAR(50) NULL,
                            `CorrectedAmount` DECIMAL(18,6) NULL,
                            `CorrectedDate` DATETIME NULL,
                            `CorrectedUserId` INT NULL,
                            `CorrectionReason` VARCHAR(255) NULL,
                            `CurrencyId` INT NULL,
                            `OriginalAmount` DECIMAL(18,6) NULL,
                            `PaymentGroupId` INT NULL,
                            `PaymentTypeId` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS FixedExpensesAndRevenues
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `BusinessAccountId` INT NULL,
                            `Name` VARCHAR(255) NULL,
                            `AccountHeadingId` INT NULL,
                            `AccountCategoryId` INT NULL,
                            `CreationDate` DATETIME NULL,
                            `PaymentDate` DATETIME NULL,
                            `LastMovementDate` DATETIME NULL,
                            `NextMovementDate` DATETIME NULL,
                            `EntityType` INT NULL,
                            `EntityKeyId` VARCHAR(50) NULL,
                            `BalanceType` INT NULL,
                            `Amount` DECIMAL(18,6) NULL,
                            `CurrencyId` INT NULL,
                            `CurrencyRate` DECIMAL(18,6) NULL,
                            `DocReferences` VARCHAR(255) NULL,
                            `DocumentTypeId` INT NULL,
                            `DocumentSerieId` INT NULL,
                            `DocumentNumber` INT NULL,
                            `IsPending` TINYINT(1) NULL,
                            `HasDocument` TINYINT(1) NULL,
                            `IsPeriodic` TINYINT(1) NULL,
                            `IsPaused` TINYINT(1) NULL,
                            `RecurrenceType` INT NULL,
                            `InitialDate` DATETIME NULL,
                            `FinalDate` DATETIME NULL,
                            `DailyValue` INT NULL,
                            `OnEach` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS XDDiscoOnlineSession
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `session` DATETIME NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS MobileInventoryItemSerialNumbers
                        (
                            `AttributeCode` VARCHAR(50) NULL,
                            `BatchGuid` VARCHAR(50) NULL,
                            `Guid` VARCHAR(50) NOT NULL,
                            `Identifier1` VARCHAR(255) NULL,
                            `Identifier2` VARCHAR(255) NULL,
                            `Identifier3` VARCHAR(255) NULL,
                            `ItemKeyId` VARCHAR(50) NULL,
                            `MobileInventoryGuid` VARCHAR(50) NULL,
                            `MobileInventoryItemGuid` VARCHAR(50) NULL,
                            `SerialNumberType` INT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS XDfree01
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `KeyId` VARCHAR(25) NULL,
                            `Name` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS XDfree02
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `KeyId` VARCHAR(25) NULL,
                            `Name` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS XDfree03
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `KeyId` VARCHAR(25) NULL,
                            `Name` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );
                    ";
        }

        /// <summary>
        /// No post-execute statements, so AddressType, AccountType, DeliveryRegion and the other
        /// tables created above get no rows from this class.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            // The same empty return that MySqlInitFirstVersion7 and MySqlInitDevelopment use for a
            // step with nothing to run.
            return "";
        }
    }
}
