/*
 * Defines the schema additions of one MySQL database initializer, built on the database passed to
 * the constructor and tied to DbScriptRunFromVersion.Version201735. GetColumnCreationDictionary
 * hands column descriptors to the inherited AddDatabaseColumn, AddDatabaseColumnToHeaders and
 * AddDatabaseColumnToBodysVersion2 helpers, then returns the inherited ColumnCreationDictionary,
 * so its state lives in the base class. GetExecuteCommands returns a single concatenated script of
 * CREATE TABLE IF NOT EXISTS statements for whole tables, and GetPostExecuteCommands returns an
 * empty script. IF NOT EXISTS leaves a table that is already present untouched, so editing a
 * CREATE statement does not change that table; column descriptors are listed separately.
 */
using System;
using System.Collections.Generic;

namespace  RalnoRa.Data 
{
    /// <summary>
    /// Base de datos de partida (Última actualización)
    /// </summary>
    public class MySqlInitFirstVersion6 : DatabaseInitializerBase
    {
        /// <summary>
        /// Crea la base de datos de partida
        /// </summary>
        /// <param name="db">Base de datos</param>
        public MySqlInitFirstVersion6(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735) { }

        /// <summary>
        /// Modelo de datos
        /// </summary>
        /// <returns>Modelo de datos</returns>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            
            //Descuento de servicio
            this.AddDatabaseColumn(new DbBool("XConfig", "DeliveryServiceTax", true, "0"));

            //Zonas de venda e tabelas de preços para um cliente
            if (this.Database.TableExists("Customers"))
            {
                // Only these three Customers columns sit behind a TableExists check; every other
                // descriptor in this method is passed on without first checking for its table.
                // RegionId defaults to 1, the same default that XConfig.RegionId gets below.
                this.AddDatabaseColumn(new DbInt("Customers", "RegionId", true, "1"));
                // PriceLine defaults to 0, while XConfig.ICPriceLine defaults to 1. Items gets
                // five sales price columns, NetPrice1 to NetPrice5, further down.
                this.AddDatabaseColumn(new DbInt("Customers", "PriceLine", true, "0"));
                // Like most varchar descriptors here, this one passes null as its default. The
                // exceptions pass quoted SQL literals: UpdateNetwork, AccountType and
                // CrmQuery.Description use "''", and ReportLayout uses "'Default'".
                this.AddDatabaseColumn(new DbVarchar("Customers", "IdentificationNumber", 50, true, null));
            }

            // Same column name and default 1 as Customers.RegionId, but added without the
            // Customers existence check.
            this.AddDatabaseColumn(new DbInt("XConfig", "RegionId", true, "1"));
           
            this.AddDatabaseColumn(new DbBool("XConfigOfferSystem", "Active", true, "0"));

            //Capacidades dos artigos
            this.AddDatabaseColumn(new DbDecimal("Items", "Capacity", 18, 6, true, "0"));
            // Capacity is decimal(18,6), which holds 12 integer digits and 6 decimals, so its
            // largest value is 999999999999.999999. CapacityUnit starts at 1 while Capacity starts
            // at 0.
            this.AddDatabaseColumn(new DbInt("Items", "CapacityUnit", true, "1"));
            
            //Opcional na impressão de tag de mesa
            this.AddDatabaseColumn(new DbBool("Items", "RequiresQuantity", true, ""));

            //Multiplas tags atribuidas a um mesmo objeto
            this.AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "CardSerieId", true, ""));
            // The same CardSerieId descriptor goes to the objects table and to its History table,
            // so both carry the column with identical settings. Change the two together.
            this.AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjectsHistory", "CardSerieId", true, ""));

            //Modo de leitura do código de barras do cartão de cliente
            this.AddDatabaseColumn(new DbBool("XConfigTerminals", "ReadNumberOnly", true, "0"));

            //Meio de pagamento para compras de colaborador
            this.AddDatabaseColumn(new DbVarchar("InvoicePaymentDetails", "PaymentMechanism", 25, true, null));

            //Variavel de troco e gorjeta
            this.AddDatabaseColumn(new DbBool("InvoicePaymentDetails", "IsChange", true, "0"));
            // TipValue has the same decimal(18,6) shape as the other money columns in this method,
            // so a tip of 12.5 is stored as 12.500000.
            this.AddDatabaseColumn(new DbDecimal("InvoicePaymentDetails", "TipValue", 18, 6, true, "0"));

            //Permitir inserir artigos a seguir ao pedido principal
            this.AddDatabaseColumn(new DbBool("Items", "FollowItem", true, "1"));

            //Multiplas tags atribuidas a um mesmo objeto
            this.AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "SaleZoneAreaObjectId1", true, ""));
            // SaleZoneAreaObjectId1 and SaleZoneAreaObjectId2 are two fixed integer columns on the
            // same row, both declared with identical settings.
            this.AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "SaleZoneAreaObjectId2", true, ""));

            //Email data
            this.AddDatabaseColumn(new DbText("EmailConfiguration", "EmailSubject", false, ""));
            // EmailSubject and EmailBody are text columns declared with false as the flag and an
            // empty default string, unlike the varchar descriptors that pass null.
            this.AddDatabaseColumn(new DbText("EmailConfiguration", "EmailBody", false, ""));

            //Descuentos do serviço antes do desconto global
            this.AddDatabaseColumn(new DbBool("XConfig", "ServiceTaxAfterDiscount", true, "1"));

            //Porcentajes de pagamento no cabeçalho
            this.AddDatabaseColumnToHeaders(new DbInt("DocumentsHeaders", "PaymentModeId", true, "0"));
            // In this method every DocumentsHeaders column goes through AddDatabaseColumnToHeaders
            // and every DocumentsBodys column through AddDatabaseColumnToBodysVersion2, never
            // through plain AddDatabaseColumn; new header or body columns should follow the same
            // routing. PaymentDivisionDiscount appears on both tables with the same decimal(18,6)
            // shape.
            this.AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "PaymentDivisionDiscount", 18, 6, true, "0"));

            //Opção de separar o pagamento nos artigos
            this.AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "PaymentDivisionDiscount", 18, 6, true, "0"));

            //Informações da Entity associada ao recibo
            this.AddDatabaseColumn(new DbVarchar("ReceiptsHeaders", "EntityDescription", 100, true, null));

            //Service taxes
            this.AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "ServiceTaxValue", 12, 6, true, "0"));
            // ServiceTaxValue is decimal(12,6) rather than (18,6), which leaves 6 integer digits.
            // A value above 999999.999999 does not fit, whereas the header's TotalServiceTax uses
            // (18,6).
            this.AddDatabaseColumnToBodysVersion2(new DbInt("DocumentsBodys", "ServiceTaxUserId", true, "0"));
            // Header-level service tax total. The body's ServiceTaxUserId above defaults to 0.
            this.AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "TotalServiceTax", 18, 6, true, "0"));
            // UsingServiceTax defaults to 1. The XConfig table also holds the service tax settings
            // DeliveryServiceTax and ServiceTaxAfterDiscount above and ServiceTaxType and
            // ServiceTaxRule below.
            this.AddDatabaseColumn(new DbBool("XConfig", "UsingServiceTax", true, "1"));
            this.AddDatabaseColumn(new DbBool("XConfig", "ServiceTaxType", true, "0"));
            // ServiceTaxType is a boolean defaulting to 0, whereas ServiceTaxRule is an integer
            // defaulting to 1, so the rule can take more than two values.
            this.AddDatabaseColumn(new DbInt("XConfig", "ServiceTaxRule", true, "1"));

            //Campo de consumo interno no artigo para documentos de venda
            this.AddDatabaseColumn(new DbBool("SeriesDiscount", "InternalConsumption", true, "0"));

            //Colunas para os pedidos de compra o consumo interno
            //Internal consumption
            this.AddDatabaseColumn(new DbInt("XConfig", "ICDocumentTypeId", true, "0"));
            // ICPriceLine defaults to 1, while ICDocumentTypeId and ICPaymentTypeId both default
            // to 0.
            this.AddDatabaseColumn(new DbInt("XConfig", "ICPriceLine", true, "1"));
            this.AddDatabaseColumn(new DbInt("XConfig", "ICPaymentTypeId", true, "0"));

            ////////Campos para a gestão do consumo interno
            this.AddDatabaseColumn(new DbBool("Users", "InternalConsumption", true, "0"));
            // ICCustomerKeyId is a 25-character varchar, the same width as
            // InvoicePaymentDetails.PaymentMechanism, and defaults to null.
            this.AddDatabaseColumn(new DbVarchar("Users", "ICCustomerKeyId", 25, true, null));

            //versão 2

            /////////////// Novas colunas XDStorge
            //Head with guid
            this.AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "Guid", 50, true, null));
            // The header Guid above is varchar(50), wide enough for the 36-character hyphenated
            // text form of a Guid; the body's DocumentGuid uses the same width.
            // HasTaxIncludedPrices defaults to 1.
            this.AddDatabaseColumnToHeaders(new DbBool("DocumentsHeaders", "HasTaxIncludedPrices", true, "1"));
            // DiscountPercent1 to DiscountPercent3 are repeated on DocumentsBodys with identical
            // decimal(18,6) settings, so header and body carry three parallel discount
            // percentages.
            this.AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "DiscountPercent1", 18, 6, true, "0"));
            this.AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "DiscountPercent2", 18, 6, true, "0"));
            this.AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "DiscountPercent3", 18, 6, true, "0"));
            this.AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "LineDiscountAmount", 18, 6, true, "0"));
            // PaidAmount and AdvancementAmount follow the same decimal(18,6), default 0 shape as
            // every other amount in this header block.
            this.AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "PaidAmount", 18, 6, true, "0"));
            this.AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "AdvancementAmount", 18, 6, true, "0"));
            // TotalNetAmount and TotalTaxAmount also exist on the bodies, which add TotalAmount.
            // All of them are decimal(18,6) with default 0.
            this.AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "TotalNetAmount", 18, 6, true, "0"));
            this.AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "TotalTaxAmount", 18, 6, true, "0"));

            //Bodys with guid
            this.AddDatabaseColumnToBodysVersion2(new DbVarchar("DocumentsBodys", "DocumentGuid", 50, true, null));
            // Body rows get their own Guid as well as DocumentGuid and ParentGuid. All three are
            // varchar(50) with a null default, matching the header Guid width.
            this.AddDatabaseColumnToBodysVersion2(new DbVarchar("DocumentsBodys", "Guid", 50, true, null));
            this.AddDatabaseColumnToBodysVersion2(new DbVarchar("DocumentsBodys", "ParentGuid", 50, true, null));
            this.AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "NetPrice", 18, 6, true, "0"));
            // OriginWarehouse and DestinationWarehouse both default to 1.
            this.AddDatabaseColumnToBodysVersion2(new DbInt("DocumentsBodys", "OriginWarehouse", true, "1"));
            this.AddDatabaseColumnToBodysVersion2(new DbInt("DocumentsBodys", "DestinationWarehouse", true, "1"));
            this.AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "DiscountPercent1", 18, 6, true, "0"));
            this.AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "DiscountPercent2", 18, 6, true, "0"));
            this.AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "DiscountPercent3", 18, 6, true, "0"));
            this.AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "TotalNetAmount", 18, 6, true, "0"));
            this.AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "TotalTaxAmount", 18, 6, true, "0"));
            this.AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "TotalAmount", 18, 6, true, "0"));

            //Writte restrictions permission
            this.AddDatabaseColumn(new DbVarchar("UsersActionsConfig", "ActionKey", 255, true, null));

            //Document layout entities
            this.AddDatabaseColumn(new DbInt("EntityLayouts", "ContentType", true, "2"));
            // ContentType, HashCode and Thumbnail are also declared in the EntityLayouts CREATE
            // TABLE in GetExecuteCommands, while LayoutType and PrinterSettings exist only here.
            // That CREATE declares ContentType NOT NULL with no default, while this descriptor
            // gives it a default of 2, so keep both places in step when changing either.
            this.AddDatabaseColumn(new DbVarchar("EntityLayouts", "HashCode", 128, true, null));
            // MySQL MEDIUMBLOB holds up to 16 MB per value. The EntityLayouts CREATE statement
            // uses mediumblob for Thumbnail too, while Content there is longblob.
            this.AddDatabaseColumn(new DbMediumBlob("EntityLayouts", "Thumbnail", true, ""));
            this.AddDatabaseColumn(new DbInt("EntityLayouts", "LayoutType", true, "0"));
            this.AddDatabaseColumn(new DbMediumBlob("EntityLayouts", "PrinterSettings", true, ""));

            //Currencys
            this.AddDatabaseColumn(new DbInt("XConfigCurrency", "DecimalPlaces", true, "2"));
            // DecimalPlaces and DecimalItemPlaces are separate settings per currency, and both
            // default to 2.
            this.AddDatabaseColumn(new DbInt("XConfigCurrency", "DecimalItemPlaces", true, "2"));

            //Sales Price Lines
            this.AddDatabaseColumn(new DbDecimal("Items", "NetPrice1", 18, 6, true, "0"));
            // NetPrice1 to NetPrice5 are five sales price columns on Items, each decimal(18,6)
            // with default 0. PurchaseNetPrice below has the same shape.
            this.AddDatabaseColumn(new DbDecimal("Items", "NetPrice2", 18, 6, true, "0"));
            this.AddDatabaseColumn(new DbDecimal("Items", "NetPrice3", 18, 6, true, "0"));
            this.AddDatabaseColumn(new DbDecimal("Items", "NetPrice4", 18, 6, true, "0"));
            this.AddDatabaseColumn(new DbDecimal("Items", "NetPrice5", 18, 6, true, "0"));

            //Purchase Price Lines
            this.AddDatabaseColumn(new DbDecimal("Items", "PurchaseNetPrice", 18, 6, true, "0"));


            //Update network
            this.AddDatabaseColumn(new DbVarchar("XConfig", "UpdateNetwork", 50, false, "''"));

            //Versão 2.2
            this.AddDatabaseColumn(new DbBool("xconfigdocumentstypes", "KeepPDF", true, "0"));
            // Keep and KeepPDF are booleans defaulting to 0, as is SendEmail on the same table
            // further down. The descriptors spell the table both xconfigdocumentstypes and
            // XConfigDocumentsTypes.
            this.AddDatabaseColumn(new DbBool("xconfigdocumentstypes", "Keep", true, "0"));
            // Instances defaults to 3, where most integer settings in this method default to 0 or
            // 1.
            this.AddDatabaseColumn(new DbInt("xconfigdocumentstypes", "Instances", true, "3"));
            // String defaults are passed as SQL literals that carry their own quotes, so this
            // column defaults to the text Default. Compare the bare numeric defaults such as "3"
            // just above.
            this.AddDatabaseColumn(new DbVarchar("xconfigdocumentstypes", "ReportLayout", 45, true, "'Default'"));

            //Accout type on entity xd name
            this.AddDatabaseColumn(new DbVarchar("EntityExportation", "AccountType", 50, false, "''"));

            //Grid POS
            this.AddDatabaseColumn(new DbInt("XConfigTerminals", "GridTextSize", true, "9"));
            // GridTextSize defaults to 9 and GridCellHeight to 31 for each XConfigTerminals row.
            this.AddDatabaseColumn(new DbInt("XConfigTerminals", "GridCellHeight", true, "31"));

            //IsTaxIncluded
            this.AddDatabaseColumn(new DbBool("XConfigDocumentsTypes", "IsTaxIncluded", true, "1"));

            this.AddDatabaseColumn(new DbInt("emailconfiguration", "UserId", true, "0"));

            //Versão 2.3
            this.AddDatabaseColumn(new DbInt("ReceiptsHeaders", "NumberCopies", false, "0"));

            //Versão 2.4
            this.AddDatabaseColumn(new DbVarchar("CrmQuery", "Description", 50, false, "''"));
            // The CrmQuery.Description column added just above is not part of the CrmQuery CREATE
            // TABLE in GetExecuteCommands, so this descriptor list is the only place in this file
            // that defines it. StartupPasswordRequest defaults to 0.
            this.AddDatabaseColumn(new DbBool("Users", "StartupPasswordRequest", true, "0"));
            // BackupSchedule defaults to 30 for each terminal.
            this.AddDatabaseColumn(new DbInt("XConfigTerminals", "BackupSchedule", true, "30"));

            // Time and EndTime are date-time columns passed an empty default. TaxPointDate below
            // passes the quoted literal '1900-01-01' instead, the same default date that Promo
            // gives InitialDate and EndDate.
            this.AddDatabaseColumn(new DbDateTime("crm_history", "Time", true, ""));
            this.AddDatabaseColumn(new DbDateTime("crm_history", "EndTime", true, ""));

            // IsAdmin is a boolean on Users defaulting to 0.
            this.AddDatabaseColumn(new DbBool("Users", "IsAdmin", true, "0"));

            //Versão 3.5
            this.AddDatabaseColumn(new DbBool("XConfigDocumentsTypes", "SendEmail", true, "0"));

            //Closing by date
            this.AddDatabaseColumn(new DbDateTime("XConfigDocumentsCounters", "LastOsDate", true, ""));

            //TaxPointDate
            this.AddDatabaseColumnToBodysVersion2(new DbDateTime("DocumentsBodys", "TaxPointDate", true, "'1900-01-01'"));

            // The method builds no dictionary itself. It returns the inherited
            // ColumnCreationDictionary after every descriptor above has been handed to the base
            // helpers, so a second call repeats each Add call against the same member.
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Retorna as instruções de criação do modelo de dados
        /// </summary>
        /// <returns>Instruções</returns>
        public override String GetExecuteCommands()
        {
            // Every piece is CREATE TABLE IF NOT EXISTS, so a table that already exists is skipped
            // without error and its columns are left as they are. Verbatim and ordinary literals
            // are joined with no separator, so each piece must keep its closing semicolon to stay
            // a separate statement. XConfigRegions allows the same KeyId in two countries because
            // it is unique on KeyId plus CountryId. XConfigTaxesGroups maps each code, type and
            // region triple to one TaxId. XConfigCountries has no auto_increment, so its ids must
            // be supplied by whoever inserts rows.
            return string.Empty +

                @"
                    CREATE TABLE IF NOT EXISTS ReceiptsTaxDetails
                    (
                        Id INTEGER primary key auto_increment,
                        IdBody INTEGER not null,
                        TaxId INTEGER not null,
                        TaxValue decimal(18,6) not null,
                        CurrencyId INTEGER not null default 1,
                        CurrencyRate decimal(18,6) not null default 1,
                        TotalIncome decimal(18,6) not null default 0,
                        TotalTaxes decimal(18,6) not null default 0,
                        NetAmount decimal(18,6) not null default 0,
                        DueValue decimal(18,6) not null default 0,
                        Total decimal(18,6) not null default 0
                    );"

                //Promos
                + "CREATE TABLE IF NOT EXISTS Promo (" +
                   "   Id                   int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
                   "   Description         varchar(255) NOT NULL," +
                   "   InitialDate          DATETIME default '1900-01-01'," +
                   "   EndDate            DATETIME default '1900-01-01'," +
                   "   ShopDescription            varchar(255) NOT NULL," +
                   "   TerminalList                 varchar(255) NOT NULL " +
                   "); "

                //Promos
                + "CREATE TABLE IF NOT EXISTS PromoObject (" +
                   "   IdPromo                   int NOT NULL," +
                   "   IdObject         varchar(255) NOT NULL," +
                   "   ObjectType         int not null," +
                   "   Percentage            DECIMAL(12,6)," +
                   "   PRIMARY KEY (IdPromo, IdObject, ObjectType)" +
                   "); "

                //Taxas avançadas
                +
                    @"
                        create table if not exists XConfigCountries
                        (
                            Id int not null primary key,
                            KeyId varchar (5) not null,
                            ShortDescription varchar(20) not null,
                            Description varchar(40) not null,
                            constraint  UK_CoutriesKeyId unique (KeyId),
                            constraint  UK_CoutriesShortDescription unique (ShortDescription)
                        );"

                +
                    @"
                        create table if not exists XConfigRegions
                        (
                            Id int not null primary key auto_increment,
                            KeyId varchar(5) not null,
                            CountryId int not null,
                            Description varchar(40),
                            constraint UK_XConfigRegionsKeyIdCountryId unique (KeyId, CountryId)
                        );"

                +
                    @"
                        create table if not exists XConfigTaxesTypes
                        (
                            KeyId varchar(5) primary key,
                            Description varchar(40) not null
                        );"

                +
                    @"
                        create table if not exists XConfigTaxesCodes
                        (
                            KeyId varchar(5) not null,
                            TypeKeyId varchar(5) not null,
                            Description varchar(20) not null,
                            TaxCode varchar(5) not null,
                            primary key (KeyId, TypeKeyId)
                        );"

                +
                    @"
                        create table if not exists XConfigTaxesExemptions
                        (
                            KeyId varchar(5) primary key,
                            Description varchar(60) not null,
                            DocumentDescription varchar(200) not null
                        );"

                +
                    @"
                        create table if not exists XConfigTaxesGroups
                        (   
                            TaxCodeKeyId varchar(5) not null,
                            TaxTypeKeyId varchar(5) not null,
                            RegionId int not null,
                            TaxId int not null,
                            primary key(TaxCodeKeyId, TaxTypeKeyId, RegionId)
                        );"

                +
                    @"
                        create table if not exists XConfigTaxesLinks
                        (
                            Id int primary key AUTO_INCREMENT,
                            TaxCodeKeyId varchar(5),
                            TaxTypeKeyId varchar(5)
                        );"

                //Nova tabela geral de configurações
                +
                    @"
                        create table if not exists Config
                        (
                            Id varchar(50),
                            SecondaryId varchar(50),
                            Data LONGTEXT,
                            Description varchar(255) DEFAULT NULL,
                            UserId int(11) DEFAULT NULL,
                            PermissionType int(11) DEFAULT 0,
                            SyncStamp timestamp NULL DEFAULT current_timestamp(),
                            PRIMARY KEY(Id,SecondaryId)
                        );"

                //Mensagens
                +
                    "CREATE TABLE IF NOT EXISTS Inbox (     Id            INTEGER        PRIMARY KEY AUTO_INCREMENT                                 NOT NULL,    Sender        INTEGER        NOT NULL,    UserId        INTEGER        NOT NULL                                 DEFAULT 0,    Receiver      VARCHAR( 25 )  NOT NULL,    CreationDate  DATETIME       NOT NULL,    Priority      INTEGER        NOT NULL,    MessageStatus INTEGER        NOT NULL                                 DEFAULT 0,    MessageType   INTEGER        NOT NULL                                 DEFAULT 0,    Message       TEXT           NOT NULL);"

                //Layouts de documentos
                + @"CREATE TABLE IF NOT EXISTS EntityLayouts
                        (
                            Guid            varchar(50) NOT NULL,
                            Name            varchar(255) NOT NULL,
                            EntityType      varchar(999) NOT NULL,
                            Path            varchar(255) DEFAULT NULL,
                            Content         longblob NOT NULL,
                            ContentType     int NOT NULL,
                            CreationDate    DATETIME,
                            LastChange      DATETIME,
                            CreationUserId  INT(11),
                            HashCode        varchar(128) DEFAULT NULL,
                            Thumbnail       mediumblob DEFAULT NULL,
                          PRIMARY KEY (Guid)
                        );"

                // Relation with others erps ids
                +
                    "CREATE TABLE IF NOT EXISTS `EntityExportation` ( `type` varchar(40) NOT NULL, `xdkey` varchar(40) NOT NULL, `exportkey` varchar(40) NOT NULL);"

                //Document State
                +
                    "CREATE TABLE IF NOT EXISTS `DocumentExportation` ( `Number` INT NOT NULL, `DocumentTypeId` INT NOT NULL, `SeriesId` INT NOT NULL, `ExportationDate` DATETIME );"

                //Tabela para guardar queries crm
                +
                    "CREATE TABLE IF NOT EXISTS CrmQuery (     Id            INTEGER        PRIMARY KEY AUTO_INCREMENT                                 NOT NULL,    UserId        INTEGER        NOT NULL,    Type          INTEGER        NOT NULL,    Query         TEXT           );"
                        ;

        }

        /// <summary>
        /// This initializer runs no statements after the creation script. Returning string.Empty
        /// rather than null keeps the result a usable string for whoever concatenates or executes
        /// it.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
