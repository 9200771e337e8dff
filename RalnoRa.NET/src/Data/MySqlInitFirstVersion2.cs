/*
 * Upgrades a MySQL schema in three pieces that the base initializer uses: a list of columns to
 * add, a script of CREATE TABLE statements, and a follow-up script of data changes.
 * GetColumnCreationDictionary builds the column list. It also keeps, in three private flags, what
 * AddDatabaseColumn returned for three of those columns. GetPostExecuteCommands reads those flags,
 * so it has to run after GetColumnCreationDictionary on the same instance; called first, every
 * flag is still false and it returns an empty string. GetExecuteCommands uses none of this state
 * and does not depend on call order.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    /// <summary>
    /// Inicialização da Base de dados para MySql - primeira versão 2.0
    /// </summary>
    public class MySqlInitFirstVersion2 : DatabaseInitializerBase
    {
        #region Private fields

        /// <summary>
        /// Holds what AddDatabaseColumn returned for XConfigTerminals.KeyboardOnly. When true,
        /// GetPostExecuteCommands adds an update setting KeyboardOnly to 0 on every terminal row.
        /// It stays false until GetColumnCreationDictionary runs.
        /// </summary>
        private bool _executeKeyboardOnly;
        /// <summary>
        /// Holds what AddDatabaseColumn returned for XConfig.BusinessDataGlobal. When true,
        /// GetPostExecuteCommands writes the default header template into that column for every
        /// XConfig row.
        /// </summary>
        private bool _executeBusinessDataGlobal;
        /// <summary>
        /// Holds what AddDatabaseColumn returned for XConfigDocumentsTypes.KeyId. When true,
        /// GetPostExecuteCommands deletes every row of XConfigDocumentsTypes.
        /// </summary>
        private bool _executeDocumentKeyId;

        #endregion

        #region Constructor

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="db">Base de dados do Cliente</param>
        public MySqlInitFirstVersion2(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735) { }

        #endregion

        #region Public override methods

        /// <summary>
        /// Retorna a lista de tabelas nas quais deve ser criada uma coluna de forma genérica (não específica de um motor)
        /// </summary>
        /// <returns>Retorna uma lista de colunas a serem criadas</returns>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            //Retorna um flag que indica se deve ou não executar a linha de código e atualiza o campo
            AddDatabaseColumn(new DbInt("emailconfiguration", "TerminalId"));
            // The EmailConfiguration CREATE TABLE in GetExecuteCommands also defines these
            // emailconfiguration columns. That statement uses IF NOT EXISTS, so it leaves a table
            // that already exists as it is; this list is where such a table gets the columns. The
            // return value of most entries here is discarded.
            AddDatabaseColumn(new DbInt("emailconfiguration", "FunctionId"));
            AddDatabaseColumn(new DbTimeStamp("emailconfiguration", "SyncStamp"));
            AddDatabaseColumn(new DbText("emailconfiguration", "EmailSubject"));
            AddDatabaseColumn(new DbText("emailconfiguration", "EmailBody"));
            AddDatabaseColumn(new DbInt("emailconfiguration", "ClientType"));
            // Entries differ in the optional arguments after the column name: none, a length, or a
            // bool followed by a string. The string goes in exactly as written, so "1" here, "0"
            // on ManualInvoiceCounter and the quoted "'UND'" on ShortName reach AddDatabaseColumn
            // with or without their own single quotes.
            AddDatabaseColumn(new DbInt("XConfig", "Shift", true, "1"));
            AddDatabaseColumn(new DbInt("XConfigPrinters", "NumberCopies"));
            // Seven DbBool flags on XConfig, one per weekday, each added as its own column.
            // Nothing else in this class refers to them, so adding or removing a day touches only
            // these entries.
            AddDatabaseColumn(new DbBool("XConfig", "ClosedMondays"));
            AddDatabaseColumn(new DbBool("XConfig", "ClosedTuesdays"));
            AddDatabaseColumn(new DbBool("XConfig", "ClosedWednesdays"));
            AddDatabaseColumn(new DbBool("XConfig", "ClosedThursdays"));
            AddDatabaseColumn(new DbBool("XConfig", "ClosedFridays"));
            AddDatabaseColumn(new DbBool("XConfig", "ClosedSaturdays"));
            AddDatabaseColumn(new DbBool("XConfig", "ClosedSundays"));
            AddDatabaseColumn(new DbBool("XConfig", "CloseDayCashier"));
            AddDatabaseColumn(new DbBool("XConfig", "CloseDaySendEmail"));
            AddDatabaseColumn(new DbVarchar("XConfig", "SignatureHashManualPT", 255));
            AddDatabaseColumn(new DbVarchar("XConfig", "ManualInvoiceCounter", 255, false, "0"));
            // Items gets a BarcodeType column here. The ItemsBarcodes table created in
            // GetExecuteCommands defines its own BarcodeType column inline, so it has no entry in
            // this list.
            AddDatabaseColumn(new DbInt("Items", "BarcodeType"));
            AddDatabaseColumn(new DbDateTime("XConfig", "LastSessionClose"));
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "BoardType", 255));
            // BoardZones is created in GetExecuteCommands without an Employees column. Employees
            // comes only from this entry.
            AddDatabaseColumn(new DbVarchar("BoardZones", "Employees", 255));
            // ImagePath is varchar(512), the longest length in this list apart from the 1000 of
            // BusinessDataGlobal. A path longer than 512 characters does not fit the column.
            AddDatabaseColumn(new DbVarchar("Users", "ImagePath", 512));
            AddDatabaseColumn(new DbDateTime("Users", "LastLogin"));
            AddDatabaseColumn(new DbInt("Users", "Logins"));
            // The return value is kept only for this entry and for BusinessDataGlobal and KeyId.
            // This flag gates the KeyboardOnly reset in GetPostExecuteCommands, so the reset is
            // emitted only in a run where AddDatabaseColumn returned true for this column.
            _executeKeyboardOnly = AddDatabaseColumn(new DbVarchar("XConfigTerminals", "KeyboardOnly", 1));
            AddDatabaseColumn(new DbInt("Users", "ChangePassword"));
            // X64Conections, spelled as written, is created in GetExecuteCommands with only Id,
            // IDX64 and IDSalesMan. IsLoged comes only from this entry.
            AddDatabaseColumn(new DbInt("X64Conections", "IsLoged"));
            AddDatabaseColumn(new DbBool("XConfig", "AutoCloseSession", false));
            AddDatabaseColumn(new DbDateTime("XConfig", "AutoCloseTime"));
            AddDatabaseColumn(new DbBool("XConfig", "FamiXAlphaSort"));
            AddDatabaseColumn(new DbBool("XConfig", "CustomerFields", true, "1"));
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "InitialDisplayMessage", 255));
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "FinalDisplayMessage", 255));
            // DisplayTimout is spelled as written. The column name is a plain string, so every
            // query that reads it must use this exact spelling.
            AddDatabaseColumn(new DbInt("XConfigTerminals", "DisplayTimout", true, "10000"));
            // Stores the result for BusinessDataGlobal. GetPostExecuteCommands fills the column
            // with a default template only when this is true; when AddDatabaseColumn returns
            // false, the column keeps whatever value it already holds.
            _executeBusinessDataGlobal = AddDatabaseColumn(new DbVarchar("XConfig", "BusinessDataGlobal", 1000));
            // XConfigSaleZonesAreaObjects gets twenty numbered XPrinter flags plus SContaPrinterId
            // and FContaPrinterId, twenty-two columns in all. The Users block below lists the same
            // twenty-two names separately.
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter1"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter2"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter3"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter4"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter5"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter6"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter7"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter8"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter9"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter10"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter11"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter12"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter13"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter14"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter15"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter16"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter17"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter18"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter19"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "XPrinter20"));
            AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "SContaPrinterId"));
            AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "FContaPrinterId"));
            // The same twenty XPrinter flags and the two printer id columns as in the block above,
            // now added to Users.
            AddDatabaseColumn(new DbBool("Users", "XPrinter1"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter2"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter3"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter4"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter5"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter6"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter7"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter8"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter9"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter10"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter11"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter12"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter13"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter14"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter15"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter16"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter17"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter18"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter19"));
            AddDatabaseColumn(new DbBool("Users", "XPrinter20"));
            AddDatabaseColumn(new DbInt("Users", "SContaPrinterId"));
            AddDatabaseColumn(new DbInt("Users", "FContaPrinterId"));
            // The default 'UND' carries its own single quotes inside the C# string. At three
            // characters it fills the declared length of 3 exactly. The KeyId entry below does the
            // same with 'XXX'.
            AddDatabaseColumn(new DbVarchar("XConfigItemsUnits", "ShortName", 3, false, "'UND'"));
            // The last kept flag. When it is true, GetPostExecuteCommands deletes every row of
            // XConfigDocumentsTypes, so the rows that existed before KeyId was added are removed
            // rather than kept.
            _executeDocumentKeyId = AddDatabaseColumn(new DbVarchar("XConfigDocumentsTypes", "KeyId", 3, false, "'XXX'"));

            // Returns ColumnCreationDictionary from the base class; this method builds no
            // dictionary of its own. Calling it again re-runs every AddDatabaseColumn call and
            // overwrites the three flags with the new results.
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Retorna um script de comandos SQL a ser executado
        /// </summary>
        /// <returns>Retorna um string com os comandos</returns>
        public override string GetExecuteCommands()
        {
            // Builds one string of semicolon-terminated statements. Every table uses CREATE TABLE
            // IF NOT EXISTS, and the single seed row uses INSERT IGNORE on primary key 1, so
            // running the script again skips objects and rows that already exist. The three body
            // tables share one column list, and so do the three header tables. Header
            // DiscountValue is DECIMAL(6,3), holding at most 999.999, while the money columns use
            // DECIMAL(18,6). In each header table, the unique key on (SerieId, Number,
            // DocumentTypeId) rejects a second row with the same series, number and type. The seed
            // row stores 0 for ReductionZonClosingDay, although that column's default is 1.
            return ""
                + "CREATE TABLE IF NOT EXISTS DocumentsBodysSub ("
                + "     Id                   int           PRIMARY KEY AUTO_INCREMENT                                            NOT NULL,"
                + "     Session              int           NOT NULL,"
                + "     Shift                int           NOT NULL,"
                + "     Terminal             int           NOT NULL,"
                + "     NumDocCX             int           NOT NULL,"
                + "     SaleZoneAreaObjectId int           NOT NULL,"
                + "    SerieId              int           NOT NULL,"
                + "     Number               int           NOT NULL,"
                + "     OrderNumber          int           NULL,"
                + "     SessionDate          DATETIME          NOT NULL,"
                + "     CreationUserId       int           NOT NULL,"
                + "     CreationDate         DATETIME          NOT NULL,"
                + "     CloseUserId          int NOT NULL,"
                + "     CloseDate            DATETIME          NULL,"
                + "     SortNumber           int,"
                + "     SortLevel            int,"
                + "     EntityKeyId          VARCHAR( 25 )     NOT NULL ,"
                + "     ItemKeyId            VARCHAR( 25 )  ,"
                + "     ItemGroupId          int NOT NULL,"
                + "     ItemDescription      VARCHAR( 200 )  ,"
                + "     ItemType             int ,"
                + "     Quantity             DECIMAL( 18, 6 ),"
                + "     RetailPrice          DECIMAL( 18, 6 ),"
                + "     TaxId                int NOT NULL,"
                + "     TaxValue             DECIMAL( 18, 6 ),"
                + "     Discount             VARCHAR(20) ,"
                + "     DiscountValue        DECIMAL( 18, 6 ),"
                + "     TotalIncome          DECIMAL( 18, 6 ),"
                + "     TotalTaxes           DECIMAL( 18, 6 ),"
                + "     TotalDiscounts       DECIMAL( 18, 6 ),"
                + "     Total                DECIMAL( 18, 6 ),"
                + "     PaymentType          int NOT NULL,"
                + "     Deleted              BIT, " //0-False(Normal), 1-True(Apagado)
                + "     DeletedDate          DATETIME, " //Usado para Sincronizar Apagados
                + "     Bar                  int NULL ); "

                + "CREATE TABLE IF NOT EXISTS DocumentsHeadersSub ("
                + "     Id                   int           PRIMARY KEY AUTO_INCREMENT                                            NOT NULL,"
                + "     Terminal             int           NOT NULL,"
                + "     NumDocCx             int           NOT NULL,"
                + "     Session              int           NOT NULL,"
                + "     Shift                int           NOT NULL,"
                + "     SaleZoneAreaObjectId int           NOT NULL,"
                + "     SerieId              int           NOT NULL,"
                + "     Number               int           NOT NULL,"
                + "     SignatureHashPT      VARCHAR( 255)     NULL," //SignatureData
                + "     SignatureVersionPT   int           NULL," //SignatureVersion
                + "     SignatureStampPT     VARCHAR ( 4 )     NULL," //SignatureStamp
                + "     TotalCustomers       int           NULL,"
                + "     OsDate               DATETIME          NOT NULL,"
                + "     CreationDate         DATETIME          NOT NULL,"
                + "     CreationUserId       int           NOT NULL,"
                + "     CloseUserId          int NOT NULL,"
                + "     CloseDate            DATETIME,"
                + "     EntityKeyId          VARCHAR( 25 )     NOT NULL  ,"
                + "     EntityDescription    VARCHAR( 100 ) ,"
                + "     EntityAddress        VARCHAR( 200 ) ,"
                + "     EntityPostalCode     VARCHAR( 20 ) ,"
                + "     EntityCity           VARCHAR( 50 ) ,"
                + "     EntityState          VARCHAR( 50 ) ,"
                + "     EntityVat            VARCHAR( 30 ) ,"
                + "     CurrencyId           int           NOT NULL,"
                + "     CurrencyRate         DECIMAL( 18, 6 )  NOT NULL ," //Valor do cambio no momento do documento
                + "     Discount             VARCHAR(20) NULL ,"
                + "     DiscountValue        DECIMAL( 6, 3 ),"
                + "     RoundValue           DECIMAL( 18, 6 ),"
                + "     TotalIncome          DECIMAL( 18, 6 ),"
                + "     TotalTaxes           DECIMAL( 18, 6 ),"
                + "     TotalDiscounts       DECIMAL( 18, 6 ),"
                + "     Total                DECIMAL( 18, 6 ),"
                + "     PaymentType          int           NOT NULL,"
                + "     DocumentCopy         BIT, "//0-Normal, 1-Cópia
                + "     Deleted              BIT, " //0-False(Normal), 1-True(Apagado)
                + "     SubTotalReference    VARCHAR(4000) NULL, " //Referência de documento para Anulação
                + "     DocReference         VARChar(255) NULL," //Usado para Exportação para contabilidade
                + "     DocumentTypeId       INT NOT NULL," //1 - Factura; 29 - Fatura Manual
                + "     CONSTRAINT UK_DocumentsHeaders UNIQUE (SerieId, Number, DocumentTypeId ) " //Garantir que não é possivel inserir a mesma fatura de uma série
                + "); "

                + "CREATE TABLE IF NOT EXISTS EmailConfiguration ("
                + "   Id                int PRIMARY KEY AUTO_INCREMENT NOT NULL,"
                + "   ConfigID          int,"
                + "   TerminalId        int,"
                + "   FunctionId        int,"
                + "   SmtpServer        VarChar(100),"
                + "  SmtpPort          int,"
                + "  SenderEmail       VarChar(100),"
                + "  SmtpUser          VarChar(100),"
                + "  SmtpPassword      VarChar(100),"
                + "  ReceiverEmail1    VarChar(100),"
                + "  ReceiverEmail2    VarChar(100),"
                + "  ReceiverEmail3    VarChar(100),"
                + "  ReceiverEmail4    VarChar(100),"
                + "  Obs1              VarChar(1000),"
                + "  Obs2              VarChar(1000),"
                + "  SyncStamp         timestamp, "
                + "  EmailSubject      text, "
                + "  EmailBody         text, "
                + "  ClientType        int "
                + "); "

                + "CREATE TABLE IF NOT EXISTS DocHeadersCanceled ("
                + "     Id                   int           PRIMARY KEY AUTO_INCREMENT                                            NOT NULL,"
                + "     Terminal             int           NOT NULL,"
                + "     NumDocCx             int           NOT NULL,"
                + "     Session              int           NOT NULL,"
                + "     Shift                int           NOT NULL,"
                + "     SaleZoneAreaObjectId int           NOT NULL,"
                + "     SerieId              int           NOT NULL,"
                + "     Number               int           NOT NULL,"
                + "     SignatureHashPT      VARCHAR( 255)     NULL," //SignatureData
                + "     SignatureVersionPT   int           NULL," //SignatureVersion
                + "     SignatureStampPT     VARCHAR ( 4 )     NULL," //SignatureStamp
                + "     TotalCustomers       int           NULL,"
                + "     OsDate               DATETIME          NOT NULL,"
                + "     CreationDate         DATETIME          NOT NULL,"
                + "     CreationUserId       int           NOT NULL,"
                + "     CloseUserId          int NOT NULL,"
                + "     CloseDate            DATETIME,"
                + "     EntityKeyId          VARCHAR( 25 )     NOT NULL  ,"
                + "     EntityDescription    VARCHAR( 100 ) ,"
                + "     EntityAddress        VARCHAR( 200 ) ,"
                + "     EntityPostalCode     VARCHAR( 20 ) ,"
                + "     EntityCity           VARCHAR( 50 ) ,"
                + "     EntityState          VARCHAR( 50 ) ,"
                + "     EntityVat            VARCHAR( 30 ) ,"
                + "     CurrencyId           int           NOT NULL,"
                + "     CurrencyRate         DECIMAL( 18, 6 )  NOT NULL ," //Valor do cambio no momento do documento
                + "     Discount             VARCHAR(20) NULL ,"
                + "     DiscountValue        DECIMAL( 6, 3 ),"
                + "     RoundValue           DECIMAL( 18, 6 ),"
                + "     TotalIncome          DECIMAL( 18, 6 ),"
                + "     TotalTaxes           DECIMAL( 18, 6 ),"
                + "     TotalDiscounts       DECIMAL( 18, 6 ),"
                + "     Total                DECIMAL( 18, 6 ),"
                + "     PaymentType          int           NOT NULL,"
                + "     DocumentCopy         BIT, "//0-Normal, 1-Cópia
                + "     Deleted              BIT, " //0-False(Normal), 1-True(Apagado)
                + "     SubTotalReference    VARCHAR(4000) NULL, " //Referência de documento para Anulação
                + "     DocReference         VARChar(255) NULL," //Usado para Exportação para contabilidade
                + "     DocumentTypeId       INT NOT NULL," //1 - Factura; 29 - Fatura Manual
                + "     CONSTRAINT UK_DocumentsHeaders UNIQUE (SerieId, Number, DocumentTypeId ) " //Garantir que não é possivel inserir a mesma fatura de uma série
                + "); "

                + "CREATE TABLE IF NOT EXISTS DocBodysCanceled ("
                + "     Id                   int           PRIMARY KEY AUTO_INCREMENT                                            NOT NULL,"
                + "     Session              int           NOT NULL,"
                + "     Shift                int           NOT NULL,"
                + "     Terminal             int           NOT NULL,"
                + "     NumDocCX             int           NOT NULL,"
                + "     SaleZoneAreaObjectId int           NOT NULL,"
                + "    SerieId              int           NOT NULL,"
                + "     Number               int           NOT NULL,"
                + "     OrderNumber          int           NULL,"
                + "     SessionDate          DATETIME          NOT NULL,"
                + "     CreationUserId       int           NOT NULL,"
                + "     CreationDate         DATETIME          NOT NULL,"
                + "     CloseUserId          int           NOT NULL,"
                + "     CloseDate            DATETIME          NULL,"
                + "     SortNumber           int,"
                + "     SortLevel            int,"
                + "     EntityKeyId          VARCHAR( 25 )     NOT NULL ,"
                + "     ItemKeyId            VARCHAR( 25 )  ,"
                + "     ItemGroupId          int NOT NULL,"
                + "     ItemDescription      VARCHAR( 200 )  ,"
                + "     ItemType             int ,"
                + "     Quantity             DECIMAL( 18, 6 ),"
                + "     RetailPrice          DECIMAL( 18, 6 ),"
                + "     TaxId                int NOT NULL,"
                + "     TaxValue             DECIMAL( 18, 6 ),"
                + "     Discount             VARCHAR(20) ,"
                + "     DiscountValue        DECIMAL( 18, 6 ),"
                + "     TotalIncome          DECIMAL( 18, 6 ),"
                + "     TotalTaxes           DECIMAL( 18, 6 ),"
                + "     TotalDiscounts       DECIMAL( 18, 6 ),"
                + "     Total                DECIMAL( 18, 6 ),"
                + "     PaymentType          int NOT NULL,"
                + "     Deleted              BIT, " //0-False(Normal), 1-True(Apagado)
                + "     DeletedDate          DATETIME, " //Usado para Sincronizar Apagados
                + "     Bar                  int NULL ); "

                + "CREATE TABLE IF NOT EXISTS DocBodysManual ("
                + "     Id                   int           PRIMARY KEY AUTO_INCREMENT                                            NOT NULL,"
                + "     Session              int           NOT NULL,"
                + "     Shift                int           NOT NULL,"
                + "     Terminal             int           NOT NULL,"
                + "     NumDocCX             int           NOT NULL,"
                + "     SaleZoneAreaObjectId int           NOT NULL,"
                + "    SerieId              int           NOT NULL,"
                + "     Number               int           NOT NULL,"
                + "     OrderNumber          int           NULL,"
                + "     SessionDate          DATETIME          NOT NULL,"
                + "     CreationUserId       int           NOT NULL,"
                + "     CreationDate         DATETIME          NOT NULL,"
                + "     CloseUserId          int NOT NULL,"
                + "     CloseDate            DATETIME          NULL,"
                + "     SortNumber           int,"
                + "     SortLevel            int,"
                + "     EntityKeyId          VARCHAR( 25 )     NOT NULL ,"
                + "     ItemKeyId            VARCHAR( 25 )  ,"
                + "     ItemGroupId          int NOT NULL ,"
                + "     ItemDescription      VARCHAR( 200 )  ,"
                + "     ItemType             int ,"
                + "     Quantity             DECIMAL( 18, 6 ),"
                + "     RetailPrice          DECIMAL( 18, 6 ),"
                + "     TaxId                int NOT NULL,"
                + "     TaxValue             DECIMAL( 18, 6 ),"
                + "     Discount             VARCHAR(20) ,"
                + "     DiscountValue        DECIMAL( 18, 6 ),"
                + "     TotalIncome          DECIMAL( 18, 6 ),"
                + "     TotalTaxes           DECIMAL( 18, 6 ),"
                + "     TotalDiscounts       DECIMAL( 18, 6 ),"
                + "     Total                DECIMAL( 18, 6 ),"
                + "     PaymentType          int NOT NULL,"
                + "     Deleted              BIT, " //0-False(Normal), 1-True(Apagado)
                + "     DeletedDate          DATETIME, " //Usado para Sincronizar Apagados
                + "     Bar                  int NULL ); "

                + "CREATE TABLE IF NOT EXISTS DocHeadersManual ("
                + "     Id                   int           PRIMARY KEY AUTO_INCREMENT                                            NOT NULL,"
                + "     Terminal             int           NOT NULL,"
                + "     NumDocCx             int           NOT NULL,"
                + "     Session              int           NOT NULL,"
                + "     Shift                int           NOT NULL,"
                + "     SaleZoneAreaObjectId int           NOT NULL,"
                + "     SerieId              int           NOT NULL,"
                + "     Number               int           NOT NULL,"
                + "     SignatureHashPT      VARCHAR( 255)     NULL," //SignatureData
                + "     SignatureVersionPT   int           NULL," //SignatureVersion
                + "     SignatureStampPT     VARCHAR ( 4 )     NULL," //SignatureStamp
                + "     TotalCustomers       int           NULL,"
                + "     OsDate               DATETIME          NOT NULL,"
                + "     CreationDate         DATETIME          NOT NULL,"
                + "     CreationUserId       int           NOT NULL,"
                + "     CloseUserId          int           NOT NULL,"
                + "     CloseDate            DATETIME,"
                + "     EntityKeyId          VARCHAR( 25 )     NOT NULL  ,"
                + "     EntityDescription    VARCHAR( 100 ) ,"
                + "     EntityAddress        VARCHAR( 200 ) ,"
                + "     EntityPostalCode     VARCHAR( 20 ) ,"
                + "     EntityCity           VARCHAR( 50 ) ,"
                + "     EntityState          VARCHAR( 50 ) ,"
                + "     EntityVat            VARCHAR( 30 ) ,"
                + "     CurrencyId           int           NOT NULL,"
                + "     CurrencyRate         DECIMAL( 18, 6 )  NOT NULL ," //Valor do cambio no momento do documento
                + "     Discount             VARCHAR(20) NULL ,"
                + "     DiscountValue        DECIMAL( 6, 3 ),"
                + "     RoundValue           DECIMAL( 18, 6 ),"
                + "     TotalIncome          DECIMAL( 18, 6 ),"
                + "     TotalTaxes           DECIMAL( 18, 6 ),"
                + "     TotalDiscounts       DECIMAL( 18, 6 ),"
                + "     Total                DECIMAL( 18, 6 ),"
                + "     PaymentType          int           NOT NULL,"
                + "     DocumentCopy         BIT, "//0-Normal, 1-Cópia
                + "     Deleted              BIT, " //0-False(Normal), 1-True(Apagado)
                + "     SubTotalReference    VARCHAR(4000) NULL, " //Referência de documento para Anulação
                + "     DocReference         VARChar(255) NULL," //Usado para Exportação para contabilidade
                + "     DocumentTypeId       INT NOT NULL," //1 - Factura; 29 - Fatura Manual
                + "     CONSTRAINT UK_DocumentsHeadersManual UNIQUE (SerieId, Number, DocumentTypeId ) " //Garantir que não é possivel inserir a mesma fatura de uma série
                + "); "

                + "CREATE TABLE IF NOT EXISTS ItemsBarcodes ("
                + "     id int PRIMARY KEY AUTO_INCREMENT,"
                + "     ItemKeyId varchar(25) not null,"
                + "     Barcode varchar(20) NOT NULL,"
                + "     BarcodeType int,"
                + "     Description VARCHAR(20),"
                + "     Quantity decimal (12,6),"
                + "     RetailPrice decimal (12,6), " //Usado apenas para BarCodes de Pesagem na indústria.
                + "     CONSTRAINT UK_ItemsBarcodes UNIQUE (ItemKeyId, Barcode) "
                + "); "

                + "CREATE TABLE IF NOT EXISTS BoardZones ( "
                + "Id int PRIMARY KEY AUTO_INCREMENT, "
                + "Terminal        int , "
                + "Description     VARCHAR(200), "
                + " InitialValue       int , "
                + "FinalValue      int , "
                + "ItemPrice       int "
                + " "
                + "); "

                + "CREATE TABLE IF NOT EXISTS X64Conections ( "
                + "Id int PRIMARY KEY AUTO_INCREMENT, "
                + "IDX64 int NOT NULL,"
                + "IDSalesMan int NOT NULL );"

                + "CREATE TABLE IF NOT EXISTS XConfigTables ( "
                + "Id int PRIMARY KEY, "
                + "Description     VARCHAR(200) "
                + "); "

                + "CREATE TABLE IF NOT EXISTS XConfigPrinterBr ( "
                + "  Id                    int PRIMARY KEY NOT NULL, "
                + "  InformCpfBeforeInvoice   int NOT NULL DEFAULT 1, "
                + "  IncludeTaxWaiter         int NOT NULL DEFAULT 1, "
                + "  TaxWaiterType             int NOT NULL DEFAULT 1, "
                + "  PaperCutAutomatically    int NOT NULL DEFAULT 1, "
                + "  ReductionZonClosingDay   int NOT NULL DEFAULT 1 "
                + "); "
                + "INSERT IGNORE INTO XConfigPrinterBr (Id, InformCpfBeforeInvoice, IncludeTaxWaiter, TaxWaiterType, PaperCutAutomatically, ReductionZonClosingDay) VALUES (1, 1, 1, 1, 1, 0);"

                + "CREATE TABLE IF NOT EXISTS CheckingAccountCustomers ("
                + "     Id                 int          PRIMARY KEY AUTO_INCREMENT                                         NOT NULL, "
                + "     CustomerKeyId      VARCHAR (25)     NOT NULL ,"
                + "     CustomerName       VARCHAR( 100 )    NOT NULL ,"
                + "     RegisterDate       DATE,"
                + "     ExpirationDate     DATE,"
                + "     SerieId            int,"
                + "     DocNumber          int  NOT NULL ,"
                + "     InternalNumber     INT,"
                + "     Description        VARCHAR( 255 )   ,"
                + "     Total               DECIMAL (18, 6)  ,"
                + "     Type               VARCHAR( 1 ) ,"
                + "     CurrencyId         INT ); "
                ;
        }

        /// <summary>
        /// Retorna um script de comandos SQL a ser executado após o script de criação de colunas
        /// </summary>
        /// <returns>Retorna um string com os comandos</returns>
        public override string GetPostExecuteCommands()
        {
            // Starts empty. Each true flag appends one statement that ends in a semicolon, so
            // appended pieces stay separated, in the order KeyboardOnly, BusinessDataGlobal,
            // KeyId. Example: with only the first and third flags true, the result is "update
            // XConfigTerminals set KeyboardOnly = 0;delete from XConfigDocumentsTypes;".
            string result = string.Empty;

            // Set only by GetColumnCreationDictionary. If that method has not run on this
            // instance, the flag is false and the reset is skipped.
            if (_executeKeyboardOnly)
            {
                // Has no WHERE clause, so every existing terminal row gets 0 in the new
                // one-character column.
                result += "update XConfigTerminals set KeyboardOnly = 0;";
            }

            if (_executeBusinessDataGlobal)
            {

                // Writes one multi-line template into BusinessDataGlobal for every XConfig row.
                // The "\n" escapes are C# newlines, so they become real line breaks inside the SQL
                // literal. The <<...>> markers and [$...] placeholders are stored as plain text;
                // nothing here resolves them. The last label comes from Language.Translate(2513)
                // when this method runs, so the stored text is whatever that call returns at
                // upgrade time, followed by ": [$LIC_VAT]". The whole template must fit the 1000
                // characters declared for BusinessDataGlobal.
                result += "update XConfig set BusinessDataGlobal = '<<FONTSIZE=14>>\n"
                    + "<<ALIGN=MIDDLE>>\n"
                    + "[$LIC_COMPANYNAME]\n"
                    + "\n"
                    + "<<IF=[$PRINTERTYPE]|EQ|G>>\n"
                    + "<<FONTSIZE=8>>\n"
                    + "<<FONTNAME=Courier New>>\n"
                    + "<<FONTBOLD=TRUE>>\n"
                    + "<<ELSE>>\n"
                    + "<<ESCAPE=ESC ! D>>\n"
                    + "<<ENDIF>>\n"
                    + "[$LIC_FISCALNAME]\n"
                    + "[$LIC_ADDRESS]\n"
                    + "[$LIC_POSTALCODE] [$LIC_CITY]\n"
                    + RalnoRa.Utils.Localization.Language.Translate(2513) + ": [$LIC_VAT]';";
            }

            if (_executeDocumentKeyId)
            {
                // Removes every row of XConfigDocumentsTypes. No replacement rows are inserted
                // here.
                result += "delete from XConfigDocumentsTypes;";
            }

            // Returns the concatenated statements, or string.Empty when no flag is true, which
            // includes the case where GetColumnCreationDictionary was never called.
            return result;
        }

        #endregion
    }
}
