using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Base de datos de partida: settings, reports, scheduled tasks and logs
    /// </summary>
    public class MySqlInitFirstVersion9 : DatabaseInitializerBase
    {
        public MySqlInitFirstVersion9(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbInt("Items", "NcmCode", true, "0"));
            AddDatabaseColumn(new DbVarchar("Entities", "EntityGuid", 50, true));
            AddDatabaseColumn(new DbInt("Items", "NcmRegion", true, "0"));
            AddDatabaseColumn(new DbInt("Items", "CestCode", true, "0"));
            AddDatabaseColumn(new DbInt("Items", "CofinsOutCode", true, "0"));
            AddDatabaseColumn(new DbInt("Items", "PisOutCode", true, "0"));
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Tables in their plainest form: the key and the columns the program's SQL uses that no
        /// later step adds. Every statement is CREATE TABLE IF NOT EXISTS, so it can be re-run.
        /// </summary>
        public override string GetExecuteCommands()
        {
            return @"
                    CREATE TABLE IF NOT EXISTS ScheduledTasks
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            Status INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DynamicReportTypes
                        (
                            Guid VARCHAR(50) NULL,
                            ReportType INT NULL
                        );

                    CREATE TABLE IF NOT EXISTS DynamicReport
                        (
                            Guid VARCHAR(50) NOT NULL,
                            Name VARCHAR(255) NULL,
                            ReportData LONGTEXT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS DynamicReportReference
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            DynamicReportGuid VARCHAR(50) NULL,
                            ReferenceGuid VARCHAR(50) NULL,
                            ReportType INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ExtraTablesAndFieldsSettings
                        (
                            AllowInDocuments TINYINT(1) NULL,
                            AssetsType INT NULL,
                            Data LONGTEXT NULL,
                            Description VARCHAR(255) NULL,
                            Guid VARCHAR(50) NOT NULL,
                            PermissionType INT NULL,
                            TypeName VARCHAR(255) NULL,
                            UserId INT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS FilterAndViewSettings
                        (
                            AssetsType INT NULL,
                            Description VARCHAR(255) NULL,
                            FilterAndViewData LONGTEXT NULL,
                            Guid VARCHAR(50) NOT NULL,
                            PermissionType INT NULL,
                            TypeName VARCHAR(255) NULL,
                            UserId INT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS ExtraTableReportConfig
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            ConfigData LONGTEXT NULL,
                            DynamicReportGuid VARCHAR(50) NULL,
                            ExtraTableGuid VARCHAR(50) NULL,
                            TypeName VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS AssetsGroupPermissions
                        (
                            GroupId INT NULL,
                            Guid VARCHAR(50) NOT NULL,
                            PRIMARY KEY (Guid)
                        );

                    CREATE TABLE IF NOT EXISTS EmailConfigurationUsage
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            EmailConfigurationId INT NULL,
                            EntityId INT NULL,
                            EntityTypeId INT NULL,
                            FunctionId INT NULL,
                            Layout LONGTEXT NULL,
                            Recipients TEXT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DocumentExtraFieldReference
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            BaseTypeName VARCHAR(255) NULL,
                            DetailGuid VARCHAR(50) NULL,
                            DocGuid VARCHAR(50) NULL,
                            ExtraFieldRegistryId INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CloudEventLog
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS RecordAudit
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CacExtract
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS SaftExportation
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CommandExecutionLog
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS PersonalDataExportLog
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DataOperationLog
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS scheduler_resources
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            Description VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );
                    ";
        }

        public override string GetPostExecuteCommands()
        {
            return "";
        }
    }
}
