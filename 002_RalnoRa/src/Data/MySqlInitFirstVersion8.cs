using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Base de datos de partida: delivery, production orders, entity addresses and types, appointments
    /// </summary>
    public class MySqlInitFirstVersion8 : DatabaseInitializerBase
    {
        public MySqlInitFirstVersion8(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Tables in their plainest form: the key and the columns the program's SQL uses that no
        /// later step adds. Every statement is CREATE TABLE IF NOT EXISTS, so it can be re-run.
        /// </summary>
        public override string GetExecuteCommands()
        {
            return @"
                    CREATE TABLE IF NOT EXISTS DeliveryStatus
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            OrderDate DATETIME NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DeliveryItem
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            DeliveryStatusId INT NULL,
                            Description VARCHAR(255) NULL,
                            GroupNumber INT NULL,
                            ItemKeyId VARCHAR(25) NULL,
                            OrderNumber INT NULL,
                            Price DECIMAL(18,6) NULL,
                            ProductionOrder INT NULL,
                            Quantity DECIMAL(18,6) NULL,
                            Status INT NULL,
                            Type INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DeliveryRegion
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            Description VARCHAR(255) NULL,
                            Type INT NULL,
                            Value DECIMAL(18,6) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS DeliveryBlackList
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            Description VARCHAR(255) NULL,
                            Phone VARCHAR(50) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CustomerAddress
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            Address VARCHAR(255) NULL,
                            City VARCHAR(255) NULL,
                            Complement VARCHAR(255) NULL,
                            CustomerKeyId VARCHAR(50) NULL,
                            DeliveryRegionId INT NULL,
                            Neighborhood VARCHAR(255) NULL,
                            Number INT NULL,
                            Reference VARCHAR(255) NULL,
                            ZipCode VARCHAR(50) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ProductionOrder
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            Number INT NULL,
                            SerieId INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS ProductionOrderDetail
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            ProductionOrderId INT NULL,
                            ItemKeyId VARCHAR(50) NULL,
                            Quantity DECIMAL(18,6) NULL,
                            ItemUnitPrice DECIMAL(18,6) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS EntityAddresses
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS EntitiesTypes
                        (
                            EntityKeyId VARCHAR(25) NULL,
                            EntityTypeId INT NULL
                        );

                    CREATE TABLE IF NOT EXISTS AddressType
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            Description VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS AccountType
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            Description VARCHAR(255) NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS Appointment
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CashierAccountSessionDeclarations
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS CashierDeclarationsCorrection
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS FixedExpensesAndRevenues
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS XDDiscoOnlineSession
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
                            session INT NULL,
                            PRIMARY KEY (Id)
                        );

                    CREATE TABLE IF NOT EXISTS MobileInventoryItemSerialNumbers
                        (
                            Id INT NOT NULL AUTO_INCREMENT,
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
