/*
 * Brings a MySQL schema to the level tied to DbScriptRunFromVersion.Version201735 by supplying
 * three pieces to the DatabaseInitializerBase it extends. GetColumnCreationDictionary registers
 * single columns on tables through the base's AddDatabaseColumn helpers and returns the dictionary
 * those calls fill. GetExecuteCommands returns one string of CREATE TABLE IF NOT EXISTS
 * statements. GetPostExecuteCommands returns an INSERT that backfills ItemsExtraFields rows. The
 * only database access in these methods is the Database.TableExists check on Customers; everything
 * else is text or entries that the base applies.
 */
namespace RalnoRa.Data
{
    public class MySqlInitFirstVersion5 : DatabaseInitializerBase
    {

        /// <summary>
        /// Hands the MySqlDA instance and the Version201735 marker to the base constructor; the
        /// class declares no fields, so everything it reads later, such as Database and
        /// ColumnCreationDictionary, comes from the base.
        /// </summary>
        public MySqlInitFirstVersion5(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735)
        {
        }

        /// <summary>
        /// Builds the column list through a long run of AddDatabaseColumn calls, each naming a
        /// table, a column, a type with its size, a boolean flag and a default, then returns the
        /// base's ColumnCreationDictionary that those calls fill. Defaults are passed as raw SQL
        /// text: strings carry their own quotes ('IVA', ''), while numbers and now() do not. Some
        /// entries pass an empty string or null instead.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> GetColumnCreationDictionary()
        {
            // These four PizzaConfig columns (Free, IsTablet, TabletTerminals, CloseAfterFlavor)
            // also appear in the PizzaConfig CREATE TABLE script in GetExecuteCommands. A table
            // made fresh by that script and one that already existed without them both end up with
            // these columns.
            AddDatabaseColumn(new DbInt("PizzaConfig", "Free", true, ""));
            // The only entry in this group that targets a table other than PizzaConfig.
            AddDatabaseColumn(new DbInt("XConfigDocumentsCounters", "ExclusiveTerminal", true, ""));
            AddDatabaseColumn(new DbInt("PizzaConfig", "IsTablet", true, ""));
            // Size 25 matches the varchar(25) TabletTerminals column in the PizzaConfig table
            // script.
            AddDatabaseColumn(new DbVarchar("PizzaConfig", "TabletTerminals", 25, true, null));
            AddDatabaseColumn(new DbInt("PizzaConfig", "CloseAfterFlavor", true, ""));

            // A block of XConfig varchar(255) columns with a null default; the Entrerprise
            // spelling is part of the stored column names and has to match wherever those columns
            // are read.
            AddDatabaseColumn(new DbVarchar("XConfig", "AmLoginUsername", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmLoginPassword", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseName", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseThumbnail", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseAddress", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerprisePostalCode", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseCity", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseEmail", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerprisePhone", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseFiscalNumber", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseTimeZone", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseOrderPanelName", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseLatitude", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseLongitude", 255, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEntrerpriseLocale", 255, true, null));
            // Two booleans with unquoted numeric defaults: BasicMode starts as 1 and ApiUser as 0.
            AddDatabaseColumn(new DbBool("XConfig", "AmEntrerpriseBasicMode", true, "1"));
            AddDatabaseColumn(new DbBool("XConfig", "AmEntrerpriseApiUser", true, "0"));

            // Every table in this run and the next gets a SyncStamp timestamp column defaulting to
            // now(). The ItemsComposition script in GetExecuteCommands instead defaults its
            // SyncStamp to a fixed '1900-01-01' date, and CloakRoom defaults its SyncStamp to
            // NULL.
            AddDatabaseColumn(new DbTimeStamp("XConfig", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("XConfigTaxes", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("XConfigTerminals", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("XConfigSaleZonesAreaObjects", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("XConfigPaymentTypes", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("XConfigCurrency", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("XConfigDocumentsSeries", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("XConfigDocumentsTypes", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("XConfigPaymentMode", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("XConfigDocumentsPrinters", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("XConfigPrinters", "SyncStamp", true, "now()"));


            AddDatabaseColumn(new DbTimeStamp("Users", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("LoadUnloadPlace", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("ItemsGroups", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("ItemsExtraFields", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("ItemsBarcodes", "SyncStamp", true, "now()"));
            // The backfill in GetPostExecuteCommands reads Items.SyncStamp and copies it into each
            // new ItemsExtraFields row.
            AddDatabaseColumn(new DbTimeStamp("Items", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("HappyHour", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("EmployeeChecking", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("EmailConfiguration", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("CustomersContacts", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("CheckingAccountCustomers", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("BoardZones", "SyncStamp", true, "now()"));

            // The default is a SQL string literal, so its single quotes are part of the argument.
            AddDatabaseColumn(new DbVarchar("XConfigTaxes", "TaxType", 25, true, "'IVA'"));

            AddDatabaseColumn(new DbInt("XConfig", "AmTerminal", true, "1"));

            AddDatabaseColumn(new DbVarchar("XConfig", "UsernameAT", 256, true, null));
            AddDatabaseColumn(new DbVarchar("XConfig", "PasswordAT", 256, true, null));

            AddDatabaseColumn(new DbBool("XConfig", "UseTransportationWS", true, "0"));
            AddDatabaseColumn(new DbVarchar("XConfigPaymentTypes", "PaymentMechanism", 25, true, null));

            AddDatabaseColumn(new DbInt("XConfig", "AmExportMode", true, "1"));

            // Unlike the earlier XConfig varchar columns, this one, CompanyID, UpdateUser and
            // UpdatePass default to an empty string literal rather than null.
            AddDatabaseColumn(new DbVarchar("XConfig", "AmEnterpriseId", 255, true, "''"));

            AddDatabaseColumn(new DbBool("XConfig", "LockAfterSCONTA", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigSaleZonesAreaObjects", "FreeTable", true, "0"));

            AddDatabaseColumn(new DbVarchar("XConfigDocumentsSeries", "EACCode", 25, true, "''"));

            AddDatabaseColumn(new DbVarchar("XConfig", "CompanyID", 255, true, "''"));
            // The default is a quoted string literal written straight into the column definition.
            // Editing it here changes only the value the column is given when it is created.
            AddDatabaseColumn(new DbVarchar("XConfig", "UpdateLocation", 255, true, "'ftp://ftp.updates.example:2122/pt/update/'"));
            AddDatabaseColumn(new DbVarchar("XConfig", "UpdateUser", 255, true, "''"));
            AddDatabaseColumn(new DbVarchar("XConfig", "UpdatePass", 255, true, "''"));

            // Only the Customers columns are guarded by a table check. If Customers does not
            // exist, all twelve entries below are skipped, while every other table in this method
            // is used without a check.
            if (Database.TableExists("Customers"))
            {
                AddDatabaseColumn(new DbTimeStamp("Customers", "SyncStamp", true, "now()"));
                AddDatabaseColumn(new DbInt("Customers", "SalesMan", true, "0"));
                AddDatabaseColumn(new DbInt("Customers", "CustomerCardNumber", true, ""));
                AddDatabaseColumn(new DbDateTime("Customers", "CustomerCardExpirationDate", true, ""));
                AddDatabaseColumn(new DbInt("Customers", "CustomerCardDays", true, "0"));
                AddDatabaseColumn(new DbVarchar("Customers", "CarrierDescription", 255, true, null));
                AddDatabaseColumn(new DbVarchar("Customers", "WebSite", 255, true, null));
                AddDatabaseColumn(new DbVarchar("Customers", "FaceBook", 255, true, null));
                AddDatabaseColumn(new DbVarchar("Customers", "LinkedIn", 255, true, null));
                AddDatabaseColumn(new DbVarchar("Customers", "Skype", 255, true, null));
                AddDatabaseColumn(new DbInt("Customers", "CashRegime", true, "0"));
                // The only Customers entry that passes false as the boolean argument. Across this
                // method, every entry passing false also supplies a non-empty default, here an
                // empty string literal.
                AddDatabaseColumn(new DbVarchar("Customers", "CustomerCard", 30, false, "''"));
            }

            AddDatabaseColumn(new DbInt("XConfig", "CloakIni", true, ""));
            AddDatabaseColumn(new DbInt("XConfig", "CloakEnd", true, ""));
            AddDatabaseColumn(new DbBool("XConfig", "CloakIsExtra", true, ""));

            AddDatabaseColumn(new DbVarchar("CustomersContacts", "FaceBook", 255, true, null));
            AddDatabaseColumn(new DbVarchar("CustomersContacts", "LinkedIn", 255, true, null));
            AddDatabaseColumn(new DbVarchar("CustomersContacts", "Skype", 255, true, null));

            // The 18, 6 pair mirrors the decimal(18,6) used for amounts in the table scripts. That
            // type holds up to 12 digits before the point and 6 after, e.g. 123456789012.123456.
            AddDatabaseColumn(new DbDecimal("TransactionHistory", "Quantity", 18, 6, true, ""));
            AddDatabaseColumn(new DbDecimal("TransactionHistory", "TransactionValue", 18, 6, true, ""));

            AddDatabaseColumn(new DbBool("XConfigTerminals", "AutoTableRefresh", true, "1"));

            AddDatabaseColumn(new DbVarchar("LoadUnloadPlace", "City", 255, true, null));
            AddDatabaseColumn(new DbVarchar("LoadUnloadPlace", "PostalCode", 25, true, null));
            AddDatabaseColumn(new DbVarchar("LoadUnloadPlace", "Country", 25, true, null));

            AddDatabaseColumn(new DbBool("XConfig", "AirMenuConfirmation", true, ""));
            AddDatabaseColumn(new DbBool("Items", "GroupOnAccount", true, "1"));
            AddDatabaseColumn(new DbBool("XConfig", "CancelRequestByBar", true, "0"));
            // DbVarBinary is given no default argument, unlike every other column type used in
            // this method.
            AddDatabaseColumn(new DbVarBinary("XConfig", "ClientIdentifier", 256, true));
            // Goes through AddDatabaseColumnToHeaders instead of AddDatabaseColumn; it is the only
            // DocumentsHeaders entry and the only call to that helper here.
            AddDatabaseColumnToHeaders(new DbInt("DocumentsHeaders", "NumberCopies", true, "0"));

            AddDatabaseColumn(new DbInt("XConfigTerminals", "DocumentSortMode", true, ""));
            AddDatabaseColumn(new DbBool("ItemsGroups", "VisibleOnFAMIX", true, "1"));
            AddDatabaseColumn(new DbBool("ItemsGroups", "VisibleOnAUTOPLU", true, "1"));
            AddDatabaseColumn(new DbInt("XConfigPaymentTypes", "PaymentGroup", true, "0"));
            AddDatabaseColumn(new DbInt("CXMov", "PaymentId", true, "0"));
            AddDatabaseColumn(new DbDecimal("Items", "KerbWeight", 18, 6, true, "0"));

            AddDatabaseColumn(new DbBool("XConfig", "OnlineStock", true, "1"));
            AddDatabaseColumn(new DbDecimal("CXLog", "CXMovs", 18, 6, false, "0"));
            AddDatabaseColumn(new DbInt("XConfigDocumentsSeries", "CashRegime", true, "0"));
            AddDatabaseColumn(new DbVarchar("XConfigDocumentsPrinters", "FunctionParameter", 10, true, null));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "ShowTableTime", true, "0"));
            AddDatabaseColumn(new DbBool("XConfig", "SearchByGlassButton", true, ""));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "RequestVatOnAccount", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "SkipWelcome", true, "0"));
            AddDatabaseColumn(new DbInt("PrinterOrder", "UserId", true, "0"));
            AddDatabaseColumn(new DbDecimal("ReceiptsHeaders", "TotalIncome", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("ReceiptsHeaders", "TotalTaxes", 18, 6, false, "0"));
            AddDatabaseColumn(new DbVarchar("ReceiptsHeaders", "StatusReason", 50, true, null));


            // ReceiptsBodys gets TotalIncome and TotalTaxes with the same type, flag and default
            // as ReceiptsHeaders, plus two holding-tax amounts of its own.
            AddDatabaseColumn(new DbDecimal("ReceiptsBodys", "TotalIncome", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("ReceiptsBodys", "TotalTaxes", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("ReceiptsBodys", "HoldingTaxValue", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("ReceiptsBodys", "TotalHoldingTaxes", 18, 6, false, "0"));


            AddDatabaseColumn(new DbDecimal("XConfigOfferSystem", "Plafond", 18, 6, false, "0"));
            AddDatabaseColumn(new DbInt("ReceiptsHeaders", "NumDocCx", true, "0"));
            AddDatabaseColumn(new DbInt("ReceiptsHeaders", "Terminal", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigDocumentsTypes", "GlobalDocument", true, "0"));
            AddDatabaseColumn(new DbBool("XConfigTerminals", "CheckDocumentReference", true, "0"));
            AddDatabaseColumn(new DbBool("XConfig", "CashVatRegime", true, "0"));
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "VideoPort", 255, false, "''"));
            AddDatabaseColumn(new DbBool("Items", "ShowComplements", true, "0"));
            // The only negative default in the list; it is passed as the text -1, like the other
            // numeric defaults.
            AddDatabaseColumn(new DbInt("XConfigTerminals", "FamixInitialGroupId", true, "-1"));
            AddDatabaseColumn(new DbVarchar("XConfigTaxes", "ExemptionKeyId", 5, true, "''"));

            // Returns the dictionary held by the base, filled by the calls above; this method
            // builds no dictionary of its own.
            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Returns one concatenated string of table scripts for the base to execute. Each statement
        /// uses IF NOT EXISTS, so a table that already exists under that name is left as it is. For
        /// PizzaConfig, the column list in GetColumnCreationDictionary covers the newer columns
        /// that such an existing table may lack.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // The fragments are joined with +, so each statement must end with its own semicolon
            // and each column line with its comma; dropping one would fuse two statements or two
            // column definitions into invalid SQL. ItemsComplements and ItemsGroupsComplements use
            // composite primary keys, so an item or group can be linked to a given complement only
            // once. CloakRoom's Id has no auto_increment, so inserts must supply it. updatefile
            // keeps whole files in a longblob alongside their size and version.
            return "" +


            @"
                    create table if not exists DocumentsRelations
                    (
                        Id int primary key auto_increment,
                        DocumentTypeId int not null,
                        SerieId int not null,
                        Number int not null,
                        RelatedDocumentTypeId int not null,
                        RelatedSerieId int not null,
                        RelatedNumber int not null
                    );" +



             "CREATE TABLE IF NOT EXISTS PizzaConfig (" +
                   "   Id                 int primary key auto_increment," +
                   "   ItemKeyId          varchar(25)," +
                   "   NumberItems        int," +
                   "   MinimumPrice       decimal(18,6)," +
                   "   MaximumItems       int," +
                   "   SellingRules       int," +
                   "   PayBorder          int," +
                   "   NumberFreeItems    int," +
                   "   Free               int," +
                   "   IsTablet           int," +
                   "   TabletTerminals    varchar(25)," +
                   "   CloseAfterFlavor   int" +
                " ); " +
             "CREATE TABLE IF NOT EXISTS PizzaConfigItem (" +
                   "   Id                 int primary key auto_increment," +
                   "   PizzaConfigId      int," +
                   "   ItemKeyId          varchar(25)," +
                   "   ItemDescription    varchar(255)," +
                   "   Description        varchar(255)," +
                   "   Price              decimal(18,6)," +
                   "   Type               int" +
                " ); " +

            "create table if not exists ItemsComplements (" +
                    "    ItemKeyId varchar(25) not null," +
                    "    ComplementKeyId varchar(25) not null," +
                    "    primary key (ItemKeyId, ComplementKeyId)" +
                " ); " +

            "create table if not exists ItemsGroupsComplements (" +
                    "    GroupId int not null," +
                    "    ComplementKeyId varchar(25) not null," +
                    "    primary key (GroupId, ComplementKeyId)" +
                " ); " +



           @"CREATE TABLE IF NOT EXISTS CloakRoom
                                                        (
                                                          Id int NOT NULL,
                                                          CardNumber int NOT NULL,
                                                          EmployeeId int NOT NULL,
                                                          SyncStamp datetime DEFAULT NULL,
                                                          PRIMARY KEY (Id)
                                                        );" +

                                            @"CREATE TABLE IF NOT EXISTS updatefile (
                                                          Id int(11) NOT NULL AUTO_INCREMENT,
                                                          Filename varchar(255) NOT NULL,
                                                          Data longblob NOT NULL,
                                                          Size int(11) NOT NULL,
                                                          Version int(11) NOT NULL,
                                                          PRIMARY KEY (Id)
                                                        );" +

            "create table if not exists ItemsComposition (" +
                    "    ItemKeyId varchar(25) not null," +
                    "    CompositionKeyId varchar(25) not null," +
                   "   Description varchar(255) null," +
                    "    Quantity decimal(18,6) not null default 0," +
                   "   SyncStamp DATETIME default '1900-01-01'," +
                   "   primary key (ItemKeyId, CompositionKeyId)" +
                " ); ";
        }

        /// <summary>
        /// Returns an INSERT ... SELECT that gives each Items row lacking an ItemsExtraFields row a
        /// new one. All ten property names and values are set to empty strings, and SyncStamp is
        /// copied from the item.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            // The left join filtered on ItemsExtraFields.ItemKeyId is null keeps only items with
            // no matching row, so rerunning the statement adds nothing for items already covered.
            // Example: with items A, B and C where only B already has extra fields, rows are
            // inserted for A and C. The SELECT reads Items.SyncStamp, so that column must exist
            // before this statement runs.
            return "" +
                        @"
                        insert into ItemsExtraFields (itemKeyId,
                            PropertyName1,PropertyValue1,
                            PropertyName2,PropertyValue2,
                            PropertyName3,PropertyValue3,
                            PropertyName4,PropertyValue4,
                            PropertyName5,PropertyValue5,
                            PropertyName6,PropertyValue6,
                            PropertyName7,PropertyValue7,
                            PropertyName8,PropertyValue8,
                            PropertyName9,PropertyValue9,
                            PropertyName10,PropertyValue10,
                            SyncStamp)
                                select
                                    Items.KeyId,
                                    '' as PropertyName1,
                                    '' as PropertyValue1,
                                    '' as PropertyName2,
                                    '' as PropertyValue2,
                                    '' as PropertyName3,
                                    '' as PropertyValue3,
                                    '' as PropertyName4,
                                    '' as PropertyValue4,
                                    '' as PropertyName5,
                                    '' as PropertyValue5,
                                    '' as PropertyName6,
                                    '' as PropertyValue6,
                                    '' as PropertyName7,
                                    '' as PropertyValue7,
                                    '' as PropertyName8,
                                    '' as PropertyValue8,
                                    '' as PropertyName9,
                                    '' as PropertyValue9,
                                    '' as PropertyName10,
                                    '' as PropertyValue10,
                                    Items.SyncStamp
                                    from Items
                                    left join ItemsExtraFields on
                                        Items.KeyId = ItemsExtraFields.ItemKeyId
                                    where
                                        ItemsExtraFields.ItemKeyId is null;";
        }
    }
}
