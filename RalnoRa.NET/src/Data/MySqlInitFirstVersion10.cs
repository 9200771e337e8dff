/*
 * Defines one MySQL schema upgrade step: it registers new columns for many existing tables,
 * returns a batch of CREATE TABLE IF NOT EXISTS statements, and builds follow-up data updates.
 * GetColumnCreationDictionary must run before GetPostExecuteCommands, because three boolean fields
 * set while columns are registered decide which follow-up blocks are emitted. If
 * GetPostExecuteCommands runs first on an instance, it returns an empty string. GetExecuteCommands
 * reads no fields and returns the same text on every call. The constructor only forwards the
 * database wrapper and a DbScriptRunFromVersion value to DatabaseInitializerBase, and the
 * dictionary that GetColumnCreationDictionary returns is inherited from that base.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Holds no connection or execution logic of its own. It overrides three base methods to supply
    /// data: column definitions, table DDL and post-update SQL text. The only state it keeps is the
    /// three flags that link the first method to the third.
    /// </summary>
    public class MySqlInitFirstVersion10 : DatabaseInitializerBase
    {
        #region Private Fields

        /// <summary>
        /// Holds the value AddDatabaseColumn returned when SeriesDiscount.Active was registered.
        /// When true, GetPostExecuteCommands appends the seriesdiscount update that copies two
        /// flags from xconfig and sets Active. It stays false until GetColumnCreationDictionary
        /// runs.
        /// </summary>
        private bool _executeSeriesDiscount;
        /// <summary>
        /// Holds the value AddDatabaseColumn returned for Entities.LimitCreditType. When true,
        /// GetPostExecuteCommands appends the three UPDATE statements that derive LimitCreditType
        /// from LimitCredit and LimitDays.
        /// </summary>
        private bool _executeLimiteCreditType;
        /// <summary>
        /// Holds the value AddDatabaseColumn returned for BusinessAccountBudget.EntityId. When
        /// true, GetPostExecuteCommands appends four ALTER TABLE statements that drop columns from
        /// BusinessAccountBudget.
        /// </summary>
        private bool _executeBusinessAccountBudget;

        #endregion

        #region Constructors
        /// <summary>
        /// The constructor adds nothing beyond the base call, so all three flags start false and
        /// only GetColumnCreationDictionary changes them.
        /// </summary>
        public MySqlInitFirstVersion10(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735)
        {
        }

        #endregion

        #region Public Override Methods

        /// <summary>
        /// Calls the AddDatabaseColumn helpers once per definition, in source order, and returns
        /// the inherited ColumnCreationDictionary. Most helper results are discarded; only three
        /// are stored in fields to gate the post-execute SQL. Calling this method again repeats
        /// every helper call and overwrites the three flags with the results of that later call.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // OpenTablesOnce and InitializedCardsOnly are registered before Active, but their
            // results are not kept. Only the Active result controls the seriesdiscount update, and
            // that update writes all three columns.
            AddDatabaseColumn(new DbBool("SeriesDiscount", "OpenTablesOnce", false, "0"));
            AddDatabaseColumn(new DbBool("SeriesDiscount", "InitializedCardsOnly", false, "0"));
            _executeSeriesDiscount = AddDatabaseColumn(new DbBool("SeriesDiscount", "Active", false, "0"));
            // The 18 and 6 mirror DECIMAL(18,6) in the DDL below: 12 digits before the point and 6
            // after, so the largest value is 999999999999.999999. The last argument is the
            // default, passed as SQL text.
            AddDatabaseColumn(new DbDecimal("Items", "AverageCostPrice", 18, 6, false, "0"));
            AddDatabaseColumn(new DbInt("DeliveryConfig", "IsFindByCep", false, "0"));
            // Defaults are SQL literal text, so this date sits in quotes inside the C# string,
            // while numeric defaults such as 0 are unquoted. The same '1900-01-01' value is the
            // default of TaxPointDate in the ItemStockOrders DDL.
            AddDatabaseColumn(new DbDateTime("Items", "CreationDate", false, "'1900-01-01'"));
            // Five MarginRef columns, numbered 1 to 5, all DECIMAL(18,6) with default 0. Any code
            // that loops over them must expect exactly these five.
            AddDatabaseColumn(new DbDecimal("Items", "MarginRef1", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "MarginRef2", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "MarginRef3", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "MarginRef4", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "MarginRef5", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("ItemStock", "AverageCostPrice", 18, 6, false, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "SaveCustomerOnTables", false, "0"));
            // DocumentsHeaders columns go through AddDatabaseColumnToHeaders, not
            // AddDatabaseColumn. The default 1 matches the TaxRegionId default in the
            // SuspendedDocumentsHeaders CREATE statement below.
            AddDatabaseColumnToHeaders(new DbInt("DocumentsHeaders", "TaxRegionId", true, "1"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "AltBarcodeMode", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "RecalculateOnTransfer", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "SubtotalMaintainsBoard", true, "0"));
            // The default text here is the literal NULL, not a quoted string.
            AddDatabaseColumn(new DbVarchar("appointment", "EntityKeyID", 25, true, "NULL"));
            AddDatabaseColumn(new DbInt("DeliveryConfig", "IsShowSubitemsMenu", false, "0"));
            AddDatabaseColumn(new DbInt("PizzaConfig", "GroupIdForObservations", true, "0"));
            AddDatabaseColumn(new DbInt("PizzaConfig", "PvpForObservations", true, "1"));
            // These itemtempprices columns extend the ItemTempPrices table created in
            // GetExecuteCommands. Its CREATE statement defines neither AppTaskGuid, the
            // IgnorePrice flags, DocumentGuid nor DetailGuid, so within this class those columns
            // come only from these registrations.
            AddDatabaseColumn(new DbVarchar("itemtempprices", "AppTaskGuid", 50, true));
            // There is one IgnorePrice flag for each price slot, matching NetPrice1 to NetPrice5
            // and RetailPrice1 to RetailPrice5 in ItemTempPrices. All five default to 0.
            AddDatabaseColumn(new DbBool("itemtempprices", "IgnorePrice1", false, "0"));
            AddDatabaseColumn(new DbBool("itemtempprices", "IgnorePrice2", false, "0"));
            AddDatabaseColumn(new DbBool("itemtempprices", "IgnorePrice3", false, "0"));
            AddDatabaseColumn(new DbBool("itemtempprices", "IgnorePrice4", false, "0"));
            AddDatabaseColumn(new DbBool("itemtempprices", "IgnorePrice5", false, "0"));
            AddDatabaseColumn(new DbVarchar("itemtempprices", "DocumentGuid", 50, true));
            // The default here is the MySQL expression now(), which MySQL evaluates itself, not a
            // quoted literal value.
            AddDatabaseColumn(new DbTimeStamp("TerminalSync", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbInt("Entities", "BankAccount", true, ""));
            AddDatabaseColumn(new DbVarchar("itemtempprices", "DetailGuid", 50, true));
            AddDatabaseColumn(new DbDateTime("entities", "DateOfSignature", true, ""));
            // BankReceiptHistory, BankReceipt and BankRemittance are all created in
            // GetExecuteCommands without RemittanceGuid, EntityBankAccount, Deleted or Exported.
            // Those columns reach the tables through these registrations.
            AddDatabaseColumn(new DbVarchar("BankReceiptHistory", "RemittanceGuid", 50, true));
            AddDatabaseColumn(new DbInt("BankReceipt", "EntityBankAccount", true, ""));
            AddDatabaseColumn(new DbTinyInt("xconfigdocumentsSeries", "rectifying", false, "0"));

            //bank remittance
            AddDatabaseColumn(new DbBool("BankRemittance", "Deleted", false, "0"));
            AddDatabaseColumn(new DbBool("BankRemittance", "Exported", false, "0"));

            AddDatabaseColumn(new DbVarchar("Entities", "WarningMessage", 255, true));
            AddDatabaseColumn(new DbInt("Entities", "LimitDays", false, "0"));

            //taxes
            AddDatabaseColumnToBodys(new DbDecimal("DocumentsBodys", "TaxAmount", 18, 6, false, "0"));
            // Each tax field is registered twice: on DocumentsBodys through
            // AddDatabaseColumnToBodys, and on ReceiptsTaxDetails through the plain call. Both
            // copies keep the same DECIMAL(18,6) shape and the default 0.
            AddDatabaseColumn(new DbDecimal("ReceiptsTaxDetails", "TaxAmount", 18, 6, false, "0"));

            AddDatabaseColumnToBodys(new DbDecimal("DocumentsBodys", "SecondTaxAmount", 18, 6, false, "0"));


            AddDatabaseColumn(new DbDecimal("ReceiptsTaxDetails", "SecondTaxAmount", 18, 6, false, "0"));

            // SecondTaxId is the only column here that uses AddDatabaseColumnToBodysVersion2. It
            // is also added directly to SuspendedDocumentsBodys, whose CREATE statement below
            // lacks it, and to ReceiptsTaxDetails.
            AddDatabaseColumnToBodysVersion2(new DbInt("DocumentsBodys", "SecondTaxId", false, "0"));
            AddDatabaseColumn(new DbInt("SuspendedDocumentsBodys", "SecondTaxId", false, "0"));
            AddDatabaseColumn(new DbInt("ReceiptsTaxDetails", "SecondTaxId", false, "0"));

            AddDatabaseColumnToBodys(new DbDecimal("DocumentsBodys", "SecondTaxValue", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("ReceiptsTaxDetails", "SecondTaxValue", 18, 6, false, "0"));

            AddDatabaseColumn(new DbVarchar("TransactionHistory", "EntityKeyId", 25, true, "''"));
            AddDatabaseColumn(new DbVarchar("TransactionHistory", "EntityDescription", 100, true, "''"));

            // EntityGroupId defaults to 0. The EntityGroups table created below carries the same
            // credit fields as Entities: LimitCreditType, LimitCredit and LimitDays.
            AddDatabaseColumn(new DbInt("Entities", "EntityGroupId", false, "0"));
            // LimitCreditType defaults to 0. The post-execute SQL gated by this result rewrites it
            // to 1, 2 or 3 from LimitCredit and LimitDays. Rows where both of those are 0 keep
            // this default.
            _executeLimiteCreditType = AddDatabaseColumn(new DbInt("Entities", "LimitCreditType", false, "0"));


            //weigh
            AddDatabaseColumn(new DbDecimal("Items", "FixedWeight", 18, 6, false, "0"));
            // The interval columns come in First and Second pairs, each pairing a time with a
            // price line, and all default to 0.
            AddDatabaseColumn(new DbInt("Items", "FirstIntervalTime", false, "0"));
            AddDatabaseColumn(new DbInt("Items", "SecondIntervalTime", false, "0"));
            AddDatabaseColumn(new DbInt("Items", "FirstIntervalPriceLine", false, "0"));
            AddDatabaseColumn(new DbInt("Items", "SecondIntervalPriceLine", false, "0"));
            AddDatabaseColumn(new DbInt("Items", "QuantityCalcMode", false, "0"));
            // VolumeCount goes to documentsbodys through the bodies helper, unlike the Items
            // columns registered around it.
            AddDatabaseColumnToBodys(new DbDecimal("documentsbodys", "VolumeCount", 18, 6, false, "0"));

            //upd_entities
            AddDatabaseColumn(new DbBool("EntityModels", "IsDefault", false, "0"));
            AddDatabaseColumn(new DbInt("xconfigdocumentstypes", "DefaultEntityType", false, "0"));

            // HasWorkTime, WorkTimeStart and WorkTimeEnd are plain registrations; none of their
            // results gates any SQL in this class.
            AddDatabaseColumn(new DbBool("scheduler_resources", "HasWorkTime", false, "0"));
            AddDatabaseColumn(new DbDateTime("scheduler_resources", "WorkTimeStart", false, ""));
            AddDatabaseColumn(new DbDateTime("scheduler_resources", "WorkTimeEnd", false, ""));

            //configtables
            AddDatabaseColumn(new DbBool("xconfigsalezonesareaobjects", "BlockTransferTo", false, "0"));
            AddDatabaseColumn(new DbBool("xconfigsalezonesareaobjects", "BlockTransferFrom", false, "0"));
            AddDatabaseColumn(new DbBool("xconfigsalezonesareaobjects", "InitialUserOnly", false, "0"));
            AddDatabaseColumn(new DbInt("xconfigsalezonesareaobjects", "InitialUser", false, "0"));


            //pizzamode
            AddDatabaseColumn(new DbInt("DeliveryConfig", "IsDefaultPizzaMode", false, "0"));


            //voucher
            AddDatabaseColumn(new DbInt("xconfigdocumentstypes", "VoucherExpirationDays", false, "0"));
            AddDatabaseColumn(new DbInt("xconfigdocumentstypes", "VoucherDeductibleAfter", false, "0"));

            AddDatabaseColumn(new DbBool("scheduler_resources", "HasWorkDays", false, "0"));
            AddDatabaseColumn(new DbInt("scheduler_resources", "WorkDays", false, "0"));

            //points EntityKeyId
            AddDatabaseColumn(new DbVarchar("EntityPointsLedger", "EntityKeyId", 25, true, "NULL"));
            // EntityPointsLedger is created in GetExecuteCommands with only DocGuid, Points and
            // CheckingAccountFlow. EntityKeyId and IsDocumentVoid are added here.
            AddDatabaseColumn(new DbBool("EntityPointsLedger", "IsDocumentVoid", false, "0"));
            AddDatabaseColumn(new DbInt("Entities", "WarehouseId", false, "0"));

            // EntityId and EntityDescription also appear in the BusinessAccountBudget CREATE
            // statement below. The result for EntityId is kept to decide whether the four DROP
            // COLUMN statements run.
            _executeBusinessAccountBudget = AddDatabaseColumn(new DbInt("BusinessAccountBudget", "EntityId", false, ""));
            // Here null is passed as the default, not a string.
            AddDatabaseColumn(new DbVarchar("BusinessAccountBudget", "EntityDescription", 255, false, null));

            // Returns the inherited dictionary rather than building a new one, so the caller sees
            // whatever the base class holds after the calls above.
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Concatenates many CREATE TABLE IF NOT EXISTS statements into one string, each ending
        /// with a semicolon, so the caller gets a multi-statement batch. IF NOT EXISTS turns each
        /// statement into a no-op when its table already exists. An existing table therefore keeps
        /// its layout, and only the column registrations can extend it.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // Several tables here lack columns that GetColumnCreationDictionary registers for
            // them. Examples are ItemTempPrices, DeliveryConfig, BankReceipt, EntityPointsLedger
            // and SuspendedDocumentsBodys. The seriesdiscounthistory table carries opentablesonce,
            // initializedcardsonly and active, the same three fields added to SeriesDiscount.
            return @"CREATE TABLE IF NOT EXISTS ItemStockOrders
                        (
                            ItemKeyId VARCHAR(25) NOT NULL,
                            WarehouseId INT NOT NULL,
                            DocumentGuid VARCHAR(50) NOT NULL,
                            DetailGuid VARCHAR(50) NOT NULL,
                            Quantity DECIMAL(18,6) NOT NULL,
                            CustomerOrderQuantity DECIMAL(18,6) NOT NULL,
                            CustomerConsignmentQuantity DECIMAL(18,6) NOT NULL,
                            SupplierOrderQuantity DECIMAL(18,6) NOT NULL,
                            SupplierConsignmentQuantity DECIMAL(18,6) NOT NULL,
                            StockFlow int NOT NULL,
                            TaxPointDate DATETIME DEFAULT '1900-01-01',
                            index idx_DocumentGuid (DocumentGuid),
                            index idx_DetailGuid (DetailGuid),
                            index idx_ItemKeyId (ItemKeyId),
                            index idx_WarehouseId (WarehouseId),
                            index idx_TaxPointDate (TaxPointDate)
                        );" +
                @"CREATE TABLE IF NOT EXISTS DeliveryConfig (
                            Id INT NOT NULL PRIMARY KEY auto_increment,
                            City VARCHAR(150) DEFAULT '',
                            FractionatedName VARCHAR(70) NOT NULL DEFAULT 'Pizza',
                            PromotionText VARCHAR(255) DEFAULT '',
                            AlertTime INT DEFAULT 0,
                            PriceRules INT NOT NULL DEFAULT 0,
                            IsShowPrice INT NOT NULL DEFAULT 0,
                            IsBlockBlackList INT NOT NULL DEFAULT 0,
                            IsShowDeliveryMan INT NOT NULL DEFAULT 0,
                            BanCep1 VARCHAR(100) DEFAULT '',
                            BanCep2 VARCHAR(100) DEFAULT '',
                            BanCep3 VARCHAR(100) DEFAULT '',
                            BanCep4 VARCHAR(100) DEFAULT ''
                            );" +
                            @"
                            create table if not exists seriesdiscounthistory
                            (
                                sessiondate datetime not null,
                                salezoneareaobjectid int not null,
                                serieid int not null,
                                name varchar(50) not null,
                                minconsumption decimal(18,6) not null,
                                maxconsumption decimal(18,6) not null,
                                price int not null,
                                reservedtotables BOOLEAN not null,
                                prepaidcards BOOLEAN not null,
                                entryprice decimal (18,6) not null,
                                internalconsumption BOOLEAN not null,
                                entrypriceasconsumption BOOLEAN not null,
                                opentablesonce BOOLEAN not null,
                                initializedcardsonly BOOLEAN not null,
                                active BOOLEAN not null,
                                documentguid varchar(50) not null
                            );" +
                @"CREATE TABLE IF NOT EXISTS ItemCostChanges ( DocumentGuid VARCHAR(50) NOT NULL, DetailGuid VARCHAR(50) NOT NULL, PRIMARY KEY (DocumentGuid, DetailGuid));" +
                @"CREATE TABLE IF NOT EXISTS MobileInventory (     Guid          VARCHAR(50)     NOT NULL PRIMARY KEY,    Id            INT             NOT NULL,     Name          VARCHAR(255),     WarehouseId   INT,     CreateDate    BIGINT,     CloseDate     BIGINT,     Type          Int );" +
                @"CREATE TABLE IF NOT EXISTS MobileInventoryItem (     Guid          VARCHAR(50)     NOT NULL PRIMARY KEY,     InventoryGuid VARCHAR(50)     NOT NULL,     InventoryId   INT             NOT NULL,     ItemKeyId     VARCHAR(25)     NOT NULL,     Quantity      DECIMAL(18,6)   NOT NULL,     Price         DECIMAL(18,6),     LastChange    BIGINT );" +
                @"CREATE TABLE IF NOT EXISTS ItemTempPrices (     ItemKeyId     VARCHAR(25)     NOT NULL PRIMARY KEY,     NetPrice1     DECIMAL(18,6)   NOT NULL,     NetPrice2     DECIMAL(18,6)   NOT NULL,     NetPrice3     DECIMAL(18,6)   NOT NULL,     NetPrice4     DECIMAL(18,6)   NOT NULL,     NetPrice5     DECIMAL(18,6)   NOT NULL,     RetailPrice1  DECIMAL(18,6)   NOT NULL,     RetailPrice2  DECIMAL(18,6)   NOT NULL,     RetailPrice3  DECIMAL(18,6)   NOT NULL,     RetailPrice4  DECIMAL(18,6)   NOT NULL,     RetailPrice5  DECIMAL(18,6)   NOT NULL,     ApplyPricesDate DATETIME,     ApplyOnDate BOOLEAN NOT NULL DEFAULT 0 );" +
                @"CREATE TABLE IF NOT EXISTS AppTasks (     Guid           VARCHAR(50)   NOT NULL PRIMARY KEY,     Description    VARCHAR(100)  ,     TaskType       VARCHAR(100)  NOT NULL,     ExecutionDate  DATETIME      NOT NULL,     Data           LONGTEXT              ,     Status         INT(11)       NOT NULL,     Notify         BOOLEAN           NOT NULL DEFAULT 0 );" +
                @"CREATE TABLE IF NOT EXISTS AppointmentResources (     AppointmentId  INT   NOT NULL ,     ResourceId     INT   NOT NULL ,  PRIMARY KEY (AppointmentId, ResourceId)  );" +
                @"CREATE TABLE IF NOT EXISTS BankAccounts ( Id                  INTEGER           NOT NULL PRIMARY KEY, BankAccountType     INTEGER           NOT NULL, EntityKeyId         VARCHAR(255)      NOT NULL, Description         VARCHAR(255), Country             VARCHAR(20), CABank              VARCHAR(20), CAAgency            VARCHAR(20), CASimpleAccount     VARCHAR(20), CheckDigit          VARCHAR(20), IBAN                VARCHAR(50),BankName            VARCHAR(255), SwiftCode           VARCHAR(20), Password            VARCHAR(20), RemittanceAccount   BIT, Suffix              INT, SuffixStandard58    INT, DefaultPayments     BIT );" +
                @"CREATE TABLE IF NOT EXISTS BankReceipt ( Document            VARCHAR(50)       NOT NULL PRIMARY KEY, Remittance          VARCHAR(50), Status              INT, BankAccount         INT  );" +
                @"CREATE TABLE IF NOT EXISTS BankReceiptHistory ( Id                  INT               NOT NULL AUTO_INCREMENT, Guid                VARCHAR(50)       NOT NULL, MovimentationDate   DATETIME, MovimentationHour   LONGTEXT, Status              INT, NewStatus           INT, PRIMARY KEY (Id), Index idx_guid (Guid)  );" +
                @"CREATE TABLE IF NOT EXISTS BankRemittance ( Guid                VARCHAR(50)       NOT NULL, Type                INT, Serie               INT, Number              INT, Date                DATETIME, Bank                INT, Observation         VARCHAR(255), Total               DECIMAL(18,6), PRIMARY KEY (Guid)  );" +
                @"CREATE TABLE IF NOT EXISTS BankRemittanceBodys ( DocumentGuid        VARCHAR(50)       NOT NULL, ReceiptGuid         VARCHAR(50)       NOT NULL  );" +
                @"CREATE TABLE IF NOT EXISTS SuspendedDocumentsHeaders (   Id                      INT(11) NOT NULL AUTO_INCREMENT,   Terminal                INT(11) NOT NULL,   NumDocCx                INT(11) NOT NULL,   Session                 INT(11) NOT NULL,   Shift                   INT(11) NOT NULL,   SaleZoneAreaObjectId    INT(11) NOT NULL,   SerieId                 INT(11) NOT NULL,   Number                  INT(11) NOT NULL,   SignatureHashPT         VARCHAR(255) DEFAULT NULL,   SignatureVersionPT      INT(11) DEFAULT NULL,   SignatureStampPT        VARCHAR(4) DEFAULT NULL,   TotalCustomers          INT(11) DEFAULT NULL,   OsDate                  DATETIME NOT NULL,   CreationDate            DATETIME NOT NULL,   CreationUserId          INT(11) NOT NULL,   CloseUserId             INT(11) DEFAULT NULL,   CloseDate               DATETIME DEFAULT NULL,   EntityKeyId             VARCHAR(25) NOT NULL,   EntityDescription       VARCHAR(100) DEFAULT NULL,   EntityAddress           VARCHAR(200) DEFAULT NULL,   EntityPostalCode        VARCHAR(20) DEFAULT NULL,   entitycity              VARCHAR(50) DEFAULT NULL,   entitystate             VARCHAR(50) DEFAULT NULL,   EntityVat               VARCHAR(30) DEFAULT NULL,   CurrencyId              INT(11) NOT NULL,   CurrencyRate            DECIMAL(18 , 6 ) NOT NULL,   Discount                VARCHAR(20) DEFAULT NULL,   DiscountValue           DECIMAL(18 , 6 ) DEFAULT NULL,   RoundValue              DECIMAL(18 , 6 ) DEFAULT NULL,   TotalIncome             DECIMAL(18 , 6 ) DEFAULT NULL,   TotalTaxes              DECIMAL(18 , 6 ) DEFAULT NULL,   TotalDiscounts          DECIMAL(18 , 6 ) DEFAULT NULL,   Total                   DECIMAL(18 , 6 ) DEFAULT NULL,   PaymentType             INT(11) NOT NULL,   DocumentCopy            BIT(1) DEFAULT NULL,   Deleted                 BIT(1) DEFAULT NULL,   DocumentTypeId          INT(11) NOT NULL,   SubTotalReference       VARCHAR(4000) DEFAULT NULL,   DocReference            VARCHAR(255) DEFAULT NULL,   Obs                     VARCHAR(5000) DEFAULT NULL,   IdShop                  INT(11) DEFAULT '1',   DueDate                 DATETIME DEFAULT NULL,   LoadPlaceDate           DATETIME DEFAULT NULL,   UnloadPlaceDate         DATETIME DEFAULT NULL,   LoadPlaceDescription    VARCHAR(512) DEFAULT NULL,   UnloadPlaceDescription  VARCHAR(512) DEFAULT NULL,   CarrierDescription      VARCHAR(512) DEFAULT NULL,   NumberPersons           INT(11) DEFAULT '0',   HoldingTaxValue         DECIMAL(18 , 6 ) DEFAULT '0.000000',   TotalHoldingTaxes       DECIMAL(18 , 6 ) DEFAULT '0.000000',   DueValue                DECIMAL(18 , 6 ) DEFAULT '0.000000',   ATDocCodeID             VARCHAR(255) DEFAULT NULL,   StatusReason            VARCHAR(50) DEFAULT NULL,   EmissionReason          VARCHAR(50) DEFAULT NULL,   NumberCopies            INT(11) DEFAULT '0',   PaymentModeId           INT(11) DEFAULT '0',   PaymentDivisionDiscount DECIMAL(18 , 6 ) DEFAULT '0.000000',   TotalServiceTax         DECIMAL(18 , 6 ) DEFAULT '0.000000',   Guid                    VARCHAR(50) DEFAULT NULL,   HasTaxIncludedPrices    BIT(1) DEFAULT 1,   DiscountPercent1        DECIMAL(18 , 6 ) DEFAULT NULL,   DiscountPercent2        DECIMAL(18 , 6 ) DEFAULT NULL,   DiscountPercent3        DECIMAL(18 , 6 ) DEFAULT NULL,   LineDiscountAmount      DECIMAL(18 , 6 ) DEFAULT '0.000000',   PaidAmount              DECIMAL(18 , 6 ) DEFAULT '0.000000',   AdvancementAmount       DECIMAL(18 , 6 ) DEFAULT '0.000000',   TotalNetAmount          DECIMAL(18 , 6 ) DEFAULT '0.000000',   TotalTaxAmount          DECIMAL(18 , 6 ) DEFAULT '0.000000',   EntityAddressId         INT(11) DEFAULT '0',   EntityCountry           VARCHAR(2) DEFAULT NULL,   ExtraDocReference       VARCHAR(255) DEFAULT NULL,   CashierFlow             INT(11) NOT NULL DEFAULT '0',   InvoiceType             VARCHAR(3) NOT NULL DEFAULT '',   DocumentKeyId           VARCHAR(3) NOT NULL DEFAULT 'XXX',   TaxRegionId             INT(11) DEFAULT '1',   CheckingAccountFlow     INT(11) NOT NULL DEFAULT '0',   PRIMARY KEY (Id),   UNIQUE KEY UK_DocumentsHeaders (Guid),   KEY idx_creationdate (CreationDate),   KEY idx_closedate (CloseDate),   KEY idx_xcardid (SaleZoneAreaObjectId),   KEY idx_number (Number),   KEY idx_serieid (SerieId),   KEY idx_documenttypeid (DocumentTypeId) );" +
                @"CREATE TABLE IF NOT EXISTS SuspendedDocumentsBodys (     Id                         INT(11) NOT NULL AUTO_INCREMENT,     Session                    INT(11) NOT NULL,     Shift                      INT(11) NOT NULL,     Terminal                   INT(11) NOT NULL,     NumDocCX                   INT(11) NOT NULL,     SaleZoneAreaObjectId       INT(11) NOT NULL,     SerieId                    INT(11) NOT NULL,     Number                     INT(11) NOT NULL,     OrderNumber                INT(11) DEFAULT NULL,     SessionDate                DATETIME NOT NULL,     CreationUserId             INT(11) NOT NULL,     CreationDate               DATETIME NOT NULL,     CloseUserId                INT(11) NOT NULL,     CloseDate                  DATETIME DEFAULT NULL,     SortNumber                 INT(11) DEFAULT NULL,     SortLevel                  INT(11) DEFAULT NULL,     EntityKeyId                VARCHAR(25) NOT NULL,     ItemKeyId                  VARCHAR(25) DEFAULT NULL,     ItemGroupId                INT(11) NOT NULL,     ItemDescription            VARCHAR(200) DEFAULT NULL,     ItemType                   INT(11) DEFAULT NULL,     Quantity                   DECIMAL(18 , 6 ) DEFAULT NULL,     RetailPrice                DECIMAL(18 , 6 ) DEFAULT NULL,     TaxId                      INT(11) NOT NULL,     TaxValue                   DECIMAL(18 , 6 ) DEFAULT NULL,     Discount                   VARCHAR(20) DEFAULT NULL,     DiscountValue              DECIMAL(18 , 6 ) DEFAULT NULL,     TotalIncome                DECIMAL(18 , 6 ) DEFAULT NULL,     TotalTaxes                 DECIMAL(18 , 6 ) DEFAULT NULL,     TotalDiscounts             DECIMAL(18 , 6 ) DEFAULT NULL,     Total                      DECIMAL(18 , 6 ) DEFAULT NULL,     PaymentType                INT(11) NOT NULL,     Deleted                    BIT(1) DEFAULT NULL,     DeletedDate                DATETIME DEFAULT NULL,     Bar                        INT(11) DEFAULT NULL,     DocumentTypeId             INT(11) DEFAULT '1',     IdShop                     INT(11) DEFAULT '1',     ReasonsCancellation        INT(11) DEFAULT NULL,     Observation                VARCHAR(255) DEFAULT NULL,     IsOffer                    INT(11) DEFAULT '0',     SortKey                    INT(11) DEFAULT NULL,     HoldingTaxValue            DECIMAL(18 , 6 ) DEFAULT '0.000000',     TotalHoldingTaxes          DECIMAL(18 , 6 ) DEFAULT '0.000000',     CurrencyId                 INT(11) NOT NULL DEFAULT '1',     CurrencyRate               DECIMAL(18 , 6 ) NOT NULL DEFAULT '1.000000',     PaymentDivisionDiscount    DECIMAL(18 , 6 ) DEFAULT '0.000000',     ServiceTaxValue            DECIMAL(12 , 6 ) DEFAULT '0.000000',     ServiceTaxUserId           INT(11) DEFAULT '0',     DocumentGuid               VARCHAR(50) DEFAULT NULL,     Guid                       VARCHAR(50) DEFAULT NULL,     ParentGuid                 VARCHAR(50) DEFAULT NULL,     NetPrice                   DECIMAL(18 , 6 ) DEFAULT '0.000000',     OriginWarehouse            INT(11) DEFAULT '1',     DestinationWarehouse       INT(11) DEFAULT '1',     DiscountPercent1           DECIMAL(18 , 6 ) DEFAULT NULL,     DiscountPercent2           DECIMAL(18 , 6 ) DEFAULT NULL,     DiscountPercent3           DECIMAL(18 , 6 ) DEFAULT NULL,     TotalNetAmount             DECIMAL(18 , 6 ) DEFAULT '0.000000',     TotalTaxAmount             DECIMAL(18 , 6 ) DEFAULT '0.000000',     TotalAmount                DECIMAL(18 , 6 ) DEFAULT '0.000000',     TaxPointDate               DATETIME DEFAULT '1900-01-01 00:00:00',     HeaderDiscountAmount       DECIMAL(18 , 6 ) DEFAULT '0.000000',     Commission                 DECIMAL(18 , 6 ) DEFAULT '0.000000',     StockFlow                  INT(11) NOT NULL DEFAULT '0',     StockBehavior              INT(11) NOT NULL DEFAULT '0',     LastCostPrice              DECIMAL(18 , 6 ) DEFAULT NULL,     AverageCostPrice           DECIMAL(18 , 6 ) DEFAULT NULL,     PRIMARY KEY (Id),     KEY idx_creationdate (CreationDate),     KEY idx_closedate (CloseDate),     KEY idx_xcardid (SaleZoneAreaObjectId),     KEY idx_number (Number),     KEY idx_serieid (SerieId),     KEY idx_documentsbodysguidindex (Guid),     KEY idx_documentsbodysdocumentguidindex (DocumentGuid) );" +
                @"CREATE TABLE IF NOT EXISTS entitymodels (Guid           VARCHAR(50)     NOT NULL, Name           VARCHAR(50)     DEFAULT NULL, Description    VARCHAR(200)    DEFAULT NULL, EntityType     VARCHAR(50)     DEFAULT NULL, EntityData     TEXT            DEFAULT NULL, PRIMARY KEY (Guid));" +
                @"CREATE TABLE IF NOT EXISTS EntityGroups ( Id                  INT            NOT NULL PRIMARY KEY AUTO_INCREMENT, Description         VARCHAR(255)   NOT NULL, DefaultPaymentMode  INT, DefaultPaymentType  INT, PriceLine           INT, AlertCredit         DECIMAL(18,6), LimitCreditType     INT, LimitCredit         DECIMAL(18,6), LimitDays           INT, Discount            DECIMAL(18,6)  );" +
                @"CREATE TABLE IF NOT EXISTS EntityPointsLedger (DocGuid                 VARCHAR(50)     NOT NULL, Points                  DECIMAL(18,6)   NOT NULL DEFAULT 0, CheckingAccountFlow     INT             NOT NULL DEFAULT 0, PRIMARY KEY (DocGuid));" +
                @"CREATE TABLE IF NOT EXISTS scheduler_crm_categories (     SchedulerId int PRIMARY KEY NOT NULL,     Color VARCHAR(10) NOT NULL,      DisplayName VARCHAR(120) NOT NULL,      CrmId int NOT NULL  ); " +
                @"CREATE TABLE IF NOT EXISTS scheduler_crm_statuses (     SchedulerId int PRIMARY KEY NOT NULL,     Color VARCHAR(10) NOT NULL,      DisplayName VARCHAR(120) NOT NULL,      CrmId int NOT NULL  ); " +
                @"CREATE TABLE IF NOT EXISTS BusinessAccountBudget ( Id              INTEGER         NOT NULL PRIMARY KEY AUTO_INCREMENT, BudgetId        INTEGER         NOT NULL, Year            INTEGER         NOT NULL, EntityId        INTEGER         NOT NULL, EntityDescription VARCHAR(255)   NOT NULL, M1              decimal(18,6)   NOT NULL, M2              decimal(18,6)   NOT NULL, M3              decimal(18,6)   NOT NULL, M4              decimal(18,6)   NOT NULL, M5              decimal(18,6)   NOT NULL, M6              decimal(18,6)   NOT NULL, M7              decimal(18,6)   NOT NULL, M8              decimal(18,6)   NOT NULL, M9              decimal(18,6)   NOT NULL, M10             decimal(18,6)   NOT NULL, M11             decimal(18,6)   NOT NULL, M12             decimal(18,6)   NOT NULL, T1              INTEGER         NOT NULL, T2              INTEGER         NOT NULL, T3              INTEGER         NOT NULL, T4              INTEGER         NOT NULL, T5              INTEGER         NOT NULL, T6              INTEGER         NOT NULL, T7              INTEGER         NOT NULL, T8              INTEGER         NOT NULL, T9              INTEGER         NOT NULL, T10             INTEGER         NOT NULL, T11             INTEGER         NOT NULL, T12             INTEGER         NOT NULL  );";
        }

        /// <summary>
        /// Builds the follow-up SQL from the three flags and appends each enabled block in a fixed
        /// order: series discount first, then credit type, then budget columns. It returns an empty
        /// string when no flag is set, including when GetColumnCreationDictionary has not run on
        /// this instance.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            // Starts empty so that each block can be appended on its own, whichever flags are set.
            string commands = string.Empty;

            if (_executeSeriesDiscount)
            {
                // The left join keeps every seriesdiscount row in the update, even when no xconfig
                // row has the configured Id; such rows take NULL from the xconfig columns. Active
                // is set to 1 on every row either way. IniFile.ConfigID is placed into the SQL
                // text through string interpolation.
                commands += $@"
                        update seriesdiscount
                        left join xconfig on
                            xconfig.Id = {IniFile.ConfigID}
                            set
                                seriesdiscount.OpenTablesOnce = xconfig.OpenTablesOnce,
                                seriesdiscount.InitializedCardsOnly = xconfig.InitializedCardsOnly,
                                seriesdiscount.Active = 1;";
            }

            if (_executeLimiteCreditType)
            {
                // The mapping is checked per row. LimitCredit>0 with LimitDays=0 gives 1,
                // LimitCredit=0 with LimitDays>0 gives 2, and both positive gives 3. For example,
                // LimitCredit 500 with LimitDays 30 gives 3, while 0 and 0 matches no statement
                // and keeps the default 0. The conditions never overlap, so their order does not
                // change the result, and a NULL in either column matches none.
                commands += @"
                    Update Entities Set LimitCreditType=1 WHERE LimitCredit>0 and LimitDays=0;
                    Update Entities Set LimitCreditType=2 WHERE LimitCredit=0 and LimitDays>0;
                    Update Entities Set LimitCreditType=3 WHERE LimitCredit>0 and LimitDays>0;";
            }
            if (_executeBusinessAccountBudget)
            {
                // Drops BudgetType, AccountId, HeadingId and CategoryId. The BusinessAccountBudget
                // CREATE statement above defines none of them, so these statements act only on a
                // table that had those columns before this step ran.
                commands += @"
                    ALTER TABLE BusinessAccountBudget DROP COLUMN BudgetType;
                    ALTER TABLE BusinessAccountBudget DROP COLUMN AccountId;
                    ALTER TABLE BusinessAccountBudget DROP COLUMN HeadingId;
                    ALTER TABLE BusinessAccountBudget DROP COLUMN CategoryId;
                ";
            }
            // The blocks are joined by plain concatenation, and every statement in them ends with
            // a semicolon, so the result is a single multi-statement batch.
            return commands;
        }
        #endregion
    }
}
