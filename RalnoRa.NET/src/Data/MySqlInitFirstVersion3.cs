/*
 * Create for MySQL
 */
using RalnoRa.Entities;
using RalnoRa.Utils;
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    /// <summary>
    /// Schema upgrade step for a MySQL database. It has three overrides.
    /// GetColumnCreationDictionary registers the columns to add and records which additions came
    /// back true. GetExecuteCommands returns CREATE TABLE statements. GetPostExecuteCommands turns
    /// the recorded flags into data-filling UPDATE statements. The flags are plain fields set only
    /// inside GetColumnCreationDictionary, so it must run before GetPostExecuteCommands on the same
    /// instance. Otherwise every flag is still false, and only the unconditional sortkey updates
    /// are emitted.
    /// </summary>
    public class MySqlInitFirstVersion3 : DatabaseInitializerBase
    {
        /// <summary>
        /// Optional demo settings from the constructor. When it is not null, its BusinessModelDemo
        /// decides the BusinessModel update and the country-code branches are skipped.
        /// </summary>
        DemoDataBE _demoData;

        /// <summary>
        /// Each flag holds the value AddDatabaseColumn returned for one column and gates the
        /// matching backfill in GetPostExecuteCommands. For example, _executeCurrency comes from
        /// the XConfigCurrency.Date addition and controls the currency UPDATE. A field that is
        /// never assigned keeps the bool default of false, so its block is never emitted.
        /// </summary>
        bool _executeBarNumber, _executeSeries, _executeReports, _executeCurrency, _executeDemoData, _executeSortKey, _executeDocumentTypes;
        /// <summary>
        /// Indexes map to tables in a fixed order: 0 DocumentsHeaders, 1 DocumentsHeadersSub, 2
        /// DocHeadersManual, 3 DocHeadersCanceled. GetPostExecuteCommands reads the same indexes
        /// for the same tables, so reordering the assignments without changing the reads would
        /// backfill the wrong table.
        /// </summary>
        bool[] _executeHeader = new bool[4];
        /// <summary>
        /// Indexes map to tables in this order: 0 DocBodysCanceled, 1 DocBodysManual, 2
        /// DocumentsBodys, 3 DocumentsBodysDeleted, 4 DocumentsBodysSub, 5 TmpDocumentsTables. The
        /// array length must stay equal to the number of body assignments, or an index past 5
        /// throws IndexOutOfRangeException.
        /// </summary>
        bool[] _executeBodies = new bool[6];

        /// <summary>
        /// Hands the connection and the Version201735 marker to the base class, then keeps the demo
        /// data, which may be null, for the later BusinessModel update.
        /// </summary>
        public MySqlInitFirstVersion3(MySqlDA db, DemoDataBE demoData)
            : base(db, DbScriptRunFromVersion.Version201735)
        {
            _demoData = demoData;
        }
				
		/// <summary>
		/// Registers every column through base-class helpers and captures selected boolean results
		/// into the execute flags. The return value is the inherited ColumnCreationDictionary.
		/// Nothing in this method writes to it directly, so its contents come entirely from the
		/// helper calls. The calls run in source order, and the flags must be assigned here for
		/// GetPostExecuteCommands to act on them.
		/// </summary>
		public override Dictionary<string, string> GetColumnCreationDictionary()
		{
			AddDatabaseColumn(new DbInt("XConfigDocumentsTypes", "DocumentType", true, "1"));
			AddDatabaseColumn(new DbVarchar("XConfigDocumentsCounters", "SignatureHashPT", 255, true, null));
			AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "DefaultSerieId", true, ""));
			AddDatabaseColumn(new DbBool("XConfig", "UserPasswordRequired", true, "0"));
			AddDatabaseColumn(new DbBool("XConfig", "ChangeCustomerData", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "DefaultDocumentTypeId", true, "1"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "DefaultSerieId", true, "1"));
            AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "DefaultDocumentTypeId", true, ""));
            AddDatabaseColumn(new DbInt("Users", "DefaultDocumentTypeId", true, ""));
            // The result gates the reset of RequestBarNumber to 0 for all terminal rows.
            _executeBarNumber = AddDatabaseColumn(new DbVarchar("XConfigTerminals", "RequestBarNumber", 1, true, "NULL"));
            AddDatabaseColumn(new DbVarchar("MenuComposition", "ItemImage", 255, true, null));
            AddDatabaseColumn(new DbVarchar("MenuComposition", "MenuImage", 255, true, null));
            // These four results feed _executeHeader. Each one later decides whether that table's
            // DocumentTypeId is overwritten for every row: 1 for most tables, 2 for
            // DocumentsHeadersSub.
            _executeHeader[0] = AddDatabaseColumn(new DbInt("DocumentsHeaders", "DocumentTypeId", true, "1"));
            _executeHeader[1] = AddDatabaseColumn(new DbInt("DocumentsHeadersSub", "DocumentTypeId", true, "2"));
            _executeHeader[2] = AddDatabaseColumn(new DbInt("DocHeadersManual", "DocumentTypeid", true, "1"));
            _executeHeader[3] = AddDatabaseColumn(new DbInt("DocHeadersCanceled", "DocumentTypeid", true, "1"));

            AddDatabaseColumn(new DbInt("XConfigDocumentsCounters", "SignatureVersionPT", true, ""));
            AddDatabaseColumn(new DbInt("MenuComposition", "ItemOrder", true, ""));

            // These six results feed _executeBodies in the index order listed on the field. Each
            // true value triggers an unfiltered UPDATE of DocumentTypeId on that table.
            _executeBodies[0] = AddDatabaseColumn(new DbInt("DocBodysCanceled", "DocumentTypeId", true, "1"));
            _executeBodies[1] = AddDatabaseColumn(new DbInt("DocBodysManual", "DocumentTypeId", true, "10"));
            _executeBodies[2] = AddDatabaseColumn(new DbInt("DocumentsBodys", "DocumentTypeId", true, "1"));
            _executeBodies[3] = AddDatabaseColumn(new DbInt("DocumentsBodysDeleted", "DocumentTypeId", true, "1"));
            _executeBodies[4] = AddDatabaseColumn(new DbInt("DocumentsBodysSub", "DocumentTypeId", true, "2"));
            _executeBodies[5] = AddDatabaseColumn(new DbInt("TmpDocumentsTables", "DocumentTypeId", true, "1"));
            AddDatabaseColumn(new DbInt("XConfigDocumentsTypes", "CashierFlow", true, "0"));

            AddDatabaseColumn(new DbBool("XConfigTerminals", "CloseMessages", false, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "DspLicenceMsg", false, "0"));
            AddDatabaseColumn(new DbVarchar("XConfigDocumentsTypes", "InvoiceType", 3, false, "''"));
            AddDatabaseColumn(new DbBool("XConfigDocumentsSeries", "Manual", true, "0"));
            // Only the Inactive addition is tracked for XConfigDocumentsSeries. The Manual column
            // above has no backfill.
            _executeSeries = AddDatabaseColumn(new DbBool("XConfigDocumentsSeries", "Inactive", true, "0"));
            // The result gates the update that sets TerminalId to 0 on existing Reports rows.
            _executeReports = AddDatabaseColumn(new DbInt("Reports", "TerminalId", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigDocumentsTypes", "PrintSystemType", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigDocumentsTypes", "CertificationPT", true, "1"));

            AddDatabaseColumn(new DbBool("XConfigTerminals", "UnlimitedNumberTables", true, "0"));

            // Customers columns are registered only when the table exists. On a database without
            // Customers these additions are skipped instead of being attempted against a missing
            // table. The same check guards the later AlertCredit and DeliveryTaxItemId columns.
            if (Database.TableExists("Customers"))
            {
                AddDatabaseColumn(new DbBool("Customers", "Gender", true, "0"));
            }

            AddDatabaseColumn(new DbVarchar("CustomersContacts", "PicturePath", 512, false, "''"));
            AddDatabaseColumn(new DbVarchar("CustomersContacts", "Title", 255, true, null));
            AddDatabaseColumn(new DbVarchar("CustomersContacts", "PostalCode", 255, true, null));
            AddDatabaseColumn(new DbVarchar("CustomersContacts", "State", 255, true, null));
            AddDatabaseColumn(new DbVarchar("CustomersContacts", "Position", 255, true, null));

            AddDatabaseColumn(new DbDecimal("XConfig", "ServiceTxtTax", 10, 6, true, "10"));
            AddDatabaseColumn(new DbInt("XConfig", "ServiceTxTaxesId", false, "1"));
            AddDatabaseColumn(new DbBool("Items", "ServiceTxAuto", true, "1"));
            AddDatabaseColumn(new DbVarchar("Reports", "ReportURI", 255, true, null));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "ServiceTxCanceled", true, "0"));
            // Header and body columns go through separate helpers (ToHeaders, ToBodysVersion1,
            // ToBodysVersion2) instead of AddDatabaseColumn. Their results are not stored, so none
            // of these columns gets a backfill here.
            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "Obs", 5000, true, null));
            AddDatabaseColumn(new DbBool("Items", "GroupOnOrders", true, "1"));
            AddDatabaseColumn(new DbBool("Users", "Navigate", true, "1"));
            AddDatabaseColumn(new DbBool("XConfig", "SalesManLine", true, "0"));
            AddDatabaseColumnToBodysVersion1(new DbInt("DocumentsBodys", "IdShop", true, "1"));
            AddDatabaseColumnToHeaders(new DbInt("DocumentsHeaders", "IdShop", true, "1"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "IdShop", true, "1"));
            AddDatabaseColumn(new DbBool("Users", "Manager", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigPrinterBr", "IncludeOrderNumber", false, "0"));
            AddDatabaseColumn(new DbVarchar("XConfig", "CardPrefix", 30, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "ItemPrefix", 30, true, null));
            AddDatabaseColumn(new DbDecimal("Items", "PurchasePrice", 18, 6, true, "0"));
            AddDatabaseColumn(new DbVarchar("SeriesDiscount", "Observation", 250, true, null));
            AddDatabaseColumn(new DbDecimal("SeriesDiscount", "EntryPrice", 18, 6, false, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "CardSystem", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "DefaultBar", true, "0"));
            AddDatabaseColumn(new DbDecimal("XConfigTerminals", "CxMargin", 18, 6, true, "0"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "CxTries", true, "3"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "CxRemainingTries", true, "3"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "BlindClose", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "BlockCashier", true, "0"));
            AddDatabaseColumnToHeaders(new DbDateTime("DocumentsHeaders", "DueDate", true, ""));
            AddDatabaseColumn(new DbBool("Items", "LocalPrinting", true, "0"));
            AddDatabaseColumnToHeaders(new DbDateTime("DocumentsHeaders", "LoadPlaceDate", true, ""));
            AddDatabaseColumnToHeaders(new DbDateTime("DocumentsHeaders", "UnloadPlaceDate", true, ""));
            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "LoadPlaceDescription", 512, true, null));
            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "UnloadPlaceDescription", 512, true, null));
            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "CarrierDescription", 512, true, null));
            AddDatabaseColumn(new DbDecimal("Users", "MaxDiscount", 18, 6, true, "0"));
            AddDatabaseColumn(new DbBool("Items", "GroupOnKitchen", true, "1"));
            AddDatabaseColumn(new DbBool("XConfig", "TransactionHistory", true, "0"));
            AddDatabaseColumn(new DbBool("XConfig", "OpenTablesOnce", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "Terminal", true, ""));
            AddDatabaseColumn(new DbBool("XConfig", "InitializedCardsOnly", true, "0"));
            AddDatabaseColumn(new DbBool("XConfig", "SerieCardsOnly", true, "0"));
            AddDatabaseColumn(new DbBool("XConfig", "HoldingTax", true, "0"));
            AddDatabaseColumn(new DbDecimal("XConfigSaleZonesAreaObjects", "Discount", 18, 6, true, ""));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "ShowConsumption", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "ReasonsCancellation", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "StartWithTables", true, "0"));
            // SortKey, also added via this helper below, is later filled with each row's id
            // wherever it is null, in several body tables.
            AddDatabaseColumnToBodysVersion2(new DbInt("DocumentsBodys", "ReasonsCancellation", true, ""));
            AddDatabaseColumnToBodysVersion2(new DbVarchar("DocumentsBodys", "Observation", 255, true, null));
            AddDatabaseColumn(new DbBool("XConfig", "CustomerLineDiscount", true, "0"));
            AddDatabaseColumn(new DbBool("Items", "AskingPrice", true, "1"));
            AddDatabaseColumn(new DbBool("Items", "NotMinConsumption", true, "0"));
            AddDatabaseColumn(new DbInt("MenuComposition", "LineItems", true, "1"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "ShowCustomerBoard", true, "0"));
            AddDatabaseColumn(new DbVarchar("XConfigExtraPrinters", "Report", 255, true, null));
            AddDatabaseColumn(new DbInt("XConfigExtraPrinters", "PrinterId", true, ""));
            AddDatabaseColumn(new DbInt("XConfigExtraPrinters", "TerminalOwnerId", true, ""));
            AddDatabaseColumn(new DbInt("XConfig", "FixOffer", true, ""));
            AddDatabaseColumn(new DbDecimal("XConfig", "MaxOfferQty", 18, 6, true, ""));
            AddDatabaseColumn(new DbVarchar("XConfigCurrency", "KeyId", 10, true, "'EUR'"));
            // The Date column is the trigger for the whole currency UPDATE, which rewrites Id,
            // Description, rate, symbol, KeyId and Date.
            _executeCurrency = AddDatabaseColumn(new DbDateTime("XConfigCurrency", "Date", true, ""));
            AddDatabaseColumn(new DbVarchar("XConfigSaleZonesAreaObjects", "InvoiceObs", 4000, true, null));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "ShowFacObs", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "OrdersById", true, "0"));
            // Same TableExists guard as before, applied separately because Customers may be
            // absent.
            if (Database.TableExists("Customers"))
            {
                AddDatabaseColumn(new DbDecimal("Customers", "AlertCredit", 18, 6, true, "0"));
                AddDatabaseColumn(new DbInt("Customers", "DeliveryTaxItemId", true, "-1"));
            }
            AddDatabaseColumn(new DbInt("XConfig", "DeliveryTaxesGroupId", true, ""));
            AddDatabaseColumn(new DbVarchar("Users", "SalesKeyId", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "ScannerPort", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "TaxCountryRegion", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfigTaxes", "TaxCode", 255, true, null));
            AddDatabaseColumnToBodysVersion2(new DbInt("DocumentsBodys", "IsOffer", true, "0"));            
            AddDatabaseColumn(new DbDecimal("XConfigDocumentsTypes", "LimitValue", 18, 6, true, ""));
            // Adding BusinessModel triggers the XConfig update. That update picks a value from
            // _demoData or from the licence country code, but only for the row matching
            // IniFile.ConfigID.
            _executeDemoData = AddDatabaseColumn(new DbInt("XConfig", "BusinessModel", true, ""));
            AddDatabaseColumnToBodysVersion2(new DbInt("DocumentsBodys", "SortKey", true, ""));
            AddDatabaseColumn(new DbDecimal("XConfigDocumentsTypes", "NifLimit", 18, 6, true, ""));
            AddDatabaseColumn(new DbDecimal("XConfigDocumentsTypes", "FullInfoLimit", 18, 6, true, ""));
            // Adding ReplacementDocumentTypeId triggers the multi-statement rewrite of the flow
            // columns on XConfigDocumentsTypes.
            _executeDocumentTypes = AddDatabaseColumn(new DbInt("XConfigDocumentsTypes", "ReplacementDocumentTypeId", true, ""));
            AddDatabaseColumn(new DbBool("XConfig", "ResetOrderCounter", true, "1"));
            // The dictionary is returned as the base class holds it after all the helper calls
            // above.
            return ColumnCreationDictionary;
        }
        
        /// <summary>
        /// Returns one string holding many semicolon-separated CREATE TABLE IF NOT EXISTS
        /// statements. In MySQL, IF NOT EXISTS makes each statement a no-op for a table that is
        /// already there, so running this again is harmless. It also means an existing table never
        /// gains columns from these definitions. Columns needed on older tables, such as
        /// Reports.TerminalId and ReportURI, are therefore also registered in
        /// GetColumnCreationDictionary.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // The pieces are concatenated with no separators beyond the semicolons and spaces
            // inside them. Each fragment must therefore end a statement with ";" before the next
            // CREATE starts. Embedded "\r\n" sequences are only whitespace to MySQL.
            // Concatenations like "DEFAULT " + (1).ToString() produce the text "DEFAULT 1".
            // Likewise, "CXMovDate     " + "DATE" yields an ordinary DATE column definition.
            return  ""
                + "CREATE TABLE IF NOT EXISTS MenuComposition "
                + "     (     MenuId          VARCHAR( 50 )       NOT NULL REFERENCES Items ( KeyId ),     ItemId          VARCHAR( 50 )       NOT NULL,      LineHeader         VARCHAR( 50 ),     LineLevel       int             NOT NULL DEFAULT  1 ,     LinePosition        int             NOT NULL DEFAULT  1 ,     ItemPrice       DECIMAL( 18, 6 )    DEFAULT  0  NOT NULL,     ItemDescription VARCHAR( 200 ),     ItemRequired    int             DEFAULT  0 ,     PRIMARY KEY ( MenuId, ItemId ) );"
                + "CREATE TABLE IF NOT EXISTS Reports "
                + "   (   Id                int PRIMARY KEY AUTO_INCREMENT NOT NULL,   Name              VARCHAR(40),  ReportURI         VARCHAR(255),  Parameters        VARCHAR(500),  Visible           BIT,  TerminalId        int); "
                + "CREATE TABLE IF NOT EXISTS CustomersContacts "
                + "  (  Id                 int           PRIMARY KEY AUTO_INCREMENT NOT NULL,  CustomerKeyId      VARCHAR( 25 )     NOT NULL,  Name               VARCHAR( 50 )     NOT NULL ,  Sex                BIT,  BirthDate          DATE,  Address            VARCHAR( 255 )    ,  Phone1             VARCHAR( 20 )     ,  Phone2             VARCHAR( 20 )     ,  MobilePhone1       VARCHAR( 20 )     ,  MobilePhone2       VARCHAR( 20 )     ,  MobilePhone3       VARCHAR( 20 )     ,  Email1             VARCHAR( 50 )     ,  Email2             VARCHAR( 50 )     ,  Email3             VARCHAR( 50 )     ,  Obs                VARCHAR( 4000 )     );"
                + "CREATE TABLE IF NOT EXISTS CRM_Task "
                + "  (  Id                 int           PRIMARY KEY AUTO_INCREMENT NOT NULL,  Name               VARCHAR( 4000 )     NOT NULL   ); "
                + "CREATE TABLE IF NOT EXISTS CRM_History "
                + "  (  Id                 int           PRIMARY KEY AUTO_INCREMENT NOT NULL,  CustomerKeyId      VARCHAR( 25 )     ,  Date               DATE NOT NULL,  Task_Id            int NOT NULL ,  User               int NOT NULL,  Obs                VARCHAR( 4000 )    ); "
                + "create table if not exists LockedCards "
                + "    ( "
                + "	Id int PRIMARY KEY AUTO_INCREMENT NOT NULL, "
                + "	KeyId varchar(30) NOT NULL, "
                + "	Description varchar(4000) NULL, "
                + "	LockedDate DateTime NULL, "
                + "	constraint UK_LockedCards UNIQUE (KeyID) "
                + "    ); "
                + "CREATE TABLE IF NOT EXISTS CXLog "
                + "(" +
                "       CXLogID       int       PRIMARY KEY AUTO_INCREMENT                            NOT NULL" +
				"                            UNIQUE," +
                "CXMovNDOCCX   int       NOT NULL," +
                "CXMovTerminal int       NOT NULL," +
                "CXMovDate     " + "DATE" + "          NOT NULL," +
                "CXMovTime     VARCHAR(10)   NOT NULL," +
                "CXMovUser     int       NOT NULL," +
                "Sales         REAL          NOT NULL," +
                "Declared      REAL          NOT NULL," +
                "Difference    REAL          NOT NULL );" 
                + "CREATE TABLE IF NOT EXISTS XConfigPaymentMode "
                + "   (   Id            int         PRIMARY KEY AUTO_INCREMENT                                 NOT NULL," 
                + "   PaymentKey    int         NULL,"
                + "   Description   VARCHAR( 255 )  NOT NULL                                 ," 
                + "   IncrementDays int         NULL  );"
                + "CREATE TABLE IF NOT EXISTS LoadUnloadPlace "
                + "   (   Id            int         PRIMARY KEY AUTO_INCREMENT                                 NOT NULL,   Description   VARCHAR( 255 )  NOT NULL                                  );"
                + "CREATE TABLE IF NOT EXISTS TransactionHistory "
                + "   (   Id                   int PRIMARY KEY AUTO_INCREMENT NOT NULL,   InitialTable         int NOT NULL,   FinalTable           int NOT NULL,   Employee             int NOT NULL,   ItemKeyId            varchar(25) NOT NULL,   Date                 DATETIME,   Function             varchar(100) NOT NULL ); "
                + "CREATE TABLE IF NOT EXISTS BarPrices "
                + "     (     Id int NOT NULL PRIMARY KEY,     PriceId int NOT NULL ); "
                + "CREATE TABLE IF NOT EXISTS ReasonsCancellation "
                + "  (  Id                 int           PRIMARY KEY AUTO_INCREMENT NOT NULL,  Description        VARCHAR( 255 )     ); "
                + " CREATE TABLE IF NOT EXISTS DocumentsBodysOpen "
                + "    (   Id                   int           PRIMARY KEY AUTO_INCREMENT"
                + "                                           NOT NULL,"
                + "    Session              int           NOT NULL,"
                + "    Shift                int           NOT NULL,"
                + "    Terminal             int           NOT NULL,"
                + "    NumDocCX             int           NOT NULL,"
                + "    SaleZoneAreaObjectId int           NOT NULL,"
                + "    SerieId              int           NOT NULL,"
                + "    Number               int           NOT NULL,"
                + "    OrderNumber          int           NULL,"
                + "    SessionDate          " + "DATETIME" + "          NOT NULL,"
                + "    CreationUserId       int           NOT NULL,"
                + "    CreationDate         DATETIME          NOT NULL,"
                + "    CloseUserId          int NOT NULL,"
                + "    CloseDate            DATETIME          NULL,"
                + "    SortNumber           int,"
                + "    SortLevel            int,"
                + "    EntityKeyId          VARCHAR( 25 )     NOT NULL"
                + "                                           ,"
                + "    ItemKeyId            VARCHAR( 25 )     ,"
                + "    ItemGroupId          int NOT NULL,"
                + "    ItemDescription      VARCHAR( 200 )     ,"
                + "    ItemType             int,"
                + "    Quantity             " + "DECIMAL( 18, 6 )" + ","
                + "    RetailPrice          " + "DECIMAL( 18, 6 )" + ","
                + "    TaxId                int NOT NULL ,"
                + "    TaxValue             " + "DECIMAL( 18, 6 )" + ","
                + "    Discount             VARCHAR( 20 )     ,"
                + "    DiscountValue        " + "DECIMAL( 18, 6 )" + ","
                + "    TotalIncome          " + "DECIMAL( 18, 6 )" + ","
                + "    TotalTaxes           " + "DECIMAL( 18, 6 )" + ","
                + "    TotalDiscounts       " + "DECIMAL( 18, 6 )" + ","
                + "    Total                " + "DECIMAL( 18, 6 )" + ","
                + "    PaymentType          int NOT NULL,"
                + "    Deleted              BIT,"
                + "    DeletedDate          " + "DATETIME" + ","
                + "    Bar                  int           NULL,"
                + "    DocumentTypeId       int           NULL"
                + "                                           " + "DEFAULT " + (1).ToString()
                + "                                           ,"
                + "    IdShop               INT               NULL"
                + "                                           " + "DEFAULT " + (1).ToString()
                + " );"
                + "create table if not exists XConfigExtraPrinters "
                + "    ( "
                + "	Id int PRIMARY KEY AUTO_INCREMENT NOT NULL, "
                + "	ConfigId int not null, "
                + "	TerminalId int NOT NULL, "
                + "	Driver varchar(255), "
                + "	Port varchar(255), "
                + "	FunctionName varchar(50) "
                + "    ); "
                + "CREATE TABLE IF NOT EXISTS XConfigOfferSystem "
                + "    (  "
                + "        Id             INTEGER           PRIMARY KEY                                      NOT NULL,  "
                + "        Description    VARCHAR( 255 )    NOT NULL,  "
                + "        Type           VARCHAR( 255 )    NOT NULL,  "
                + "        Number         INTEGER           NOT NULL,  "
                + "        GroupId        TEXT              NOT NULL,  "
                + "        ItemKeyId      TEXT              NOT NULL,  "
                + "        SerieId        TEXT              NOT NULL,  "
                + "        MinCard        INTEGER           NOT NULL,  "
                + "        MaxCard        INTEGER           NOT NULL,  "
                + "        Value          DECIMAL( 16, 6 )  NOT NULL,  "
                + "        ExcludedBars   TEXT              NOT NULL,  "
                + "        ExcludedGroups TEXT              NOT NULL,  "
                + "        ExcludedItems  TEXT              NOT NULL,  "
                + "        MaxQuantity    INTEGER           NOT NULL  "
                + "    );"
                + " Create table if not exists XConfigFunctionPasswords "
                + " ( "
                + " Function VARCHAR ( 255 ) PRIMARY KEY NOT NULL, "
                + " Password VARCHAR ( 512 ) NOT NULL "
                + " );"
                + " Create table if not exists XConfigFunctionPasswords "
                + " ( "
                + " Function VARCHAR ( 255 ) PRIMARY KEY NOT NULL, "
                + " Password VARCHAR ( 512 ) NOT NULL "
                + " );"
                + "CREATE TABLE IF NOT EXISTS `crm_state` ( `id` int(11) unsigned NOT NULL AUTO_INCREMENT, `state` varchar(40) DEFAULT '', PRIMARY KEY (`id`) );"
                + "CREATE TABLE IF NOT EXISTS `crm_priority` ( `id` int(11) unsigned NOT NULL AUTO_INCREMENT, `priority` varchar(40) DEFAULT '', PRIMARY KEY (`id`) );"

                + "\r\n" +
                "                CREATE TABLE IF NOT EXISTS Delivery ( \r\n" +
                "                                    Id                 INTEGER  NOT NULL PRIMARY KEY AUTO_INCREMENT,\r\n" +
                "                                    TerminalId         INTEGER,\r\n" +
                "                                    CustomerId         TEXT,\r\n" +
                "                                    EmployeeId         INTEGER,\r\n" +
                "                                    DeliveryEmployeeId INTEGER,\r\n" +
                "                                    DocumentNumber     INTEGER,\r\n" +
                "                                    Total              DECIMAL(18,6),\r\n" +
                "                                    CreationDate       DATETIME,\r\n" +
                "                                    CloseDate          DATETIME,\r\n" +
                "                                    DeliveryTaxItemId  INTEGER,\r\n" +
                "                                    Status             INTEGER,\r\n" +
                "                                    UNIQUE ( Id ASC ) \r\n" +
                "                                    );" +
                "create table if not exists TerminalSync(\r\n" +
                "                            Id INTEGER NOT NULL PRIMARY KEY AUTO_INCREMENT,\r\n" +
                "                            TerminalId INTEGER,\r\n" +
                "                            Flag TEXT,\r\n" +
                "                            UNIQUE ( Id ASC ) \r\n" +
                "                            );";
        }

        /// <summary>
        /// Builds the post-upgrade UPDATE script by appending one statement per condition, in this
        /// order: header and body DocumentTypeId backfills, series, reports, currency, business
        /// model, the unconditional sortkey fills, then document-type flows. The sortkey updates
        /// are always appended, so the result is never empty, even when every flag is false.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            // Accumulated with +=, so statements appear in exactly the order the blocks below run.
            string command = string.Empty;
            #region Headers

            //XConfigTerminals
            if (_executeBarNumber)
            {
                // No WHERE clause: every terminal row gets 0, not just rows left NULL by the
                // column's "NULL" default.
                command += "update XConfigTerminals set RequestBarNumber = 0;";
            }

            //DocumentsHeaders
            if (_executeHeader[0])
                command += "update DocumentsHeaders set DocumentTypeId = 1;";

            //DocumentsHeadersSub
            if (_executeHeader[1])
                command += "update DocumentsHeadersSub set DocumentTypeId = 2;";

            //DocHeadersManual
            if (_executeHeader[2])
                command += "update DocHeadersManual set DocumentTypeId = 1;";

            //DocHeadersCanceled
            if (_executeHeader[3])
                command += "update DocHeadersCanceled set DocumentTypeId = 1;";
            #endregion

            #region Bodys
            //DocBodysCanceled
            if (_executeBodies[0])
                command += "update DocBodysCanceled set DocumentTypeId = 1;";

            //DocBodysManual
            if (_executeBodies[1])
                command += "update DocBodysManual set DocumentTypeId = 1;";

            //DocumentsBodys
            if (_executeBodies[2])
                command += "update DocumentsBodys set DocumentTypeId = 1;";

            //DocumentsBodysDeleted
            if (_executeBodies[3])
                command += "update DocumentsBodysDeleted set DocumentTypeId = 1;";

            //DocumentsBodysSub
            if (_executeBodies[4])
                command += "update DocumentsBodysSub set DocumentTypeId = 2;";

            //TmpDocumentsTables
            if (_executeBodies[5])
                command += "update TmpDocumentsTables set DocumentTypeId = 1;";
            #endregion
            // Sets Inactive to 0 on every series row, only when the column was just registered.
            if (_executeSeries)
                command += "update XConfigDocumentsSeries set Inactive = 0;";

            // Runs only when the Reports.TerminalId addition returned true.
            if (_executeReports)
            {
                // The Id > -1 condition matches every row with a non-negative Id. That covers all
                // rows produced by the AUTO_INCREMENT key defined for Reports in
                // GetExecuteCommands.
                command += "update Reports set TerminalId = 0 where Id > -1;";
            }

            // Exactly one currency statement is appended, chosen by XDLicence.ClientCountryCode.
            // Any code other than 55, 44 or 244 falls to the final branch. No branch has a WHERE
            // clause, so each one rewrites every row of XConfigCurrency.
            if (_executeCurrency)
            {
                // The timestamp is formatted as yyyy-MM-dd HH:mm and wrapped in MySQL's DATE(),
                // which keeps only the date part. The value comes from the local clock at the
                // moment this method runs.
                if (XDLicence.ClientCountryCode == 55) //Brazil
                {
                    // Id is forced to 1 along with the other fields. SymbolPosition here is 0,
                    // while the last two branches use 1.
                    command += "update XConfigCurrency Set Id = 1, Description = 'Real', EuroConvertionRate = 1, Symbol = 'R$', SymbolPosition = 0, KeyId = 'BRL',Date = date('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "');";
                }
                else if (XDLicence.ClientCountryCode == 44) //England
                {
                    command += "update XConfigCurrency Set Id = 1, Description = 'Pound', EuroConvertionRate = 1, Symbol = '£', SymbolPosition = 0, KeyId = 'GBP',Date = date('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "');";
                }
                else if (XDLicence.ClientCountryCode == 244) //Angola
                {
                    command += "update XConfigCurrency Set Id = 1, Description = 'Kwanza', EuroConvertionRate = 1, Symbol = 'Kz', SymbolPosition = 1, KeyId = 'KWZ',Date = date('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "');";
                }
                else
                {
                    // Fallback for every country code not matched above. KeyId 'EUR' matches the
                    // default registered for the XConfigCurrency.KeyId column.
                    command += "update XConfigCurrency Set Id = 1, Description = 'Euro', EuroConvertionRate = 1, Symbol = '€', SymbolPosition = 1, KeyId = 'EUR',Date = date('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "');";
                }
            }

            if (_executeDemoData)
            {
                // Demo data takes priority: when _demoData is set, the country code is not
                // consulted at all.
                if (_demoData != null)
                {
                    // BusinessModelDemo is passed through Convert.ToInt32 and written as a bare
                    // number. The WHERE clause limits the change to the XConfig row whose Id
                    // equals IniFile.ConfigID. For example, with ConfigID 1 and a value of 2, this
                    // appends "update XConfig set BusinessModel = 2 where Id= 1;".
                    command += "update XConfig set BusinessModel = " + Convert.ToInt32(_demoData.BusinessModelDemo).ToString() +
                          " where Id= " + IniFile.ConfigID.ToString() + ";";
                }
                else if (XDLicence.ClientCountryCode == 55) //Brazil
                {
                    // Each country branch writes a fixed number. For example, with no demo data
                    // and country code 34, the result is "update XConfig set BusinessModel = 3
                    // where Id= " plus ConfigID. Codes not listed fall through to 0.
                    command += "update XConfig set BusinessModel = 2  where Id= " + IniFile.ConfigID.ToString() + ";";
                }
                else if (XDLicence.ClientCountryCode == 351 || XDLicence.ClientCountryCode == 258) //Portugal or Mozambique
                {
                    // Two country codes, 351 and 258, share the same value of 1.
                    command += "update XConfig set BusinessModel = 1  where Id= " + IniFile.ConfigID.ToString() + ";";
                }
                else if (XDLicence.ClientCountryCode == 34) //Spain
                {
                    command += "update XConfig set BusinessModel = 3  where Id= " + IniFile.ConfigID.ToString() + ";";
                }
                else if (XDLicence.ClientCountryCode == 244) //Angola
                {
                    command += "update XConfig set BusinessModel = 4  where Id= " + IniFile.ConfigID.ToString() + ";";
                }
                else if (XDLicence.ClientCountryCode == 39) //Italy
                {
                    command += "update XConfig set BusinessModel = 5  where Id= " + IniFile.ConfigID.ToString() + ";";
                }
                else
                {
                    command += "update XConfig set BusinessModel = 0  where Id= " + IniFile.ConfigID.ToString() + ";";
                }
            }

            // These seven fills run on every call, not behind a flag. Each copies the row's id
            // into sortkey only where sortkey is still NULL, so repeated runs leave filled rows
            // alone. For example, a row with id 57 and no sortkey gets sortkey 57. A row already
            // holding 3 keeps 3.
            command += "update documentsbodys set sortkey = id where sortkey is null;";
            command += "update DocumentsBodysSub set sortkey = id where sortkey is null;";
            command += "update DocumentsBodysDeleted set sortkey = id where sortkey is null;";
            command += "update TmpDocumentsTables set sortkey = id where sortkey is null;";
            command += "update DocBodysCanceled set sortkey = id where sortkey is null;";
            command += "update DocBodysManual set sortkey = id where sortkey is null;";
            command += "update DocumentsBodysOpen set sortkey = id where sortkey is null;";
            

            // Runs only when ReplacementDocumentTypeId was registered on XConfigDocumentsTypes in
            // this pass.
            if (_executeDocumentTypes)
            {
                // The six statements depend on their order. The first sets baseline values on
                // every row, and each later one overrides a subset. The NE statement assigns
                // InvoiceType from KeyId before the last statement filters on invoiceType = 'NE',
                // so swapping them changes which rows get StockFlow 4. Traced results: an 'NC' row
                // ends with CheckingAccountFlow 2, StockFlow 0, CashierFlow 2. A 'GR' row ends
                // with CheckingAccountFlow 0, StockFlow 2, CashierFlow 0. A 'SUB' row ends with
                // all three flows at 0.
                command += "UPDATE XConfigDocumentsTypes \r\n" +
                       "                       SET \r\n" +
                       "                           DocumentType = 0,\r\n" +
                       "                           CheckingAccountFlow = 1,\r\n" +
                       "                           StockFlow = 2,\r\n" +
                       "                           CashierFlow = 1;\r\n" +
                       "\r\n" +
                       "                       UPDATE XConfigDocumentsTypes \r\n" +
                       "                       SET \r\n" +
                       "                           InvoiceType = 'NE'\r\n" +
                       "                       WHERE\r\n" +
                       "                           KeyId = 'NE';\r\n" +
                       "\r\n" +
                       "                       UPDATE XConfigDocumentsTypes \r\n" +
                       "                       SET \r\n" +
                       "                           CheckingAccountFlow = 0,\r\n" +
                       "                           CashierFlow = 0\r\n" +
                       "                       WHERE\r\n" +
                       "                           invoiceType = 'SUB'\r\n" +
                       "                               OR invoiceType = 'GR'\r\n" +
                       "                               OR invoiceType = 'GT';\r\n" +
                       "\r\n" +
                       "                       UPDATE XConfigDocumentsTypes \r\n" +
                       "                       SET \r\n" +
                       "                           StockFlow = 0\r\n" +
                       "                       WHERE\r\n" +
                       "                           invoiceType = 'SUB';\r\n" +
                       "\r\n" +
                       "                       UPDATE XConfigDocumentsTypes \r\n" +
                       "                       SET \r\n" +
                       "                           StockFlow = 0,\r\n" +
                       "                           CheckingAccountFlow = 2,\r\n" +
                       "                           CashierFlow = 2\r\n" +
                       "                       WHERE\r\n" +
                       "                           invoiceType = 'NC';\r\n" +
                       "\r\n" +
                       "                       UPDATE XConfigDocumentsTypes \r\n" +
                       "                       SET \r\n" +
                       "                           StockFlow = 0                                                          \r\n" +
                       "                       WHERE\r\n" +
                       "                           invoiceType = 'ND';\r\n" +
                       "\r\n" +
                       "                       UPDATE XConfigDocumentsTypes \r\n" +
                       "                       SET \r\n" +
                       "                           StockFlow = 4\r\n" +
                       "                       WHERE\r\n" +
                       "                           invoiceType = 'NE';";
            }

            // The caller gets the whole script as one string. It always contains at least the
            // sortkey updates.
            return command;
        }
    }
}
