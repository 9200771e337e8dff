/*
 * Upgrades a MySQL schema in three phases that the caller runs through the base-class overrides.
 * GetColumnCreationDictionary registers columns to add, GetExecuteCommands returns a batch of
 * table-creation and seed SQL, and GetPostExecuteCommands returns UPDATE statements that fill data
 * for columns the first phase flagged. The flags from that first phase are kept in private fields,
 * so the first phase must run before the third on the same instance. The second and third phases
 * each return one semicolon-separated string. Some steps are skipped when the Customers table or a
 * given constraint is absent.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInitFirstVersion4 : DatabaseInitializerBase
    {
        /// <summary>
        /// Set from registering CheckingAccountCustomers.DocumentTypeId. When true, the post phase
        /// fills that column by matching document descriptions.
        /// </summary>
        private bool _executeCC;
        /// <summary>
        /// Set from registering XConfigTerminals.AskNumberPersons. When true, the post phase copies
        /// the configuration-level AskNumberPersons value into every terminal row.
        /// </summary>
        private bool _executeNumberPersons;
        /// <summary>
        /// Flags from adding NumberPersons to the header tables. The post phase reads indices 0 to
        /// 3 as DocumentsHeaders, DocumentsHeadersSub, DocHeadersCanceled and DocHeadersManual, so
        /// the array needs at least four entries.
        /// </summary>
        private bool[] _executeHeaders1;
        /// <summary>
        /// Same four-entry layout as _executeHeaders1, for HoldingTaxValue.
        /// </summary>
        private bool[] _executeHeaders2;
        /// <summary>
        /// Same four-entry layout as _executeHeaders1, for TotalHoldingTaxes.
        /// </summary>
        private bool[] _executeHeaders3;
        /// <summary>
        /// Set from registering XConfig.OrdersById. When true, the post phase derives that value
        /// from the terminal rows.
        /// </summary>
        private bool _executeOrdersById;
        /// <summary>
        /// Same four-entry layout as _executeHeaders1, for DueValue.
        /// </summary>
        private bool[] _executeDueValue;

        /// <summary>
        /// Passes the MySQL access object and the Version201735 marker to the base class, which
        /// supplies Database and ColumnCreationDictionary to the methods below.
        /// </summary>
        public MySqlInitFirstVersion4(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735)
        {
        }

        /// <summary>
        /// Must run before GetPostExecuteCommands on the same instance, because the array fields
        /// stay null until this call assigns them, and indexing them would throw a
        /// NullReferenceException.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbBool("XConfigTerminals", "PriceIncome", true, "0"));
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "DisplayMessage", 255, true, null));
            AddDatabaseColumn(new DbBool("SeriesDiscount", "ReservedToTables", true, "0"));
            AddDatabaseColumn(new DbBool("SeriesDiscount", "PrepaidCards", true, "0"));
            AddDatabaseColumn(new DbInt("crm_history", "state_id", true, "0"));
            AddDatabaseColumn(new DbInt("crm_history", "incharge_user_id", true, "0"));
            AddDatabaseColumn(new DbDateTime("crm_history", "end_date", true, ""));
            AddDatabaseColumn(new DbInt("crm_history", "priority_id", true, "0"));
            AddDatabaseColumn(new DbDate("XConfigDocumentsCounters", "LastIncrementDate", true, ""));
            AddDatabaseColumn(new DbInt("HappyHour", "UseOSDate", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "OnlineVat", true, "0"));
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "ScannerPort", 255, true, null));
            
            // The result is kept so the post phase backfills DocumentTypeId only when this
            // registration returns true. The results of most other AddDatabaseColumn calls are
            // discarded.
            _executeCC = AddDatabaseColumn(new DbInt("CheckingAccountCustomers", "DocumentTypeId", true, "0"));

            AddDatabaseColumn(new DbBool("XConfig", "AskNumberPersons", true, ""));
            AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "NumberPersons", true, "0"));
            // The header helper returns one flag per header table rather than a single bool, so
            // the post phase can reset NumberPersons table by table.
            _executeHeaders1 = AddDatabaseColumnToHeaders(new DbInt("DocumentsHeaders", "NumberPersons", true, "0"));
            
            _executeHeaders2 = AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "HoldingTaxValue", 18, 6, true, "0"));
            _executeHeaders3 = AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "TotalHoldingTaxes", 18, 6, true, "0"));
            // Body-table additions go through the Version2 helper and their results are not kept,
            // so no post-phase update follows for these columns.
            AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "HoldingTaxValue", 18, 6, true, "0"));
            AddDatabaseColumnToBodysVersion2(new DbDecimal("DocumentsBodys", "TotalHoldingTaxes", 18, 6, true, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "PreparationTime", 18, 6, true, "0"));

            #region clientes
            // The six Customers columns are registered only when that table already exists, so a
            // database without Customers skips all of them.
            if (Database.TableExists("Customers"))
            {
                AddDatabaseColumn(new DbBool("Customers", "HoldingTax", false, "0"));
                AddDatabaseColumn(new DbDecimal("Customers", "HoldingTaxAmount", 18, 6, true, "0"));
                AddDatabaseColumn(new DbInt("Customers", "HoldingTaxType", false, "0"));
                AddDatabaseColumn(new DbBool("Customers", "AlertMessage", false, "0"));
                AddDatabaseColumn(new DbBool("Customers", "ForbiddenDocuments", false, "0"));
                AddDatabaseColumn(new DbInt("Customers", "DefaultPaymentMode", false, "1"));
            }
            #endregion
            
            _executeNumberPersons = AddDatabaseColumn(new DbBool("XConfigTerminals", "AskNumberPersons", true, "0"));
            
            _executeOrdersById = AddDatabaseColumn(new DbBool("XConfig", "OrdersById", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "DefaultCurrency", true, "1"));
            AddDatabaseColumnToBodysVersion2(new DbInt("DocBodysCanceled", "CurrencyId", false, "1"));
            AddDatabaseColumnToBodysVersion2(new DbDecimal("DocBodysCanceled", "CurrencyRate", 18, 6, false, "1"));
            AddDatabaseColumn(new DbDecimal("CheckingAccountCustomers", "CurrencyRate", 18, 6, true, "1"));
            AddDatabaseColumn(new DbDecimal("XConfig", "Version", 18, 6, true, "0"));
            _executeDueValue = AddDatabaseColumnToHeaders(new DbDecimal("DocumentsHeaders", "DueValue", 18, 6, true, "0"));
            AddDatabaseColumn(new DbBool("XConfigPaymentTypes", "SendToCheckingAccount", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigSaleZonesAreaObjects", "ExclusiveTerminal", true, "0"));
            AddDatabaseColumn(new DbBool("XConfig", "ExclusiveBoards", true, "1"));

            AddDatabaseColumn(new DbInt("Delivery", "DocumentTypeId", true, "1"));
            AddDatabaseColumn(new DbInt("Delivery", "SerieId", true, "1"));


            AddDatabaseColumn(new DbBool("ReceiptsHeaders", "Deleted", true, "0"));

            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "ATDocCodeID", 255, true, null));
            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "StatusReason", 50, true, null));
            AddDatabaseColumnToHeaders(new DbVarchar("DocumentsHeaders", "EmissionReason", 50, true, null));

            // Returns the base-class dictionary that the Add helpers fill. This method never
            // writes to it directly.
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Builds the schema and seed statements as one string, in this order: the document-type
        /// key change, the employee checking table, item extra fields, invoice payment details, the
        /// three receipt tables, then the default customer row.
        /// </summary>
        public override string GetExecuteCommands()
        {
            string sql = string.Empty;

            // Runs only while the UK_XConfigDocumentsTypes constraint is missing, so the Id change
            // and the unique key on KeyId are issued once. MySQL rejects the ADD CONSTRAINT if
            // existing rows share a KeyId.
            if (!Database.ConstraintExists("XConfigDocumentsTypes", "UK_XConfigDocumentsTypes"))
            {
                sql += "alter table XConfigDocumentsTypes modify column Id int not null AUTO_INCREMENT;";
                sql += "alter table XConfigDocumentsTypes add constraint UK_XConfigDocumentsTypes Unique (KeyId);";
            }
            
            #region Marcações de pessoal

            // Each CREATE uses IF NOT EXISTS, so a table that already exists keeps its current
            // definition even when it differs from the one written here.
            sql +=
                " Create Table if not exists EmployeeChecking " +
                " (" +
                "      Id           INTEGER PRIMARY KEY AUTO_INCREMENT," +
                "      Date         DATETIME   NOT NULL," +
                "      Hours        DATETIME   NOT NULL," +
                "      EmployeeId   INTEGER    NOT NULL," +
                "      MovementType INTEGER    NOT NULL" +
                "  ); ";

            #endregion

            #region extrafields artigos obs

            // Holds up to ten name/value pairs per item. ItemKeyId is the primary key, so each
            // item has at most one row.
            sql +=
                "CREATE TABLE IF NOT EXISTS ItemsExtraFields" +
                " (" +
                "       ItemKeyId          VARCHAR(255) NOT NULL PRIMARY KEY," +
                "       PropertyName1      VARCHAR(255)," +
                "       PropertyValue1     VARCHAR(255)," +
                "       PropertyName2      VARCHAR(255)," +
                "       PropertyValue2     VARCHAR(255)," +
                "       PropertyName3      VARCHAR(255)," +
                "       PropertyValue3     VARCHAR(255)," +
                "       PropertyName4      VARCHAR(255)," +
                "       PropertyValue4     VARCHAR(255)," +
                "       PropertyName5      VARCHAR(255)," +
                "       PropertyValue5     VARCHAR(255)," +
                "       PropertyName6      VARCHAR(255)," +
                "       PropertyValue6     VARCHAR(255)," +
                "       PropertyName7      VARCHAR(255)," +
                "       PropertyValue7     VARCHAR(255)," +
                "       PropertyName8      VARCHAR(255)," +
                "       PropertyValue8     VARCHAR(255)," +
                "       PropertyName9      VARCHAR(255)," +
                "       PropertyValue9     VARCHAR(255)," +
                "       PropertyName10     VARCHAR(255)," +
                "       PropertyValue10    VARCHAR(255)" +
                "  ); ";

            #endregion

            // This table and the three receipt tables after it declare no FOREIGN KEY. MySQL
            // therefore does not check that ReceiptsBodys.IdHeader points to a ReceiptsHeaders Id
            // or that ReceiptsPaymentDetails.IdBody points to a ReceiptsBodys Id.
            sql += @"CREATE TABLE IF NOT EXISTS InvoicePaymentDetails (
                                                                        Id INTEGER PRIMARY KEY AUTO_INCREMENT NOT NULL,
                                                                        InvoiceNumber INTEGER NOT NULL,
                                                                        SerieId INTEGER NOT NULL,
                                                                        DocumentTypeId INTEGER NOT NULL,
                                                                        CurrencyId INTEGER NOT NULL,
                                                                        CurrencyRate DECIMAL(18 , 6 ) NOT NULL,
                                                                        PaymentTypeId INTEGER NOT NULL,
                                                                        Total DECIMAL(18 , 6 ) NOT NULL  
                                                                        );";

            #region recibos
            //
            // RECIBOS
            //
            sql += @"
                    create table if not exists ReceiptsHeaders
                    (
                        Id int primary key auto_increment,
                        DocumentTypeId int not null,
                        SerieId int not null,
                        Number int not null,
                        OsDate timestamp not null default current_timestamp,
                        CreationDate datetime not null,
                        CreationUserId int not null,
                        EntityKeyId varchar(25) not null,
                        EntityDescription varchar(100) not null,
                        EntityAddress varchar(200) not null,
                        EntityPostalCode varchar(20) not null,
                        EntityCity varchar(50) not null,
                        EntityState varchar(50) not null,
                        EntityVat varchar(30) not null,
                        CurrencyId int not null default 1,
                        CurrencyRate decimal(18,6) not null default 1,
                        DiscountPercentage decimal(18,6) not null default 0,
                        DiscountValue decimal(18,6) not null default 0,
                        Total decimal(18,6) not null default 0,
                        Obs varchar(5000) null
                    );";
            //
            // RECIBOS BODYS
            //
            sql += @"
                    create table if not exists ReceiptsBodys
                    (
                        Id int primary key auto_increment,
                        IdHeader int not null,
                        DocumentTypeId int not null,
                        SerieId int not null,
                        Number int not null,
                        DocumentTypeDescription varchar(25),
                        CreationDate DateTime not null,
                        CurrencyId int not null default 1,
                        CurrencyRate decimal(18,6) not null default 1,
                        DueDate DateTime not null,
                        Total decimal(18,6) not null,
                        DueValue decimal(18,6) not null,
                        NetAmount decimal(18,6) not null
                    );";
            //
            // RECIBOS PAYMENTS
            //
            sql += @"
                    create table if not exists ReceiptsPaymentDetails
                    (
                        Id int primary key auto_increment,
                        IdBody int not null,
                        PaymentTypeId int not null,
                        CurrencyId int not null default 1,
                        CurrencyRate decimal(18,6) not null default 1,
                        NetAmount decimal(18,6) not null default 0
                    );";
            #endregion

            // Seeds the customer with KeyId '0' only when Customers exists. INSERT IGNORE makes
            // MySQL skip the row instead of failing when it would duplicate a unique key, so a
            // rerun leaves an existing row as it is.
            if (Database.TableExists("Customers"))
            {
                sql += "insert ignore INTO customers ( KeyId, Name, Address, PostalCode, City, State, Country, Vat, BankName, BankIdentifierCode, BankIBAN, BankCardNumber, Phone1, Phone2, MobilePhone1, MobilePhone2, Fax1, Fax2, Email1, Email2, ContactName, ContactPhone, ContactEmail, Obs, LimitCredit, LastPurchase, Balance, Discount, DateOfBirth, Password, DefaultRetailPrice, DefaultPaymentType) VALUES ('0', 'Consumidor Final', '', '', null, null, null, 999999990, null, null, '', null, '', '', '', '', '', '', '', '', '', null, '', '', 0, null, 0, 0, null, null, 0, 1);";
            }

            // Never empty, because the CREATE statements above are appended unconditionally.
            return sql;
        }

        /// <summary>
        /// Builds data-fix UPDATEs gated by the flags captured in GetColumnCreationDictionary. With
        /// every flag false, it returns an empty string.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            string sql = string.Empty;
            if (_executeCC)
            {
                // Sets each account row's DocumentTypeId to the Id of the document type whose
                // Description equals the row's Description. A row with no match gets NULL from the
                // scalar subquery, and more than one match makes MySQL raise a subquery error.
                sql += @" 
                                    UPDATE CheckingAccountCustomers
                                       SET DocumentTypeId =( 
                                               SELECT Id
                                                 FROM XConfigDocumentsTypes
                                                WHERE Description = CheckingAccountCustomers.Description 
                                           );";
            }

            // Index 0 is DocumentsHeaders. Indices 1 to 3 below cover DocumentsHeadersSub,
            // DocHeadersCanceled and DocHeadersManual, and each is reset only when its own flag is
            // true. These UPDATEs have no WHERE, so every existing row gets 0.
            if (_executeHeaders1[0])
            {
                sql += "update DocumentsHeaders set NumberPersons = 0;";
            }

            if (_executeHeaders1[1])
            {
                sql += "update DocumentsHeadersSub set NumberPersons = 0;";
            }

            if (_executeHeaders1[2])
            {
                sql += "update DocHeadersCanceled set NumberPersons = 0;";
            }

            if (_executeHeaders1[3])
            {
                sql += "update DocHeadersManual set NumberPersons = 0;";
            }

            // Same per-table pattern as NumberPersons, zeroing HoldingTaxValue in each header
            // table whose flag is true.
            if (_executeHeaders2[0])
            {
                sql += "update DocumentsHeaders set HoldingTaxValue = 0;";
            }

            if (_executeHeaders2[1])
            {
                sql += "update DocumentsHeadersSub set HoldingTaxValue = 0;";
            }

            if (_executeHeaders2[2])
            {
                sql += "update DocHeadersCanceled set HoldingTaxValue = 0;";
            }

            if (_executeHeaders2[3])
            {
                sql += "update DocHeadersManual set HoldingTaxValue = 0;";
            }

            // Same per-table pattern, zeroing TotalHoldingTaxes.
            if (_executeHeaders3[0])
            {
                sql += "update DocumentsHeaders set TotalHoldingTaxes = 0;";
            }

            if (_executeHeaders3[1])
            {
                sql += "update DocumentsHeadersSub set TotalHoldingTaxes = 0;";
            }

            if (_executeHeaders3[2])
            {
                sql += "update DocHeadersCanceled set TotalHoldingTaxes = 0;";
            }

            if (_executeHeaders3[3])
            {
                sql += "update DocHeadersManual set TotalHoldingTaxes = 0;";
            }

            if (_executeNumberPersons)
            {
                // ConfigID is formatted directly into the SQL text. Every terminal row is
                // left-joined to the one xconfig row with that id, and ifnull turns a missing row
                // into 0. For example, a config AskNumberPersons of 1 gives 1 on all terminals,
                // while no matching config row gives 0.
                sql += string.Format(@"update xconfigterminals
                        left join xconfig on
                            xconfig.id = {0} 
                        set
                            xconfigterminals.AskNumberPersons = ifnull(xconfig.AskNumberPersons,0);", IniFile.ConfigID);
            }

            if (_executeOrdersById)
            {
                // The derived table always yields exactly one row, because MAX runs without GROUP
                // BY. ifnull turns an empty or all-NULL terminal table into 0. For example,
                // terminals with OrdersById 0, 1 and 0 give 1, which is written into the xconfig
                // row whose id equals ConfigID.
                sql += string.Format(@" 
                                               update xconfig
                                               left join (select ifnull(max(ordersbyid),0) as ordersbyid from xconfigterminals) tablex on
                                               xconfig.id = {0}
                                               set
                                               xconfig.OrdersById = tablex.ordersbyid;", IniFile.ConfigID);
            }
            
            // Same per-table pattern as the header resets above, zeroing DueValue.
            if (_executeDueValue[0])
            {
                sql += "update DocumentsHeaders set DueValue = 0;";
            }

            if (_executeDueValue[1])
            {
                sql += "update DocumentsHeadersSub set DueValue = 0;";
            }

            if (_executeDueValue[2])
            {
                sql += "update DocHeadersCanceled set DueValue = 0;";
            }

            if (_executeDueValue[3])
            {
                sql += "update DocHeadersManual set DueValue = 0;";
            }

            // Statements appear in a fixed order, so the account and header fixes run before the
            // configuration copies when the caller executes the string as one batch.
            return sql;
        }
    }
}
