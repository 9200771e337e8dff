/*
 * Lays out the first version of the MySQL schema: settings, dynamic reports, scheduled tasks,
 * audit and log tables, plus a few columns added to existing tables. Its three overrides each hand
 * back one piece of work. GetColumnCreationDictionary queues columns through AddDatabaseColumn and
 * returns the inherited ColumnCreationDictionary. GetExecuteCommands returns one string of CREATE
 * TABLE statements separated by semicolons. GetPostExecuteCommands returns nothing. The class
 * keeps no state of its own beyond what DatabaseInitializerBase holds, so the order in which the
 * three are called is up to that base and its caller.
 */
using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Base de datos de partida: settings, reports, scheduled tasks and logs
    /// </summary>
    public class MySqlInitFirstVersion9 : DatabaseInitializerBase
    {
        /// <summary>
        /// The only thing this constructor adds is the version tag passed to the base,
        /// Version201735. The other initializers here pass Version202402, so this script carries
        /// the earlier value.
        /// </summary>
        public MySqlInitFirstVersion9(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735) { }

        /// <summary>
        /// Each call queues the six column definitions below into the inherited
        /// ColumnCreationDictionary and then returns that same dictionary, so the caller gets
        /// whatever the base has collected.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Five of the six definitions are DbInt columns on Items, and each passes true and the
            // text "0" as its last two arguments.
            AddDatabaseColumn(new DbInt("Items", "NcmCode", true, "0"));
            // This is the one DbVarchar column, EntityGuid on Entities, with a length of 50. That
            // matches the VARCHAR(50) used for the Guid keys in the tables created below.
            AddDatabaseColumn(new DbVarchar("Entities", "EntityGuid", 50, true));
            // NcmRegion sits beside NcmCode on Items and uses the same arguments.
            AddDatabaseColumn(new DbInt("Items", "NcmRegion", true, "0"));
            // CestCode is another integer column on Items, with the same pattern of arguments.
            AddDatabaseColumn(new DbInt("Items", "CestCode", true, "0"));
            // CofinsOutCode follows the same integer pattern as the Items columns above.
            AddDatabaseColumn(new DbInt("Items", "CofinsOutCode", true, "0"));
            // PisOutCode is the last Items column queued. Its arguments are the same as the other
            // DbInt lines.
            AddDatabaseColumn(new DbInt("Items", "PisOutCode", true, "0"));
            // The returned dictionary is the inherited field itself, so it holds whatever
            // AddDatabaseColumn put in it, including anything queued before this call.
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Tables in their plainest form: the key and the columns the program's SQL uses that no
        /// later step adds. Every statement is CREATE TABLE IF NOT EXISTS, so it can be re-run.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // In MySQL, IF NOT EXISTS skips a table that already exists even when its columns
            // differ, so editing a column list here changes only new databases. Existing ones need
            // a column entry in GetColumnCreationDictionary instead. Most tables are keyed by a
            // text Id or Guid, or by an AUTO_INCREMENT integer. DynamicReportTypes has no key at
            // all. AssetsGroupPermissions has only a plain KEY on Guid, which allows repeats, for
            // example one Guid listed under several GroupId values. DataOperationLog's Id is
            // AUTO_INCREMENT, but DataOperationLogProvider writes explicit Id values, and MySQL
            // accepts those.
            return @"
                    CREATE TABLE IF NOT EXISTS ScheduledTasks
                        (
                            Id VARCHAR(50) NOT NULL,
                            `Status` INT NULL,
                            `Description` VARCHAR(255) NULL,
                            `Settings` LONGTEXT NULL,
                            `Active` TINYINT(1) NULL,
                            `ConfiguredEmailId` VARCHAR(50) NULL,
                            `DaysOfMonth` INT NULL,
                            `DaysOfWeek` INT NULL,
                            `EmailToNotify` VARCHAR(255) NULL,
                            `EndDate` DATETIME NULL,
                            `Frequency` INT NULL,
                            `IsEnabledToNotifyByEmail` TINYINT(1) NULL,
                            `IsEnabledToNotifyBySMS` TINYINT(1) NULL,
                            `MinutesInterval` INT NULL,
                            `Months` INT NULL,
                            `PhoneNumberToNotify` VARCHAR(255) NULL,
                            `StartTime` DATETIME NULL,
                            `TaskSchedulerId` VARCHAR(50) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS HistoryTaskScheduler
                        (
                            Id VARCHAR(50) NOT NULL,
                            `TaskId` VARCHAR(50) NULL,
                            `StartDate` DATETIME NULL,
                            `StartTime` DATETIME NULL,
                            `Occurrence` VARCHAR(255) NULL,
                            `Terminal` VARCHAR(50) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DynamicReportTypes
                        (
                            `Guid` VARCHAR(50) NULL,
                            `TypeName` VARCHAR(255) NULL
                        );

                    CREATE TABLE IF NOT EXISTS DynamicReport
                        (
                            `Guid` VARCHAR(50) NOT NULL,
                            `Name` VARCHAR(255) NULL,
                            `Description` VARCHAR(255) NULL,
                            `ReportType` INT NULL,
                            `ReportData` LONGTEXT NULL,
                            `UserId` INT NULL,
                            `PermissionType` INT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS DynamicReportReference
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `DynamicReportGuid` VARCHAR(50) NULL,
                            `ReferenceGuid` VARCHAR(50) NULL,
                            `ReportType` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ExtraTablesAndFieldsSettings
                        (
                            `AllowInDocuments` TINYINT(1) NULL,
                            `AssetsType` INT NULL,
                            `Data` VARCHAR(255) NULL,
                            `Description` VARCHAR(255) NULL,
                            `Guid` VARCHAR(255) NOT NULL,
                            `PermissionType` INT NULL,
                            `TypeName` VARCHAR(255) NULL,
                            `UserId` INT NULL,
                            `Label` VARCHAR(255) NULL,
                            `OwnerType` INT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS FilterAndViewSettings
                        (
                            `AssetsType` INT NULL,
                            `Description` VARCHAR(255) NULL,
                            `FilterAndViewData` VARCHAR(255) NULL,
                            `Guid` VARCHAR(255) NOT NULL,
                            `PermissionType` INT NULL,
                            `TypeName` VARCHAR(255) NULL,
                            `UserId` INT NULL,
                            `Version` VARCHAR(255) NULL,
                            `SaveId` VARCHAR(255) NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS ExtraTableReportConfig
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `ConfigData` LONGTEXT NULL,
                            `DynamicReportGuid` VARCHAR(50) NULL,
                            `ExtraTableGuid` VARCHAR(50) NULL,
                            `TypeName` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS AssetsGroupPermissions
                        (
                            `GroupId` INT NULL,
                            `Guid` VARCHAR(50) NOT NULL,
                            KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS EmailConfigurationUsage
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `EmailConfigurationId` INT NULL,
                            `EntityId` INT NULL,
                            `EntityTypeId` INT NULL,
                            `FunctionId` INT NULL,
                            `Layout` LONGTEXT NULL,
                            `Recipients` TEXT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DocumentExtraFieldReference
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `BaseTypeName` VARCHAR(255) NULL,
                            `DetailGuid` VARCHAR(50) NULL,
                            `DocGuid` VARCHAR(50) NULL,
                            `ExtraFieldRegistryId` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CloudEventLog
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Date` DATETIME NULL,
                            `EventCategory` VARCHAR(255) NULL,
                            `EventType` VARCHAR(255) NULL,
                            `Message` TEXT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS RecordAudit
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `TerminalId` INT NULL,
                            `UserId` INT NULL,
                            `ObjectId` VARCHAR(255) NULL,
                            `ObjectType` VARCHAR(255) NULL,
                            `OperationType` VARCHAR(255) NULL,
                            `MachineId` VARCHAR(255) NULL,
                            `MachineIp` VARCHAR(255) NULL,
                            `TimeStamp` DATETIME NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CacExtract
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `BalanceCredit` VARCHAR(255) NULL,
                            `BalanceDebt` VARCHAR(255) NULL,
                            `CurrencyId` INT NULL,
                            `CustomerKeyId` VARCHAR(50) NULL,
                            `CustomerName` VARCHAR(255) NULL,
                            `Description` VARCHAR(255) NULL,
                            `DocNumber` INT NULL,
                            `ExpirationDate` DATETIME NULL,
                            `LicenseAdress` VARCHAR(255) NULL,
                            `LicenseCity` VARCHAR(255) NULL,
                            `LicenseCompanyName` VARCHAR(255) NULL,
                            `LicenseCountry` VARCHAR(255) NULL,
                            `LicensePostalCode` VARCHAR(255) NULL,
                            `LicenseVat` VARCHAR(255) NULL,
                            `MovementCredit` VARCHAR(255) NULL,
                            `MovementDebt` VARCHAR(255) NULL,
                            `RegisterDate` DATETIME NULL,
                            `SerieId` INT NULL,
                            `TotalBalanceCredit` DECIMAL(18,6) NULL,
                            `TotalBalanceDebt` DECIMAL(18,6) NULL,
                            `TotalMovementCredit` DECIMAL(18,6) NULL,
                            `TotalMovementDebt` DECIMAL(18,6) NULL,
                            `Type` INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CommandExecutionLog
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `UserId` INT NULL,
                            `CommandId` VARCHAR(255) NULL,
                            `ViewId` VARCHAR(255) NULL,
                            `Terminal` INT NULL,
                            `OSDate` DATETIME NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS PersonalDataExportLog
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `UserId` INT NULL,
                            `ViewId` VARCHAR(255) NULL,
                            `FileExtension` VARCHAR(255) NULL,
                            `Terminal` INT NULL,
                            `OSDate` DATETIME NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DataOperationLog
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `UserId` INT NULL,
                            `Terminal` INT NULL,
                            `DataType` VARCHAR(255) NULL,
                            `OperationFlags` INT NULL,
                            `KeyId` VARCHAR(255) NULL,
                            `OSDate` DATETIME NULL,
                            `FullOperationLog` BOOLEAN NULL,
                            `ObjectState` LONGTEXT NULL,
                            `CheckSum` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS scheduler_resources
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            `Description` VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DatabaseResources
                        (
                            `Id` VARCHAR(50) NOT NULL,
                            `Content` LONGBLOB NULL,
                            `ManagerVersion` INT NULL,
                            PRIMARY KEY (Id)
                        );
                    ";
        }

        /// <summary>
        /// This script has no follow-up statements, so the empty string below is all there is to
        /// run after the main commands.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            // Returning an empty string rather than null keeps the return type simple for callers
            // that concatenate or run the text.
            return "";
        }
    }
}
