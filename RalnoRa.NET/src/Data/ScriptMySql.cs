/*
 * Schema upgrade steps for a MySQL database, written as two initializers derived from
 * DatabaseInitializerBase. Each one produces three things: column definitions registered through
 * the base's AddDatabaseColumn helpers, a script of CREATE TABLE IF NOT EXISTS statements, and a
 * post script that moves data, adds keys and drops old columns. Each script is a plain string of
 * semicolon-terminated statements. The Database.ColumnExists and TableExists checks inside them
 * run while the string is built, so each script reflects the schema as it stands when its method
 * is called. In MySqlInitFirstVersion11, state passes from GetColumnCreationDictionary to
 * GetPostExecuteCommands through the _executeSortOrder field.
 */
namespace RalnoRa.Data
{
    /// <summary>
    /// Adds Brazilian tax, measure, public-relations, points, voucher and service-order columns to
    /// existing tables, and creates the fiscal, SAT sales, archive, voucher and service-order
    /// tables they belong with.
    /// </summary>
    public class MySqlInitFirstVersion11 : DatabaseInitializerBase
    {
        /// <summary>
        /// Holds the value AddDatabaseColumn returned for XConfigPaymentTypes.SortOrder. It is set
        /// only in GetColumnCreationDictionary and read only in GetPostExecuteCommands. If the post
        /// method runs on an instance whose dictionary method was never called, it stays at its
        /// default false and the SortOrder update is skipped.
        /// </summary>
        private bool _executeSortOrder;

        /// <summary>
        /// Hands the data access object and a DbScriptRunFromVersion value to the base;
        /// MySqlInitFirstVersion12 passes the same value.
        /// </summary>
        public MySqlInitFirstVersion11(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735)
        {
           
        }
        /// <summary>
        /// Registers every column definition through the base helpers, then returns the base's
        /// ColumnCreationDictionary. Only the SortOrder call keeps its return value; all the others
        /// discard theirs.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> GetColumnCreationDictionary()
        {
            // The six Items tax pairs follow one pattern: an int code defaulting to -1 and a
            // DECIMAL(18,6) rate defaulting to 0, all with false in the third argument.
            // DECIMAL(18,6) keeps 6 of its 18 digits after the point, so the largest rate it can
            // store is 999999999999.999999.
            AddDatabaseColumn(new DbInt("Items", "IcmsCode", false, "-1"));
            AddDatabaseColumn(new DbDecimal("Items", "IcmsTax", 18, 6, false, "0"));
            AddDatabaseColumn(new DbInt("Items", "PisInCode", false, "-1"));
            AddDatabaseColumn(new DbDecimal("Items", "PisInTax", 18, 6, false, "0"));
            AddDatabaseColumn(new DbInt("Items", "PisOutCode", false, "-1"));
            AddDatabaseColumn(new DbDecimal("Items", "PisOutTax", 18, 6, false, "0"));
            AddDatabaseColumn(new DbInt("Items", "CofinsInCode", false, "-1"));
            AddDatabaseColumn(new DbDecimal("Items", "CofinsInTax", 18, 6, false, "0"));
            AddDatabaseColumn(new DbInt("Items", "CofinsOutCode", false, "-1"));
            AddDatabaseColumn(new DbDecimal("Items", "CofinsOutTax", 18, 6, false, "0"));
            AddDatabaseColumn(new DbInt("Items", "IpiCode", false, "-1"));
            AddDatabaseColumn(new DbDecimal("Items", "IpiTax", 18, 6, false, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "SatFiscalBr",true,"0"));
            AddDatabaseColumn(new DbInt("XConfigPaymentTypes", "CurrencyId", true, "1"));
            // The only call whose result is kept. It decides in GetPostExecuteCommands whether
            // payment types get SortOrder = Id.
            _executeSortOrder = AddDatabaseColumn(new DbInt("XConfigPaymentTypes", "SortOrder", true, "0"));
            AddDatabaseColumn(new DbBool("Items", "TaxOverProfit", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "FontSizePizzaItems", true, "10"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "DefaultAccountId", true, "0"));
            AddDatabaseColumn(new DbInt("PaymentBankDetails", "BusinessAccountId", true, "0"));
            AddDatabaseColumn(new DbVarchar("BusinessAccountLedger", "DocumentGuid",255, true));
            AddDatabaseColumn(new DbBool("XConfigDocumentsTypes", "ExtraTableRequired", true, "0"));
            AddDatabaseColumn(new DbInt("BusinessAccountLedger", "DocumentIsDeposited", true, ""));
            AddDatabaseColumn(new DbVarchar("BusinessAccountLedger", "PaymentDetailGuid",255, true));
            AddDatabaseColumn(new DbInt("XConfigPaymentTypes", "CashierAccountId", true, "0"));
            // The three DocumentsBodys measures go through AddDatabaseColumnToBodys, not
            // AddDatabaseColumn. Items gets the same three measures through the plain helper just
            // below.
            AddDatabaseColumnToBodys(new DbDecimal("DocumentsBodys", "Measure1", 18, 6, true, "0"));
            AddDatabaseColumnToBodys(new DbDecimal("DocumentsBodys", "Measure2", 18, 6, true, "0"));
            AddDatabaseColumnToBodys(new DbDecimal("DocumentsBodys", "Measure3", 18, 6, true, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "Measure1", 18, 6, true, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "Measure2", 18, 6, true, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "Measure3", 18, 6, true, "0"));
            AddDatabaseColumn(new DbBool("XConfigItemsUnits", "UseFormula", true, "0"));
            AddDatabaseColumn(new DbText("XConfigItemsUnits", "Formula", true, ""));
            AddDatabaseColumn(new DbVarchar("XConfigItemsUnits", "Measure1Description", 255, true));
            AddDatabaseColumn(new DbVarchar("XConfigItemsUnits", "Measure2Description", 255, true));
            AddDatabaseColumn(new DbVarchar("XConfigItemsUnits", "Measure3Description", 255, true));
            AddDatabaseColumn(new DbBool("Users", "IsPublicRelations", false, "0"));
            // PublicRelationsId and Points are each declared the same way for documentsheaders and
            // suspendeddocumentsheaders, but only the documentsheaders entries go through
            // AddDatabaseColumnToHeaders. A change to one definition should be mirrored in the
            // other.
            AddDatabaseColumnToHeaders(new DbInt("documentsheaders", "PublicRelationsId", false, "0"));
            AddDatabaseColumn(new DbInt("suspendeddocumentsheaders", "PublicRelationsId", false, "0"));
            // The sale zone objects table and its history table get identical PublicRelationsId
            // definitions.
            AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "PublicRelationsId", false, "0"));
            AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjectsHistory", "PublicRelationsId", false, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "EcoTaxValue", 18, 6, true, "0"));
            AddDatabaseColumn(new DbVarchar("Items", "Formula", 255, true));
            AddDatabaseColumn(new DbBool("Users", "SchedulerOwnEvents", false, "0"));
            AddDatabaseColumnToHeaders(new DbDecimal("documentsheaders", "Points", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("suspendeddocumentsheaders", "Points", 18, 6, false, "0"));
            AddDatabaseColumn(new DbVarchar("scheduler_resources", "GroupName", 100, true));
            AddDatabaseColumn(new DbInt("Items", "Cfop", default, "5102"));
            AddDatabaseColumn(new DbVarchar("Appointment", "EntityType", 100,  true));
            AddDatabaseColumn(new DbBool("Entities","ApplyEcoTaxOnSale",false,"0"));
            AddDatabaseColumn(new DbInt("DocumentsHeadersExtraData", "BusinessAccountId", true, "0"));
            // SalesSat is created in GetExecuteCommands without Total, so that column comes only
            // from this entry.
            AddDatabaseColumn(new DbDecimal("SalesSat", "Total", 18, 6, true, "0"));
            // The Voucher CREATE TABLE in GetExecuteCommands has no DocTypeId, DocSerieId or
            // DocNumber. These three entries are where those columns come from. They match the
            // fields of voucherpaymentdetail.
            AddDatabaseColumn(new DbInt("Voucher", "DocTypeId", false, "0"));
            AddDatabaseColumn(new DbInt("Voucher", "DocSerieId", false, "0"));
            AddDatabaseColumn(new DbInt("Voucher", "DocNumber", false, "0"));
            // CurrencyId and CurrencyRate both default to 1. The Voucher table created below uses
            // the same defaults for its own currency columns.
            AddDatabaseColumn(new DbInt("CxMov", "CurrencyId", false, "1"));
            AddDatabaseColumn(new DbDecimal("CxMov", "CurrencyRate", 18, 6, false, "1"));
            AddDatabaseColumn(new DbVarchar("Entities", "Insurance", 50, false,"''"));
            AddDatabaseColumn(new DbVarchar("DocumentsHeadersExtraData", "Status", 50, true));
            AddDatabaseColumn(new DbVarchar("XConfigSaleZonesAreaObjects", "SchedulerResource", 255, true));
            AddDatabaseColumn(new DbTinyInt("xconfigdocumentsTypes", "PrintSortByItemgroup", false, "0"));
            // The ServiceOrder CREATE TABLE in GetExecuteCommands already lists EquipmentImei,
            // FormatEquipment, BackupEquipment, Deleted and DeletedDate. CREATE TABLE IF NOT
            // EXISTS never changes a table that is already there, so these entries are the only
            // path by which such a table can gain those columns.
            AddDatabaseColumn(new DbVarchar("ServiceOrder", "EquipmentImei", 255, true));
            AddDatabaseColumn(new DbBool("ServiceOrder", "FormatEquipment", true, ""));
            AddDatabaseColumn(new DbBool("ServiceOrder", "BackupEquipment", true, ""));
            AddDatabaseColumn(new DbBool("ServiceOrder", "Deleted", true, ""));
            AddDatabaseColumn(new DbDateTime("ServiceOrder", "DeletedDate", true, ""));
            AddDatabaseColumn(new DbVarchar("ServiceOrder", "AssistanceTypeKeyId", 10, false, null));
            AddDatabaseColumn(new DbInt("ServiceOrder", "BreakdownResponsible", false, "0"));
            AddDatabaseColumn(new DbVarchar("ServiceOrder", "EquipmentPassword", 255, true));
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Returns one fixed script that builds nine tables. Every statement uses IF NOT EXISTS, so
        /// running it against a schema that already has these tables leaves them and their columns
        /// unchanged. The script consults no database state.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // The pieces are joined with +, and each piece ends in a semicolon. That separator is
            // what keeps the statements apart; a new piece appended without one would merge into
            // its neighbour.
            return @""

            + @"CREATE TABLE IF NOT EXISTS FiscalTaxesBrazil (
                    Id int PRIMARY KEY NOT NULL AUTO_INCREMENT,
                    Code int NOT NULL,
                    Type VARCHAR(50) NOT NULL, 
                    ShortDescription VARCHAR(255) NOT NULL, 
                    InOrOut VARCHAR(10) NOT NULL, 
                    FullDescription VARCHAR(255) NOT NULL
                ); "

           
            + @"CREATE TABLE IF NOT EXISTS SalesSat (
                    Id int PRIMARY KEY NOT NULL AUTO_INCREMENT,
                    AccessKey VARCHAR(255) NOT NULL,
                    SaleDate  DATETIME NOT NULL, 
                    Canceled BOOLEAN NOT NULL DEFAULT 0, 
                    CancellationData VARCHAR(255) NOT NULL
                ); "

            + @"CREATE TABLE IF NOT EXISTS DocumentsHeadersExtraData (
                            Guid VARCHAR(50) PRIMARY KEY NOT NULL,
                            InvoiceEntity VARCHAR(25) NOT NULL,
                            InsuranceDedutibleItem VARCHAR(25),
                            InsuranceDeductibleTax INT NOT NULL DEFAULT 0,
                            InsuranceDeductibleAmount DECIMAL(18 , 6 ) NOT NULL DEFAULT 0,
                            InsuranceDeductibleNetAmount DECIMAL(18 , 6 ) NOT NULL DEFAULT 0
                        );"

            + @"CREATE TABLE IF NOT EXISTS DigitalArchiveDirectory (
                    Id int PRIMARY KEY NOT NULL AUTO_INCREMENT,
                    FolderIdentifier VARCHAR(255) NOT NULL,
                    Name VARCHAR(255) NOT NULL,
                    IdParent int NOT NULL, 
                    Path VARCHAR(1500) NOT NULL, 
                    Type VARCHAR(255),
                    CreationUserId int,
                    PermissionType int,
                    Caption VARCHAR(255),
                    Index (Type)
                ); "

            + @"CREATE TABLE IF NOT EXISTS DigitalArchive (
                    Guid VARCHAR(50) PRIMARY KEY NOT NULL,
                    Name VARCHAR(255) NOT NULL,
                    Extension VARCHAR(255) NOT NULL,
                    Description VARCHAR(255),
                    Path VARCHAR(1500) DEFAULT NULL, 
                    CreationDate DATETIME,
                    LastChange DATETIME,
                    LastUserChange DATETIME,
                    HashTag VARCHAR(255),
                    CreationUserId int
                ); "

            + @"CREATE TABLE IF NOT EXISTS PointsDiscountsHeaders (Guid                    VARCHAR(50)     NOT NULL,
                                                                   DiscountType            INT             NOT NULL DEFAULT 0, 
                                                                   PointsMovement          DECIMAL(18,6)   NOT NULL DEFAULT 0, 
                                                                   PointsBalance           DECIMAL(18,6)   NOT NULL DEFAULT 0,
                                                                   VoucherGuid             VARCHAR(50)     NULL,
                                                                   PRIMARY KEY (Guid));"

            + @"CREATE TABLE IF NOT EXISTS Voucher (Guid                 VARCHAR(50)     NOT NULL,
                                                    DocGuid              VARCHAR(50)     NOT NULL, 
                                                    DocTypeKeyId         VARCHAR(3)      NOT NULL, 
                                                    CreationDate         DATETIME        NOT NULL, 
                                                    UsageDate            DATETIME        NOT NULL, 
                                                    ExpirationDate       DATETIME        NOT NULL, 
                                                    TotalValue           DECIMAL(18,6)   NOT NULL DEFAULT 0,
                                                    SpentValue           DECIMAL(18,6)   NOT NULL DEFAULT 0,
                                                    CurrencyId           INT(11)         NOT NULL DEFAULT '1' , 
                                                    CurrencyRate         DECIMAL(18,6)   NOT NULL DEFAULT '1.000000',
                                                    Deleted              BOOLEAN         NOT NULL DEFAULT 0,
                                                    PRIMARY KEY (Guid));"

            + @"CREATE TABLE IF NOT EXISTS voucherpaymentdetail (  Guid VARCHAR(50) PRIMARY KEY NOT NULL,  DocTypeId INT(11) NOT NULL,  DocSerieId INT(11) NOT NULL,  DocNumber INT(11) NOT NULL,  Amount DECIMAL(18 , 6 ) NOT NULL,  VoucherGuid VARCHAR(50) NOT NULL);"

            + @"
                            CREATE TABLE IF NOT EXISTS ServiceOrder
                            (
                              Guid                  VARCHAR(50) NOT NULL,
                              Number                INT NOT NULL,
                              Serie                 INT NOT NULL,
                              Designation           VARCHAR(255),
                              Status                VARCHAR(50) NOT NULL,
                              CreationDate          DATETIME NOT NULL,
                              UserId                INT NOT NULL,
                              EquipmentId           INT NOT NULL,
                              EquipmentDescription  VARCHAR(255) NOT NULL,
                              EquipmentType         VARCHAR(50) NOT NULL,
                              EquipmentModel        VARCHAR(50),
                              EquipmentBrand        VARCHAR(50),
                              EquipmentSerialNumber VARCHAR(255),
                              EquipmentImei         VARCHAR(255),
                              FormatEquipment       BOOLEAN,
                              BackupEquipment       BOOLEAN,
                              ResponsibleUserId     INT,
                              EntityKeyId           VARCHAR(25),
                              EntityDescription     VARCHAR(255) NOT NULL,
                              EntityAddress         VARCHAR(255),
                              EntityPostalCode      VARCHAR(20),
                              EntityCity            VARCHAR(50),
                              EntityState           VARCHAR(50),
                              EntityCountry         VARCHAR(2),
                              EntityVat             VARCHAR(30),
                              EntityPhoneNumber     VARCHAR(30),
                              EntityEmail           VARCHAR(255),
                              Priority              VARCHAR(100),
                              DeliveryForecast      DATETIME,
                              BreakdownDescription  VARCHAR(255),
                              TechnicalReport       VARCHAR(255),
                              AdditionalObservations VARCHAR(255),
                              Deleted               BOOLEAN,
                              DeletedDate           DATETIME,
                              PRIMARY KEY (Guid)
                            );" + @"
                            CREATE TABLE IF NOT EXISTS ServiceOrderDetails
                            (
                              Guid              VARCHAR(50) PRIMARY KEY NOT NULL,
                              ServiceOrderGuid  VARCHAR(50) NOT NULL,
                              ItemKeyId         VARCHAR(25) NOT NULL,
                              ItemGroupId       INT(11),
                              ItemDescription   VARCHAR(200),
                              ItemType          INT(11),
                              Quantity          DECIMAL(18,6) NOT NULL,
                              RetailPrice       DECIMAL(18,6) NOT NULL,
                              NetPrice          DECIMAL(18,6) NOT NULL,
                              TaxId             INT(11) NOT NULL,
                              TaxValue          DECIMAL(18,6) NOT NULL,
                              SerialNumber      VARCHAR(255),
                              IMEI              VARCHAR(255)
                            );";
        }

        /// <summary>
        /// Builds the post script from three independent checks, in order: SortOrder back-fill,
        /// Voucher.DocTypeKeyId removal, and the ServiceOrder equipment key conversion. The
        /// existence checks run when this method is called, so they see the schema as it is at that
        /// moment.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            // Stays empty, and is returned empty, when none of the three conditions holds.
            string resultCmd = string.Empty;

            if (_executeSortOrder)
            {
                // Overwrites SortOrder on every payment type, not only rows still at the default
                // 0. For example, types with Ids 1, 2 and 5 get SortOrder 1, 2 and 5, so the
                // starting order follows Id order.
                resultCmd += "Update XConfigPaymentTypes set SortOrder = Id;";

            }

            // The Voucher table created in GetExecuteCommands declares DocTypeKeyId as NOT NULL.
            // So this check also matches a freshly created Voucher table, and dropping the column
            // removes the need to supply it on insert.
            if (Database.ColumnExists("Voucher", "DocTypeKeyId"))
            {
                // No UPDATE comes before this drop, so whatever DocTypeKeyId held is not copied
                // into DocTypeId or any other column.
                resultCmd += "ALTER TABLE Voucher DROP COLUMN DocTypeKeyId;";
            }
            if (Database.ColumnExists("ServiceOrder", "EquipmentKeyId"))
            {
                // Older schemas identify the equipment by EquipmentKeyId, the equipment's Id as
                // text. NOT NULL with Default 0 lets the integer EquipmentId be added to existing
                // rows; each row whose key names an existing equipment then takes that equipment's
                // Id, and only then is the key column dropped. A row whose key names no equipment
                // keeps 0, as do all rows where Equipments is not there yet (MySqlInitFirstVersion12,
                // which runs after this step, creates it).
                resultCmd += @"ALTER TABLE ServiceOrder 
                            ADD COLUMN EquipmentId INT NOT NULL Default 0 AFTER UserId; ";
                // TableExists is checked here, while the string is built. If Equipments appears
                // only later, the join is simply absent from the script.
                if (Database.TableExists("Equipments"))
                {
                    // The match compares EquipmentKeyId as text against the equipment Id cast to
                    // characters. A key of '42' matches the equipment with Id 42 and sets
                    // EquipmentId to 42. A key of '042' or ' 42' matches nothing and keeps the
                    // default.
                    resultCmd += @"UPDATE ServiceOrder so INNER JOIN Equipments eq ON so.EquipmentKeyId = CAST(eq.Id AS CHAR)
                            SET so.EquipmentId = eq.Id; ";
                }
                resultCmd += "ALTER TABLE ServiceOrder DROP COLUMN EquipmentKeyId; ";
            }

            // The result concatenates statements that each end in "; ", so any combination of the
            // three blocks forms a valid sequence.
            return resultCmd; 
        }
    }

    /// <summary>
    /// Creates the equipment, RMA, lookup, contract, intervention and queue tables, gives an older
    /// ServiceOrderDetails a Guid key, and gives the return and intervention lookup tables an Id
    /// key.
    /// </summary>
    public class MySqlInitFirstVersion12 : DatabaseInitializerBase
    {
        /// <summary>
        /// Passes the same DbScriptRunFromVersion value as MySqlInitFirstVersion11.
        /// </summary>
        public MySqlInitFirstVersion12(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735)
        {

        }

        /// <summary>
        /// Registers columns that several tables created in GetExecuteCommands of this class do not
        /// declare. Examples are the RMA, ServiceOrderStates, EntityContract,
        /// ServiceOrderAccessories and ServiceOrderTasks additions. For those tables these entries
        /// are the only source of the columns. The method ends by returning the base dictionary.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> GetColumnCreationDictionary()
        {
            // NetPrice is already part of the ServiceOrderDetails definition in
            // MySqlInitFirstVersion11. This entry covers tables that lack it.
            AddDatabaseColumn(new DbDecimal("ServiceOrderDetails", "NetPrice", 18, 6, false,""));
            // The Equipments CREATE TABLE below already lists AddressIndex through Obs. These
            // entries target Equipments tables that were built without them, which IF NOT EXISTS
            // would leave untouched.
            AddDatabaseColumn(new DbInt("Equipments", "AddressIndex", true, ""));
            AddDatabaseColumn(new DbVarchar("Equipments", "InvoiceNumber", 50, true));
            AddDatabaseColumn(new DbDateTime("Equipments", "AcquisitionDate", true, ""));
            AddDatabaseColumn(new DbDateTime("Equipments", "WarrantyEnd", true, ""));
            AddDatabaseColumn(new DbVarchar("Equipments", "PictureId", 255, true));
            AddDatabaseColumn(new DbVarchar("Equipments", "ThumbId", 255, true));
            AddDatabaseColumn(new DbVarchar("Equipments", "Obs", 255, true));
            AddDatabaseColumn(new DbText("EquipmentTypes", "DefaultTasks", true, ""));
            // EquipmentId is nullable with default NULL. RMA rows whose EquipmentKeyId matches no
            // equipment therefore keep NULL after GetPostExecuteCommands.
            AddDatabaseColumn(new DbInt("RMA", "EquipmentId", true, "NULL"));
            AddDatabaseColumn(new DbVarchar("RMA", "ServiceOrderGuid", 50, true, "NULL"));
            // The CREATE TABLE for ServiceOrderStates has only KeyId and Description. The flags
            // and the SMS and email layout columns registered here are the rest of its shape.
            AddDatabaseColumn(new DbBool("serviceorderstates", "RequestReason", false, ""));
            AddDatabaseColumn(new DbBool("serviceorderstates", "CloseServiceOrder", false, ""));
            AddDatabaseColumn(new DbVarchar("ServiceOrderStates", "SMSText", 255, true));
            AddDatabaseColumn(new DbVarchar("ServiceOrderStates", "EmailLayoutGuid", 50, true));
            AddDatabaseColumn(new DbVarchar("ServiceOrderStates", "EmailLayoutHTMLGuid", 50, true));
            AddDatabaseColumn(new DbVarchar("BusinessAccountBudget", "SecundaryId",255,true, "NULL"));
            AddDatabaseColumn(new DbBool("serviceorderstates", "SendSmsToCustomer", false, ""));
            AddDatabaseColumn(new DbBool("serviceorderstates", "SendEmailToCustomer", false, ""));
            AddDatabaseColumn(new DbBool("ServiceOrder", "Closed", false, ""));
            // EntityContractType and EntityContract are created in GetExecuteCommands without
            // these columns. Every contract field below, from ContractType to Canceled, comes only
            // from this list.
            AddDatabaseColumn(new DbInt("EntityContractType", "ContractType", false, "1"));
            AddDatabaseColumn(new DbDecimal("EntityContract", "ContractValueRP", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("EntityContract", "TotalHours", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("EntityContract", "UsedHours", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("EntityContract", "AvailableHours", 18, 6, false, "0"));
            AddDatabaseColumn(new DbVarchar("EntityContract", "CovenantId", 50, false, "''"));
            AddDatabaseColumn(new DbDecimal("EntityContract", "ContractCostValue", 18, 6, false, "0"));
            AddDatabaseColumn(new DbBool("EntityContract", "Canceled", false, "0"));
            // ServiceOrderAccessories is created below with just ServiceOrderGuid and Name.
            // SerialNumber is added here as NOT NULL with an empty-string default.
            AddDatabaseColumn(new DbVarchar("ServiceOrderAccessories", "SerialNumber", 255, false, "''"));
            AddDatabaseColumn(new DbVarchar("RMA", "Status", 255, true, "NULL"));
            // HeaderGuid and CpfCnpj join the Total column added to SalesSat by
            // MySqlInitFirstVersion11. None of the three is in the SalesSat CREATE TABLE.
            AddDatabaseColumn(new DbVarchar("SalesSat", "HeaderGuid", 255, true, "NULL"));
            AddDatabaseColumn(new DbVarchar("SalesSat", "CpfCnpj", 255, true, "NULL"));
            // The ServiceOrderTasks CREATE TABLE below has no duration fields. Both come from
            // these entries.
            AddDatabaseColumn(new DbInt("ServiceOrderTasks", "DefaultDuration", false, "0"));
            AddDatabaseColumn(new DbInt("ServiceOrderTasks", "DefaultDurationType", false, "1"));
            AddDatabaseColumn(new DbVarchar("documentsheadersextradata", "ServiceOrderGuid", 50, true, "NULL"));
            AddDatabaseColumn(new DbVarchar("intervention", "InvoiceGuid", 50, true, "NULL"));
            AddDatabaseColumn(new DbVarchar("RMA", "SupplierKey", 25, true, "NULL"));
            AddDatabaseColumn(new DbVarchar("RMA", "ServiceOrderDesignation", 255, true, "NULL"));

            // Returns the dictionary the calls above filled in the base class.
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Builds the main script for this class. The ServiceOrderDetails check is evaluated first,
        /// while the string is built. The CREATE TABLE statements that follow are fixed text and
        /// are skipped by MySQL for any table that already exists.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // Each block appends a complete statement or set of statements, so leaving any block
            // out still leaves valid SQL.
            string resultCmd = string.Empty;

            // ServiceOrderDetails tables from older definitions have no Guid. Adding it with FIRST
            // as the PRIMARY KEY needs every row to get a unique non-null value. The column is
            // therefore added as nullable, each existing row is given its own UUID, and only then
            // is it made NOT NULL and the primary key.
            if (!Database.ColumnExists("ServiceOrderDetails", "Guid"))
            {
                resultCmd += "ALTER TABLE ServiceOrderDetails ADD COLUMN Guid VARCHAR(50) NULL FIRST;";
                resultCmd += "UPDATE ServiceOrderDetails SET Guid = UUID();";
                resultCmd += "ALTER TABLE ServiceOrderDetails MODIFY COLUMN Guid VARCHAR(50) NOT NULL, ADD PRIMARY KEY (Guid);";
            }

            // Id is the INT that ServiceOrder.EquipmentId, RMA.EquipmentId,
            // Intervention.EquipmentId and EquipmentDefaultTasks.EquipmentId are typed to hold. No
            // foreign key is declared, so the schema does not enforce those links. TypeKeyId,
            // BrandKeyId and ModelKeyId are VARCHAR(10), the same size as the KeyId of the type,
            // brand and model tables.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS Equipments
                            (
                              Id                INT PRIMARY KEY AUTO_INCREMENT NOT NULL,
                              Description       VARCHAR(50) NOT NULL,
                              TypeKeyId         VARCHAR(10),
                              BrandKeyId        VARCHAR(10),
                              ModelKeyId        VARCHAR(10),
                              SerialNumber      VARCHAR(255),
                              IMEI              VARCHAR(255),
                              EntityKeyId       VARCHAR(25),
                              AddressIndex      INT,
                              InvoiceNumber     VARCHAR(50),
                              AcquisitionDate   DATETIME,
                              WarrantyEnd       DATETIME,
                              PictureId         VARCHAR(50),
                              ThumbId           VARCHAR(50),
                              Obs               VARCHAR(255)
                            );";

            // No primary key, so the same accessory name can be stored more than once for one
            // order.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS ServiceOrderAccessories
                            (
                                ServiceOrderGuid    VARCHAR(50) NOT NULL,
                                Name                VARCHAR(255) NOT NULL
                            );";

            // These lookup tables share one shape: a VARCHAR(10) KeyId as primary key plus a
            // description. A duplicate KeyId insert fails, and codes longer than 10 characters do
            // not fit.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS ServiceOrderPriorities
                            (
                              KeyId         VARCHAR(10) NOT NULL,
                              Description   VARCHAR(50) NOT NULL,
                              PRIMARY KEY (KeyId)
                            );";

            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS ServiceOrderStates
                            (
                              KeyId         VARCHAR(10) NOT NULL,
                              Description   VARCHAR(50) NOT NULL,
                              PRIMARY KEY (KeyId)
                            );";

            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS EquipmentBrands
                            (
                              KeyId         VARCHAR(10) NOT NULL,
                              Description   VARCHAR(50) NOT NULL,
                              PRIMARY KEY (KeyId)
                            );";

            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS EquipmentModels
                            (
                                KeyId           VARCHAR(10) NOT NULL,
                                Description VARCHAR(50) NOT NULL,
                                PRIMARY KEY (KeyId)
                            );";

            // DefaultAccessories and DefaultTasks are TEXT. The DefaultTasks dictionary entry
            // covers EquipmentTypes tables created without it.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS EquipmentTypes
                            (
                              KeyId         VARCHAR(10) NOT NULL,
                              Description   VARCHAR(50) NOT NULL,
                              DefaultAccessories TEXT,
                              DefaultTasks  TEXT,
                              PRIMARY KEY (KeyId)
                            );";

            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS EquipmentStates
                            (
                              KeyId         VARCHAR(10) NOT NULL,
                              Description   VARCHAR(50) NOT NULL,
                              PRIMARY KEY (KeyId)
                            );";

            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS AssistanceTypes
                            (
                              KeyId         VARCHAR(10) NOT NULL,
                              Description   VARCHAR(50) NOT NULL,
                              PRIMARY KEY (KeyId)
                            );";

            // EquipmentKeyId is declared here, while EquipmentId comes only from the dictionary.
            // The rest of the RMA columns registered there (ServiceOrderGuid, Status, SupplierKey,
            // ServiceOrderDesignation) are also absent from this definition.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS rma (
                                Guid VARCHAR(50) NOT NULL,
                                RmaId VARCHAR(255) NOT NULL,
                                RmaType INT(11) NOT NULL DEFAULT 0,
                                EquipmentKeyId VARCHAR(50) DEFAULT NULL,
                                ComponentKeyId VARCHAR(50) DEFAULT NULL,
                                Quantity INT(11) DEFAULT 0,
                                Date DATETIME DEFAULT NULL,
                                ReturnType VARCHAR(255) DEFAULT NULL,
                                ReturnReason VARCHAR(255) DEFAULT NULL,
                                Observations VARCHAR(255) DEFAULT NULL,
                                ItemNotModified TINYINT(1) NOT NULL DEFAULT 0,
                                WarrantyValid TINYINT(1) NOT NULL DEFAULT 0,
                                InappropriateUsage TINYINT(1) NOT NULL DEFAULT 0,
                            PRIMARY KEY (Guid)
                            );";

            // There is no primary key, so one order can log any number of changes. The index on
            // ServiceOrderGuid serves lookups of an order's history. OriginalState and NewState
            // are VARCHAR(10), the size of ServiceOrderStates.KeyId.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS ServiceOrderStateHistory (
                                ServiceOrderGuid    VARCHAR(50) NOT NULL,
                                ChangeDate          DATETIME DEFAULT NULL,
                                OriginalState       VARCHAR(10) NOT NULL,
                                NewState            VARCHAR(10) NOT NULL,
                                StateChangeReason   VARCHAR(255) DEFAULT NULL,                                
                                ChangedBy           INT NOT NULL,
                                OperationType       INT NOT NULL,
                                INDEX IDX_ServiceOrderStateHistory_ServiceOrderGuid (ServiceOrderGuid)
                            );";

             // All three contract ids are plain int with no AUTO_INCREMENT, so every insert must
             // supply its own id. The three statements sit in one string, each ending in a
             // semicolon.
             resultCmd += @"
                            create table if not exists EntityContractGroup
                            (
                                id int not null,
                                description varchar(50) not null,
                                primary key (id)
                            );

                            create table if not exists EntityContractType
                            (
                                id int not null,
                                description varchar(50) not null,
                                renewable boolean not null default 0,
                                periodicity int not null default 3,
                                primary key (id)
                            );

                            create table if not exists EntityContract
                            (
                                id int not null,
                                entityKeyId varchar(25) not null,
                                contractGroupId int not null,
                                contractTypeId int not null,
                                contractValue decimal(18,6) not null default 0,
                                startdate datetime not null,
                                enddate datetime not null,
                                observation varchar(4000),
                                primary key (id)
                            );
                        ";

            // returntypes and returnreasons are created without any key. GetPostExecuteCommands
            // then gives each one an AUTO_INCREMENT Id primary key if the column is missing.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS returntypes (
                                Type VARCHAR(255) NOT NULL                            
                            );";

            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS returnreasons (
                                Reason VARCHAR(255) NOT NULL                            
                            );";

            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS accessories (
                                Description VARCHAR(255) NOT NULL,
                                IsCommon TINYINT(1) NOT NULL DEFAULT 0,
                            PRIMARY KEY (Description)
                            );";

            // ServiceOrderTasks.KeyId is VARCHAR(10), matching
            // EquipmentDefaultTasks.ServiceOrderTaskKeyId.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS ServiceOrderTasks
                            (
                              KeyId         VARCHAR(10) NOT NULL,
                              Description   VARCHAR(255) NOT NULL,
                              PRIMARY KEY (KeyId)
                            );";


            // The composite key allows each task to be linked to a given equipment only once.
            // Inserting the same pair a second time fails.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS EquipmentDefaultTasks
                            (
                              ServiceOrderTaskKeyId VARCHAR(10) NOT NULL,
                              EquipmentId           INT NOT NULL,
                              PRIMARY KEY (ServiceOrderTaskKeyId, EquipmentId)
                            );";

            // MySQL requires an AUTO_INCREMENT column to be the first column of an index. Id leads
            // the composite (Id, Guid) key, which satisfies that rule while Guid remains part of
            // the key.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS Intervention
                            (
                              Guid                  varchar(50)     NOT NULL,
                              Id                    int             NOT NULL AUTO_INCREMENT,
                              ServiceOrderGuid      varchar(50)     DEFAULT NULL,
                              ServiceOrderNumber    int             DEFAULT NULL,
                              ServiceOrderSerie     int             DEFAULT NULL,
                              Type                  varchar(255)    NOT NULL,
                              Description           varchar(255)    DEFAULT NULL,
                              UserId                int             NOT NULL,
                              EquipmentId           int             NOT NULL,
                              EntityKeyId           varchar(25)     NOT NULL,
                              EstimatedConclusion    datetime        DEFAULT NULL,
                              OpeningTime           datetime        DEFAULT NULL,
                              ClosureTime           datetime        DEFAULT NULL,
                              DiscountTime          decimal(18,6)   DEFAULT NULL,
                              CommuteTime           decimal(18,6)   DEFAULT NULL,
                              Problem               longtext,
                              Solution              longtext,
                              PrivateObs            longtext,
                              Concluded             tinyint(1)      DEFAULT NULL,
                              Urgent                tinyint(1)      DEFAULT NULL,
                              External              tinyint(1)      DEFAULT NULL,
                              Status                varchar(50)     DEFAULT '',
                              Deleted               tinyint(1)      DEFAULT 0,
                              DeletedDate           datetime        DEFAULT NULL,
                              PRIMARY KEY (Id, Guid)
                            );";

            // InterventionType and InterventionStatus are created keyless, like the return tables.
            // Their Id columns come from GetPostExecuteCommands.
            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS InterventionType
                            (
                                 Description        varchar(255)    DEFAULT NULL
                            );";

            resultCmd += @"
                            CREATE TABLE IF NOT EXISTS InterventionStatus
                            (
                                 Status varchar(255) NOT NULL
                            );";

            // CounterStartTime and LastAttended are NOT NULL with no default, so every insert into
            // queuecounters must supply both.
            resultCmd += @"CREATE TABLE IF NOT EXISTS `queuecounters` (
                          `CounterId` int(11) NOT NULL AUTO_INCREMENT,
                          `Description` varchar(45) DEFAULT NULL,
                          `Counter` int(11) NOT NULL DEFAULT '0',
                          `CounterStartTime` datetime NOT NULL,
                          `LastWaitingTime` int(11) NOT NULL DEFAULT '0',
                          `LastAttended` datetime NOT NULL,
                          `TotalTime` int(11) NOT NULL DEFAULT '0',
                          PRIMARY KEY (`CounterId`)
                        );";

            // Returns the concatenated script, beginning with the ServiceOrderDetails statements
            // when that check applied.
            return resultCmd;
        }

        /// <summary>
        /// Builds the post script: the RMA equipment key conversion first, then an Id key for each
        /// of four lookup tables that lacks one. Every check is independent, and each queries the
        /// schema when this method is called.
        /// </summary>
        public override string GetPostExecuteCommands()
        {            
            // Returned empty when RMA has no EquipmentKeyId and all four lookup tables already
            // have Id.
            var resultCmd = string.Empty;
            // The RMA table created above still declares EquipmentKeyId, and the dictionary adds
            // EquipmentId in its place. This drop therefore also runs on a freshly created table.
            // Rows of an older table first take the Id of the equipment their key names.
            if (Database.ColumnExists("RMA", "EquipmentKeyId") )
            {
                // Compares the key as text with the cast Id, just like the ServiceOrder conversion
                // in MySqlInitFirstVersion11. For example, key '17' sets EquipmentId to 17.
                // Unmatched rows keep NULL rather than 0, because RMA.EquipmentId is nullable. The
                // UPDATE must come before the DROP because it reads the column being dropped.
                resultCmd += "UPDATE RMA r INNER JOIN Equipments eq ON r.EquipmentKeyId = CAST(eq.Id AS CHAR) SET r.EquipmentId = eq.Id;";
                resultCmd += "ALTER TABLE RMA DROP COLUMN EquipmentKeyId;";
            }
            // When MySQL adds an AUTO_INCREMENT column to a table that already has rows, it
            // numbers them in order. A ReturnReasons table holding three reasons would get Ids 1,
            // 2 and 3. The primary key is added in the same ALTER because MySQL rejects an
            // AUTO_INCREMENT column that is not part of a key.
            if (!Database.ColumnExists("ReturnReasons", "Id") )
            {
                resultCmd += "ALTER TABLE ReturnReasons ADD COLUMN Id INT NOT NULL AUTO_INCREMENT FIRST, ADD PRIMARY KEY(Id);";
            }
            if (!Database.ColumnExists("ReturnTypes", "Id"))
            {
                resultCmd += "ALTER TABLE ReturnTypes ADD COLUMN Id INT NOT NULL AUTO_INCREMENT FIRST, ADD PRIMARY KEY(Id);";
            }
            // Same Id conversion for the intervention lookup tables. Their existing Description
            // and Status values are kept, and each row gets its own number.
            if (!Database.ColumnExists("InterventionType", "Id"))
            {
                resultCmd += "ALTER TABLE InterventionType ADD COLUMN Id INT NOT NULL AUTO_INCREMENT FIRST, ADD PRIMARY KEY(Id);";
            }
            if (!Database.ColumnExists("InterventionStatus", "Id"))
            {
                resultCmd += "ALTER TABLE InterventionStatus ADD COLUMN Id INT NOT NULL AUTO_INCREMENT FIRST, ADD PRIMARY KEY(Id);";
            }
            // Returns the statements in the order the checks appended them.
            return resultCmd;
        }
    }
}
