/*
 * Builds, for the schema step marked DbScriptRunFromVersion.Version201735, three things the base
 * initializer asks for: column registrations, a fixed CREATE TABLE script and a set of follow-up
 * statements. The column method fills the base class's ColumnCreationDictionary through
 * AddDatabaseColumn and keeps three of its boolean results in instance fields. The post-execute
 * method reads those fields, the local ini terminal, two Windows Media Player paths on disk and
 * the licensed program to decide which UPDATE statements follow the XConfig seed insert. Both
 * methods must run on the same instance, column method first; otherwise all three fields keep
 * their C# default of false and only the insert comes back.
 */
using System;
using RalnoRa.License;

namespace RalnoRa.Data {
    /// <summary>
    /// Schema step tied to DbScriptRunFromVersion.Version201735. It supplies three pieces: the
    /// added columns, the CREATE TABLE script and the post-creation seed/default updates. Every
    /// table uses CREATE TABLE IF NOT EXISTS and the seed uses INSERT IGNORE, so the script can run
    /// again on a database that already has these objects without failing.
    /// </summary>
    public class MySqlInitFirstVersion1 : DatabaseInitializerBase {

        // Campos de uso local
        bool _executeMPlayerUpdate;
        /// <summary>
        /// Set from the AddDatabaseColumn result for PrintOnline. GetPostExecuteCommands only turns
        /// online printing on for all terminals when this flag is true, so
        /// GetColumnCreationDictionary must run before GetPostExecuteCommands or the flag stays
        /// false.
        /// </summary>
        bool _executePrintOnLine;
        /// <summary>
        /// Set from the AddDatabaseColumn result for DirectBarcode. The post-execute step uses it
        /// together with the licence program check.
        /// </summary>
        bool _executeDirectBarcode;

        /// <summary>
        /// Passes the MySQL data access object and the version marker to the base class.
        /// </summary>
        public MySqlInitFirstVersion1(MySqlDA db) :
           base(db, DbScriptRunFromVersion.Version201735) { }

        /// <summary>
        /// Registers columns that are added to tables this script creates or that already exist,
        /// then returns the base class's ColumnCreationDictionary. The registration order is also
        /// the order of the three flag assignments below, and those flags must be set before
        /// GetPostExecuteCommands is called.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> GetColumnCreationDictionary() {


            // The last argument is the default text. The entries mix "", null, "NULL", "0" and
            // "''", and the base class decides how each one becomes SQL, so changing one of these
            // forms can change the generated DEFAULT clause.
            AddDatabaseColumn(new DbBool("Users", "RegisterChange", true, ""));
            // RegisterCancel has the same arguments as RegisterChange above: Users table, DbBool,
            // the boolean set to true and an empty default text. Whatever the base class does with
            // "" applies to both alike, so changing one default without the other would give the
            // pair different DEFAULT clauses.
            AddDatabaseColumn(new DbBool("Users", "RegisterCancel", true, ""));
            // Width is 255 characters. The boolean before the default is true here and false for
            // DisplayPort, so that flag differs between entries.
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "DrawerPort", 255, true, null));
            // CloseAccountEmail is a DbInt with "0" as its default, while DrawerDriver and
            // DisplayDriver further down use the text "NULL" and TradeBalanceDriver uses "". Each
            // of the four forms reaches the base class as a different string.
            AddDatabaseColumn(new DbInt("XConfigTerminals", "CloseAccountEmail", true, "0"));
            // Note the difference here: the default is the text "NULL", not a C# null. The email
            // body below follows the same pattern, with room for 2000 characters.
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "CloseAccountEmailSubject", 500, true, "NULL"));
            // The body is allowed 2000 characters, four times the 500 allowed for the subject
            // above. Both pass the literal text "NULL" as their default rather than a C# null.
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "CloseAccountEmailBody", 2000, true, "NULL"));
            // This is the only varchar in the list with the boolean set to false.
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "DisplayPort", 255, false, null));
            // HideBCInput is a DbBool with default "0". The Users booleans at the top and in the
            // Transfers group pass "" instead, so booleans in this list do not share one default
            // form; DeliveryMan and Items.Discontinued also use "0".
            AddDatabaseColumn(new DbBool("XConfigTerminals", "HideBCInput", true, "0"));
            // Country, City and State on Users are capped at 20 characters each.
            AddDatabaseColumn(new DbVarchar("Users", "Country", 20, true, null));
            // The Users table in GetExecuteCommands has Address and PostalCode but no City, State
            // or Country, so these three exist only through these registrations. The Entities
            // table created there gives City 50 characters, while Users.City is limited to 20.
            AddDatabaseColumn(new DbVarchar("Users", "City", 20, true, null));
            // Users.State is 20 characters, against 50 for Entities.State in the execute script,
            // so a value longer than 20 fits one table but not the other.
            AddDatabaseColumn(new DbVarchar("Users", "State", 20, true, null));
            // DeliveryMan is the only Users boolean in this list with "0" as its default; every
            // other Users DbBool here passes "".
            AddDatabaseColumn(new DbBool("Users", "DeliveryMan", true, "0"));
            // DrawerDriver pairs with the DrawerPort varchar registered earlier. The driver is an
            // integer column whose default is the text "NULL", and the port's default is a C#
            // null.
            AddDatabaseColumn(new DbInt("XConfigTerminals", "DrawerDriver", true, "NULL"));
            // DisplayDriver pairs with DisplayPort. DisplayPort is registered with the boolean set
            // to false, but this entry passes true like the other driver columns.
            AddDatabaseColumn(new DbInt("XConfigTerminals", "DisplayDriver", true, "NULL"));

            // Customers is not created in GetExecuteCommands, so its columns are only registered
            // when the table already exists. On a database without it these three entries are
            // skipped instead of targeting a missing table.
            if (Database.TableExists("Customers")) {
                // Customers.PicturePath is 255 characters. The Entities table in the execute
                // script has its own PicturePath at varchar(512), so the two tables allow
                // different lengths for a column of the same name.
                AddDatabaseColumn(new DbVarchar("Customers", "PicturePath", 255, true, null));
                // Latitude is stored as text, 20 characters wide, not as a number;
                // Entities.Latitude in the execute script uses the same varchar(20). Any numeric
                // handling has to parse the string.
                AddDatabaseColumn(new DbVarchar("Customers", "Latitude", 20, true, null));
                // Longitude mirrors Latitude: varchar of 20 with a C# null default. It is
                // registered only inside the Customers existence check, like the two entries
                // above.
                AddDatabaseColumn(new DbVarchar("Customers", "Longitude", 20, true, null));
            }
            // The following columns go onto XConfigTerminals, which the execute script creates
            // with IF NOT EXISTS.
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "BackupPath", 255, true, null));
            // TradeBalancePort has the same shape as DrawerPort: 255 characters, the boolean set
            // to true and a null default.
            AddDatabaseColumn(new DbVarchar("XConfigTerminals", "TradeBalancePort", 255, true, null));
            // Unlike DrawerDriver and DisplayDriver, which pass "NULL", TradeBalanceDriver passes
            // an empty default text. The driver columns therefore do not share one default form,
            // even though all three are DbInt columns on XConfigTerminals.
            AddDatabaseColumn(new DbInt("XConfigTerminals", "TradeBalanceDriver", true, ""));
            // The result decides whether the post-execute step fills in the media player path.
            _executeMPlayerUpdate = AddDatabaseColumn(new DbVarchar("XConfigTerminals", "ExternalExe", 255, true, null));
            // Transfers through PartialPayments are six DbBool entries on Users whose arguments
            // match except for the column name: the boolean set to true and "" as the default.
            AddDatabaseColumn(new DbBool("Users", "Transfers", true, ""));
            // Supervisor uses the same arguments as the rest of this Users group, so a change to
            // the default form here would set it apart from its neighbours.
            AddDatabaseColumn(new DbBool("Users", "Supervisor", true, ""));
            // OpenDrawer is one of the Users flags in this group; it is registered on Users, not
            // on XConfigTerminals where DrawerPort and DrawerDriver live.
            AddDatabaseColumn(new DbBool("Users", "OpenDrawer", true, ""));
            // Discount here is a boolean on Users. DocumentsHeaders and the body tables have their
            // own Discount column as VARCHAR(20) in the execute script, which is unrelated to this
            // one.
            AddDatabaseColumn(new DbBool("Users", "Discount", true, ""));
            // CloseAccount is a boolean on Users, separate from the CloseAccountEmail integer and
            // its subject and body registered on XConfigTerminals.
            AddDatabaseColumn(new DbBool("Users", "CloseAccount", true, ""));
            // PartialPayments is the last of the six matching Users booleans.
            AddDatabaseColumn(new DbBool("Users", "PartialPayments", true, ""));
            // PictureId and ThumbId appear as a pair of 255-character varchars on Users here and
            // on Items below. The Entities table in the execute script declares the same two
            // columns at varchar(255) DEFAULT NULL.
            AddDatabaseColumn(new DbVarchar("Users", "PictureId", 255, true, null));
            // ThumbId matches PictureId in width, flag and null default. The two registrations are
            // kept as a pair on each table that has them.
            AddDatabaseColumn(new DbVarchar("Users", "ThumbId", 255, true, null));
            // XConfigPrinters already gets a Driver VARCHAR(255) NOT NULL in the execute script;
            // DriverId is a second, integer column beside it, and both stay on the table.
            AddDatabaseColumn(new DbInt("XConfigPrinters", "DriverId", true, ""));
            // The execute script gives XConfigPaymentTypes only Id and Description, so
            // RequiresExchange is added to that table by this registration alone.
            AddDatabaseColumn(new DbBool("XConfigPaymentTypes", "RequiresExchange", true, ""));
            // The result decides whether PrintOnline gets set to 1 for every terminal afterwards.
            _executePrintOnLine = AddDatabaseColumn(new DbBool("XConfigTerminals", "PrintOnline", true, ""));
            // UpdateScript is added to the single-row XConfig table that is seeded in
            // GetPostExecuteCommands.
            AddDatabaseColumn(new DbInt("XConfig", "UpdateScript", true, ""));
            // CustomersBlackList.Id already exists in the CREATE TABLE below as an AUTO_INCREMENT
            // primary key. This entry registers the same column through the base class for tables
            // that were created earlier without it.
            AddDatabaseColumn(new DbIntAutoIncrement("CustomersBlackList", "Id"));

            // The same three columns are added to both the area-objects table and its history
            // table so that rows keep the same shape. The default "''" is a quoted empty SQL
            // string, unlike the null defaults elsewhere.
            AddDatabaseColumn(new DbVarchar("XConfigSaleZonesAreaObjects", "CustomerKeyId", 25, true, "''"));
            // LoginDate and LogoutDate are DbDateTime entries with "" as the default, unlike the
            // "''" quoted empty string given to CustomerKeyId just above.
            AddDatabaseColumn(new DbDateTime("XConfigSaleZonesAreaObjects", "LoginDate", true, ""));
            // LogoutDate matches LoginDate in every argument but the column name.
            AddDatabaseColumn(new DbDateTime("XConfigSaleZonesAreaObjects", "LogoutDate", true, ""));

            // These three entries mirror the ones above on XConfigSaleZonesAreaObjectsHistory,
            // with the same types, widths and default forms. A change made to one table's entry
            // needs the same change on the other.
            AddDatabaseColumn(new DbVarchar("XConfigSaleZonesAreaObjectsHistory", "CustomerKeyId", 25, true, "''"));
            // The history table's LoginDate is registered like the live table's, as DbDateTime
            // with "".
            AddDatabaseColumn(new DbDateTime("XConfigSaleZonesAreaObjectsHistory", "LoginDate", true, ""));
            // LogoutDate completes the history copy of the three columns.
            AddDatabaseColumn(new DbDateTime("XConfigSaleZonesAreaObjectsHistory", "LogoutDate", true, ""));

            // The Items registrations below add columns the execute script's Items table lacks;
            // RequiresQuantity is a DbBool with "" as its default.
            AddDatabaseColumn(new DbBool("Items", "RequiresQuantity", true, ""));
            // Items.PictureId follows the same 255-character null-default form as Users.PictureId.
            AddDatabaseColumn(new DbVarchar("Items", "PictureId", 255, true, null));
            // Items.ThumbId pairs with Items.PictureId, just as on Users.
            AddDatabaseColumn(new DbVarchar("Items", "ThumbId", 255, true, null));
            // Discontinued is the only Items boolean here with "0" as its default;
            // RequiresQuantity and QuantityFromBalance pass "".
            AddDatabaseColumn(new DbBool("Items", "Discontinued", true, "0"));

            // Bar is added to DocumentsBodys, DocumentsBodysDeleted and TmpDocumentsTables alike,
            // because those three tables share one column layout.
            AddDatabaseColumn(new DbInt("DocumentsBodys", "Bar", true, ""));
            // The second of the three Bar registrations, all with the same DbInt type, flag and
            // empty default.
            AddDatabaseColumn(new DbInt("DocumentsBodysDeleted", "Bar", true, ""));

            // TmpDocumentsTables is the third table to get Bar. Its CREATE TABLE lists the same
            // columns as DocumentsBodysDeleted, and almost the same as DocumentsBodys, with only
            // the order of the first few changed.
            AddDatabaseColumn(new DbInt("TmpDocumentsTables", "Bar", true, ""));

            // The HappyHour table in the execute script has dates, hours, terminal range and price
            // but no Name, so the name column exists only through this entry.
            AddDatabaseColumn(new DbVarchar("HappyHour", "Name", 255, true, null));

            // QuantityFromBalance is another DbBool on Items with "" as its default, registered
            // apart from the other Items entries but with the same argument form.
            AddDatabaseColumn(new DbBool("Items", "QuantityFromBalance", true, ""));

            // The result is combined with the licence check in GetPostExecuteCommands.
            _executeDirectBarcode = AddDatabaseColumn(new DbBool("XConfigTerminals", "DirectBarcode", true, ""));

            // SignatureHashSubPT sits beside SignatureHashPT, which XConfig's CREATE TABLE
            // declares as VARCHAR(255); the new column uses the same width.
            AddDatabaseColumn(new DbVarchar("XConfig", "SignatureHashSubPT", 255, true, null));
            // SubTotalReference is added at 4000 characters to both the area object and the
            // document header.
            AddDatabaseColumn(new DbVarchar("XConfigSaleZonesAreaObjects", "SubTotalReference", 4000, true, null));
            // The 4000-character width matches the area-object entry above, so a value stored in
            // one column fits the other.
            AddDatabaseColumn(new DbVarchar("DocumentsHeaders", "SubTotalReference", 4000, true, null));

            // DocReference is a 255-character varchar on DocumentsHeaders with a C# null default,
            // registered after SubTotalReference on the same table.
            AddDatabaseColumn(new DbVarchar("DocumentsHeaders", "DocReference", 255, true, null));

            // Returns the dictionary that the AddDatabaseColumn calls filled, held by the base
            // class.
            return this.ColumnCreationDictionary;
        }

        /// <summary>
        /// One long string with many statements, each ending in ';'. The runner must accept
        /// multiple statements per command. Tables are created independently because no foreign
        /// keys are declared, so their order does not matter.
        /// </summary>
        public override string GetExecuteCommands() {
            // The whole script is one expression built only from string literals, so every call
            // returns the same text whatever the database holds. The pieces are joined with
            // nothing between them, so each piece has to carry its own comma, space or ';'. For
            // example "Total DECIMAL( 18, 3 )" followed by "); " becomes "Total DECIMAL( 18, 3 ));
            // ", which closes both the type and the table. The \r\n breaks inside the EntityTypes
            // statement are plain whitespace to MySQL.
            return

            string.Empty +
            // Tabelas

             // Documentos series
             "CREATE TABLE IF NOT EXISTS XConfigDocumentsSeries (" +
    "   Id           int AUTO_INCREMENT NOT NULL," +
    "   Description  varchar(15) NOT NULL," +
    "   PRIMARY KEY (Id) " +
    "); " +

    // Users Group
    "CREATE TABLE IF NOT EXISTS UsersGroups (" +
    "   Id           int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "   Description  varchar(40) NOT NULL" +
    "  ); " +

    // XConfig ItemsUnits
    "CREATE TABLE IF NOT EXISTS XConfigItemsUnits (" +
    "   Id           int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "   Description  varchar(15) NOT NULL" +
    "  ); " +

    // XConfig ItemsTypes

    "CREATE TABLE IF NOT EXISTS XConfigItemsTypes (" +
    "   Id           int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "   Description  varchar(15) NOT NULL" +
    "  ); " +

    // XConfig Documents Type

    "CREATE TABLE IF NOT EXISTS XConfigDocumentsTypes (" +
    "   Id                   int PRIMARY KEY NOT NULL," +
    "   EntityType           int NOT NULL," +
    "   Description          varchar(25) NOT NULL ," +
    "   CheckingAccountFlow  int NOT NULL," +
    "   StockFlow            int NOT NULL " +
    "); " +

    // XConfig Documents Counters
    "CREATE TABLE IF NOT EXISTS XConfigDocumentsCounters (" +
    "     Id         int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "     DocumentId int NOT NULL," +
    "     SerieId    int NOT NULL," +
    "     Counter    int NOT NULL" +
    "); " +

    // UsersActions 
    "CREATE TABLE IF NOT EXISTS UsersActions (" +
    "     Id          int        PRIMARY KEY AUTO_INCREMENT                                NOT NULL," +
    "     Description VARCHAR( 80 )  NOT NULL" +
    "  ); " +

    "CREATE TABLE IF NOT EXISTS XConfigWarehouses (" +
    "     Id int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "     Description VARCHAR(120) NOT NULL " +
    "  ); " +

    "CREATE TABLE IF NOT EXISTS XConfigPrinters (" +
    "     Id int NOT NULL," +
    "     ConfigId int NOT NULL," +
    "     Driver VARCHAR(255) NOT NULL ," +
    "     Port VARCHAR(255) NULL ," +
    "     ReportConfiguration VARCHAR(255) NULL ," +
    "     Redirected int NULL," +
    "     UsePrinter BOOLEAN NULL," +
    "     InvertPrinting BOOLEAN NULL," +
    "     Terminal int NULL," +
    "     PRIMARY KEY (Id,ConfigId)" +
    "); " +

    "CREATE TABLE IF NOT EXISTS XConfigPaymentTypes (" +
    "     Id int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "     Description VARCHAR(255) NOT NULL " +
    "); " +

    "CREATE TABLE IF NOT EXISTS XConfigSalePoints (" +
    "     Id int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "     ConfigId int NOT NULL," +
    "     DefaultRetailPrice int NOT NULL," +
    "     DefaultPaymentType int NOT NULL" +
    "); " +

    "CREATE TABLE IF NOT EXISTS XConfigTaxes (" +
    "     Id int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "     Description VARCHAR(15) ," +
    "     Tax DECIMAL(6,3)," +
    "     DocumentDescription VARCHAR ( 200 ) " +
    "); " +

    "CREATE TABLE IF NOT EXISTS XConfigCurrency (" +
    "     Id int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "     Description varchar(50) NOT NULL ," +
    "     EuroConvertionRate decimal(12,6) NOT NULL ," +
    "     Symbol varchar(5) NULL ," +
    "     SymbolPosition int NULL" +
    ");   " +

    "CREATE TABLE IF NOT EXISTS XConfigTerminals (" +
    "     Id int NOT NULL," +
    "     Description VARCHAR(15) NOT NULL ," +
    "     Shift int," +
    "     DefaultObjectId int NULL," +
    "     DefaultUserId int NULL," +
    "     InitialPage int NULL," +
    "     HasX64Device BOOLEAN NULL," +
    "     PrintSystemTimerTick int NULL," +
    "     NumDocCX int NOT NULL," +
    "     PRIMARY KEY (Id)" +
    "); " +

    "CREATE TABLE IF NOT EXISTS Users (" +
    "     Id int PRIMARY KEY NOT NULL," +
    "     GroupId int NOT NULL," +
    "     Name VARCHAR(40) NOT NULL ," +
    "     Password VARCHAR(200) ," +
    "     Address VARCHAR(200) ," +
    "     PostalCode VARCHAR(20)," +
    "     Vat VARCHAR(30)," +
    "     BI INT," +
    "     LastSale DATE," +
    "     Limits DECIMAL(18,6)," +
    "     Commission DECIMAL(18,6)," +
    "     BirthDate DATE," +
    "     Phone VARCHAR(20)," +
    "     MobilePhone VARCHAR(20)," +
    "     Email VARCHAR(200) ," +
    "     Obs VARCHAR(4000)," +
    "     DefaultSerieId int NOT NULL" +
    "); " +

    "CREATE TABLE IF NOT EXISTS UsersActionsConfig (" +
    "     Id int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "     GroupId int NOT NULL," +
    "     ActionId int NOT NULL" +
    "); " +

    "CREATE TABLE IF NOT EXISTS XConfigSaleZones (" +
    "     Id          int        PRIMARY KEY AUTO_INCREMENT                                NOT NULL," +
    "     Description VARCHAR( 20 )  NOT NULL" +
    "  ); " +

    "CREATE TABLE IF NOT EXISTS XConfigSaleZonesAreas (" +
    "     Id          int        PRIMARY KEY AUTO_INCREMENT                                NOT NULL," +
    "     SaleZoneId  int        NOT NULL," +
    "     Description VARCHAR( 20 )  NOT NULL" +
    "  ); " +

    "CREATE TABLE IF NOT EXISTS XConfigSaleZonesAreaObjects (" +
    "     Id             int        PRIMARY KEY AUTO_INCREMENT                                   NOT NULL," +
    "     SaleZoneAreaId int        NOT NULL," +
    "     Description    VARCHAR( 20 )  NOT NULL ," +
    "     Status          int, " +


    "        Total           DECIMAL( 18, 3 )" +
    "); " +

    "CREATE TABLE IF NOT EXISTS XConfigSaleZonesAreaObjectsHistory (" +
    "     KeyId             int        PRIMARY KEY AUTO_INCREMENT," +




    "    Id             int        NOT NULL," +
    "     SaleZoneAreaId int        NOT NULL," +
    "     Description    VARCHAR( 20 )  NOT NULL ," +
    "     Status          int, " +


    "        Total           DECIMAL( 18, 3 )," +
    "     SessionDate     DATETIME NOT NULL" +

    "); " +

    "CREATE TABLE IF NOT EXISTS XConfig (" +
    "     Id                 int         NOT NULL," +
    "     Session            int         NOT NULL," +
    "     SessionDate        DATE            NOT NULL," +
    "     OsDate              DATE            NOT NULL, " +

    "      InvoiceCounter     int         NOT NULL, " +
    "      SubTotalCounter    int         NOT NULL, " +
    "      OrderCounter       int         NOT NULL, " +

    "      SignatureHashPT    VARCHAR( 255)   , " +
    "      SignatureVersionPT int         NULL," +

    "     DefaultSerie       int         NOT NULL," +
    "     DefaultPaymentType int         NOT NULL," +
    "     DefaultCurrency int         NOT NULL," +

    "     SalePoint1         VARCHAR( 20 ) ," +
    "     SalePoint2         VARCHAR( 20 ) ," +
    "     SalePoint3         VARCHAR( 20 ) ," +
    "     SalePoint4         VARCHAR( 20 ) ," +
    "     SalePoint5         VARCHAR( 20 ) ," +

    "     Printer1           VARCHAR( 15 ) ," +
    "     Printer2           VARCHAR( 15 ) ," +
    "     Printer3           VARCHAR( 15 ) ," +
    "     Printer4           VARCHAR( 15 ) ," +
    "     Printer5           VARCHAR( 15 ) ," +
    "     Printer6           VARCHAR( 15 ) ," +
    "     Printer7           VARCHAR( 15 ) ," +
    "     Printer8           VARCHAR( 15 ) ," +
    "     Printer9           VARCHAR( 15 ) ," +
    "     Printer10          VARCHAR( 15 ) ," +
    "     Printer11          VARCHAR( 15 ) ," +
    "     Printer12          VARCHAR( 15 ) ," +
    "     Printer13          VARCHAR( 15 ) ," +
    "     Printer14          VARCHAR( 15 ) ," +
    "     Printer15          VARCHAR( 15 ) ," +
    "     Printer16          VARCHAR( 15 ) ," +
    "     Printer17          VARCHAR( 15 ) ," +
    "     Printer18          VARCHAR( 15 ) ," +
    "     Printer19          VARCHAR( 15 ) ," +
    "     Printer20          VARCHAR( 15 ) ," +
    "     Printer21          VARCHAR( 15 ) ," +
    "     Printer22          VARCHAR( 15 ) ," +
    "     Printer23          VARCHAR( 15 ) ," +
    "    " +
    "     Language1          VARCHAR( 5 ) ," +
    "     LanguageIcon1      VARCHAR( 255 ) ," +
    "     Language2          VARCHAR( 5 ) ," +
    "     LanguageIcon2      VARCHAR( 255 ) ," +
    "     Language3          VARCHAR( 5 ) ," +
    "     LanguageIcon3      VARCHAR( 255 ) ," +
    "     Language4          VARCHAR( 5 ) ," +
    "     LanguageIcon4      VARCHAR( 255 ) ," +
    "     Language5          VARCHAR( 5 ) ," +
    "     LanguageIcon5      VARCHAR( 255 ) ," +
    "     PRIMARY KEY ( Id ) " +
    "); " +

    // Items 
    "CREATE TABLE IF NOT EXISTS ItemsGroups (" +
    "     Id                         int           PRIMARY KEY AUTO_INCREMENT                                                  NOT NULL," +
    "     IdParent                   int," +
    "     ParentOrder                int," +
    "     Description                VARCHAR( 30 )     NOT NULL ," +
    "     ItemType                   int , " +
    "     UnitOfSale                 int," +
    "     ProductionWarehouse        int," +
    "     SaleComission              DECIMAL( 6, 3 )," +
    "     MaxDiscount                DECIMAL( 6, 3 )," +
    "     OrdersPrintingOrder        int," +
    "     DocumentsPrintingOrder     int," +
    "     ReplacementReportsIncluded BIT," +
    "     Printer1                   BIT," +
    "     Printer2                   BIT," +
    "     Printer3                   BIT," +
    "     Printer4                   BIT," +
    "     Printer5                   BIT," +
    "     Printer6                   BIT," +
    "     Printer7                   BIT," +
    "     Printer8                   BIT," +
    "     Printer9                   BIT," +
    "     Printer10                  BIT," +
    "     Printer11                  BIT," +
    "     Printer12                  BIT," +
    "     Printer13                  BIT," +
    "     Printer14                  BIT," +
    "     Printer15                  BIT," +
    "     Printer16                  BIT," +
    "     Printer17                  BIT," +
    "     Printer18                  BIT," +
    "     Printer19                  BIT," +
    "     Printer20                  BIT," +
    "     Remote1                    INT," +
    "     Remote2                    INT," +
    "     Remote3                    INT," +
    "     Remote4                    INT," +
    "     Remote5                    INT," +
    "     StockControl               BIT," +

    "     Calories                   DECIMAL( 18, 3 )," +
    "     Proteins                   DECIMAL( 18, 3 )," +
    "     Fats                       DECIMAL( 18, 3 )," +
    "     CarbonHydrates             DECIMAL( 18, 3 )," +

    "      Image                      VARCHAR(255) ," +
    "      Video                      VARCHAR(255) ," +

    "      ExtraDescription           VARCHAR(4000) " +

    "  ); " +

    "CREATE TABLE IF NOT EXISTS Items (" +
    "     Id                     int           PRIMARY KEY AUTO_INCREMENT                                              NOT NULL," +
    "     KeyId                  VARCHAR( 25 )     NOT NULL," +

    "     GroupId                int           NOT NULL," +
    "     Description            VARCHAR( 200 )     NOT NULL ," +
    "     ShortName1             VARCHAR( 20 ) ," +
    "     ShortName2             VARCHAR( 20 ) ," +
    "     ShortName3             VARCHAR( 20 ) ," +
    "     ShortName4             VARCHAR( 20 ) ," +
    "     ShortName5             VARCHAR( 20 ) ," +
    "     Barcode                VARCHAR( 20 ) ," +
    "     RetailPrice1           DECIMAL( 18, 6 )," +
    "     RetailPrice2           DECIMAL( 18, 6 )," +
    "     RetailPrice3           DECIMAL( 18, 6 )," +
    "     RetailPrice4           DECIMAL( 18, 6 )," +
    "     RetailPrice5           DECIMAL( 18, 6 )," +
    "     Tax1                   int," +
    "     Tax2                   int," +
    "     Tax3                   int," +
    "     Tax4                   int," +
    "     Tax5                   int," +
    "     ItemType               int," +
    "     UnitOfSale             int," +

    "     CurrentStock           DECIMAL( 18, 6 )," +
    "     WarningStock           DECIMAL( 18, 6 )," +

    "     ReplacementItem        VARCHAR( 25 )," +
    "     ProductionWarehouse    int," +
    "     SaleComission          DECIMAL( 6, 3 )," +
    "     MaxDiscount            DECIMAL( 6, 3 )," +
    "     OrdersPrintingOrder    int," +
    "     DocumentsPrintingOrder int," +
    "     Printer1               BIT," +
    "     Printer2               BIT," +
    "     Printer3               BIT," +
    "     Printer4               BIT," +
    "     Printer5               BIT," +
    "     Printer6               BIT," +
    "     Printer7               BIT," +
    "     Printer8               BIT," +
    "     Printer9               BIT," +
    "     Printer10              BIT," +
    "     Printer11              BIT," +
    "     Printer12              BIT," +
    "     Printer13              BIT," +
    "     Printer14              BIT," +
    "     Printer15              BIT," +
    "     Printer16              BIT," +
    "     Printer17              BIT," +
    "     Printer18              BIT," +
    "     Printer19              BIT," +
    "     Printer20              BIT," +
    "     Remote1                INT," +
    "     Remote2                INT," +
    "     Remote3                INT," +
    "     Remote4                INT," +
    "     Remote5                INT," +
    "     StockControl           BIT," +
    "     ReplacementReports     BIT," +
    "     Calories               DECIMAL( 18, 3 )," +
    "     Proteins               DECIMAL( 18, 3 )," +
    "     Fats                   DECIMAL( 18, 3 )," +
    "     CarbonHydrates         DECIMAL( 18, 3 )," +

    "     Image                  VARCHAR(255) ," +

    "     Video                  VARCHAR(255) ," +

    "     ExtraDescription       VARCHAR(4000) ," +
    "     KEY idx_keyid (KeyId) " +
    "  ); " +

    "CREATE TABLE IF NOT EXISTS DocumentsHeaders (" +
    "     Id                   int           PRIMARY KEY AUTO_INCREMENT                                            NOT NULL," +


    "     Terminal             int           NOT NULL ," +
    "      NumDocCx             int           NOT NULL," +

    "     Session              int           NOT NULL," +
    "     Shift                int           NOT NULL," +

    "     SaleZoneAreaObjectId int           NOT NULL," +



    "     SerieId              int           NOT NULL," +
    "     Number               int           NOT NULL, " +

    "      SignatureHashPT      VARCHAR( 255)     NULL, " +
    "      SignatureVersionPT   int           NULL, " +
    "      SignatureStampPT     VARCHAR ( 4 )     NULL, " +

    " 	  TotalCustomers	   int 			 NULL,  		 " +
    "     OsDate               DATETIME          NOT NULL," +
    "     CreationDate         DATETIME          NOT NULL," +
    "     CreationUserId       int           NOT NULL," +
    "     CloseUserId          int," +
    "     CloseDate            DATETIME," +
    "     EntityKeyId          VARCHAR( 25 )     NOT NULL  ," +
    "     EntityDescription    VARCHAR( 100 ) ," +
    "     EntityAddress        VARCHAR( 200 ) ," +
    "     EntityPostalCode     VARCHAR( 20 ) ," +
    "     EntityCity           VARCHAR( 50 ) ," +
    "     EntityState          VARCHAR( 50 ) ," +
    "     EntityVat            VARCHAR( 30 ) ," +
    "     CurrencyId           int           NOT NULL," +
    "     CurrencyRate         DECIMAL( 18, 6 )  NOT NULL, " +

    "      Discount             VARCHAR(20) NULL ," +
    "     DiscountValue        DECIMAL( 6, 3 )," +
    "     RoundValue           DECIMAL( 18, 6 )," +
    "     TotalIncome          DECIMAL( 18, 6 )," +
    "     TotalTaxes           DECIMAL( 18, 6 )," +
    "     TotalDiscounts       DECIMAL( 18, 6 )," +
    "     Total                DECIMAL( 18, 6 )," +
    "     PaymentType          int           NOT NULL," +
    "     DocumentCopy         BIT," +
    "     Deleted              BIT," +
    "     DocumentTypeId       INT NOT NULL," +

    "     CONSTRAINT UK_DocumentsHeaders UNIQUE (SerieId, Number, DocumentTypeId )" +

    "  ); " +

    // Documents Bodys
    "CREATE TABLE IF NOT EXISTS DocumentsBodys (" +
    "     Id                   int           PRIMARY KEY AUTO_INCREMENT                                            NOT NULL," +
    "     Session              int           NOT NULL," +
    "     Shift                int           NOT NULL, " +
    "      Terminal             int           NOT NULL, " +
    "      NumDocCX             int           NOT NULL," +
    "     SaleZoneAreaObjectId int           NOT NULL, " +

    "    SerieId              int           NOT NULL,  " +
    "     Number               int           NOT NULL, " +

    "      OrderNumber          int           NULL," +
    "     SessionDate          DATETIME          NOT NULL," +



    "     CreationUserId       int           NOT NULL, " +
    "      CreationDate         DATETIME          NOT NULL," +
    "     CloseUserId          int NOT NULL, " +
    "      CloseDate            DATETIME          NULL," +



    "     SortNumber           int," +
    "     SortLevel            int," +
    "     EntityKeyId          VARCHAR( 25 )     NOT NULL ," +
    "     ItemKeyId            VARCHAR( 25 )  ," +

    "     ItemGroupId          int NOT NULL," +
    "     ItemDescription      VARCHAR( 200 )  ," +
    "     ItemType             int ," +
    "     Quantity             DECIMAL( 18, 6 )," +
    "     RetailPrice          DECIMAL( 18, 6 )," +
    "     TaxId                int NOT NULL," +
    "     TaxValue             DECIMAL( 18, 6 )," +

    "    Discount              VARCHAR(20) ," +
    "     DiscountValue        DECIMAL( 18, 6 )," +
    "     TotalIncome          DECIMAL( 18, 6 )," +
    "     TotalTaxes           DECIMAL( 18, 6 )," +
    "     TotalDiscounts       DECIMAL( 18, 6 )," +
    "     Total                DECIMAL( 18, 6 )," +
    "     PaymentType          int NOT NULL," +

    "     Deleted              BIT, " +
    "      DeletedDate          DATETIME " +

    "  ); " +

    "CREATE TABLE IF NOT EXISTS Entities (" +
    "      Id                             int(11)             NOT NULL AUTO_INCREMENT,                  " +
    "      KeyId                          varchar(25)         NOT NULL,                                 " +
    "      EntityType                     int(11)             NOT NULL DEFAULT 0,                       " +
    "      Name                           varchar(100)        DEFAULT NULL,                             " +
    "      BusinessName                   varchar(100)        DEFAULT NULL,                             " +
    "      Address                        varchar(200)        DEFAULT NULL,                             " +
    "      PostalCode                     varchar(20)         DEFAULT NULL,                             " +
    "      City                           varchar(50)         DEFAULT NULL,                             " +
    "      State                          varchar(50)         DEFAULT NULL,                             " +
    "      Country                        varchar(20)         DEFAULT NULL,                             " +
    "      Vat                            varchar(30)         DEFAULT NULL,                             " +
    "      BankName                       varchar(40)         DEFAULT NULL,                             " +
    "      BankIdentifierCode             varchar(50)         DEFAULT NULL,                             " +
    "      BankIBAN                       varchar(50)         DEFAULT NULL,                             " +
    "      BankCardNumber                 varchar(50)         DEFAULT NULL,                             " +
    "      ContactName                    varchar(40)         DEFAULT NULL,                             " +
    "      ContactPhone                   varchar(20)         DEFAULT NULL,                             " +
    "      Phone1                         varchar(20)         DEFAULT NULL,                             " +
    "      Phone2                         varchar(20)         DEFAULT NULL,                             " +
    "      Phone3                         varchar(20)         DEFAULT NULL,                             " +
    "      Phone4                         varchar(20)         DEFAULT NULL,                             " +
    "      MobilePhone1                   varchar(20)         DEFAULT NULL,                             " +
    "      MobilePhone2                   varchar(20)         DEFAULT NULL,                             " +
    "      Fax1                           varchar(20)         DEFAULT NULL,                             " +
    "      Fax2                           varchar(20)         DEFAULT NULL,                             " +
    "      ContactEmail                   varchar(150)        DEFAULT NULL,                             " +
    "      Email1                         varchar(255)        DEFAULT NULL,                             " +
    "      Email2                         varchar(255)        DEFAULT NULL,                             " +
    "      WebSite                        varchar(255)        DEFAULT NULL,                             " +
    "      FaceBook                       varchar(255)        DEFAULT NULL,                             " +
    "      LinkedIn                       varchar(255)        DEFAULT NULL,                             " +
    "      Skype                          varchar(255)        DEFAULT NULL,                             " +
    "      Obs                            varchar(4000)       DEFAULT NULL,                             " +
    "      LimitCredit                    decimal(18,6)       DEFAULT NULL,                             " +
    "      LastPurchase                   date                DEFAULT NULL,                             " +
    "      Balance                        decimal(18,6)       DEFAULT NULL,                             " +
    "      Discount                       int(11)             DEFAULT NULL,                             " +
    "      DateOfBirth                    date                DEFAULT NULL,                             " +
    "      Password                       varchar(50)         DEFAULT NULL,                             " +
    "      DefaultRetailPrice             int(11)             DEFAULT NULL,                             " +
    "      DefaultPaymentType             int(11)             DEFAULT NULL,                             " +
    "      Latitude                       varchar(20)         DEFAULT NULL,                             " +
    "      Longitude                      varchar(20)         DEFAULT NULL,                             " +
    "      AlertCredit                    decimal(18,6)       DEFAULT '0.000000',                       " +
    "      DeliveryTaxItemId              int(11)             DEFAULT '-1',                             " +
    "      HoldingTax                     bit(1)              NOT NULL DEFAULT b'0',                    " +
    "      HoldingTaxAmount               decimal(18,6)       DEFAULT '0.000000',                       " +
    "      HoldingTaxType                 int(11)             NOT NULL DEFAULT '0',                     " +
    "      PicturePath                    varchar(512)        DEFAULT NULL,                             " +
    "      AlertMessage                   bit(1)              NOT NULL DEFAULT b'0',                    " +
    "      ForbiddenDocuments             bit(1)              NOT NULL DEFAULT b'0',                    " +
    "      DefaultPaymentMode             int(11)             NOT NULL DEFAULT '1',                     " +
    "      SyncStamp                      timestamp           NULL DEFAULT CURRENT_TIMESTAMP,           " +
    "      SalesMan                       int(11)             DEFAULT '0',                              " +
    "      Gender                         tinyint(1)          DEFAULT '0',                              " +
    "      CustomerCardNumber             int(11)             DEFAULT NULL,                             " +
    "      CustomerCardExpirationDate     datetime            DEFAULT NULL,                             " +
    "      CustomerCardDays               int(11)             DEFAULT '0',                              " +
    "      CarrierDescription             varchar(255)        DEFAULT NULL,                             " +
    "      CashRegime                     int(11)             DEFAULT '0',                              " +
    "      CustomerCard                   varchar(30)         NOT NULL DEFAULT '',                      " +
    "      RegionId                       int(11)             DEFAULT '1',                              " +
    "      PriceLine                      int(11)             DEFAULT '0',                              " +
    "      IdentificationNumber           varchar(50)         DEFAULT NULL,                             " +
    "      DeliveryOccurrence             varchar(255)        DEFAULT NULL,                             " +
    "      Inactive                       bit(1)              DEFAULT b'0',                             " +
    "      Grouping                       varchar(255)        DEFAULT NULL,                             " +
    "      PictureId                      varchar(255)        DEFAULT NULL,                             " +
    "      ThumbId                        varchar(255)        DEFAULT NULL,                             " +
    "      BioGuid                        varchar(50)         DEFAULT '',                               " +
    "      SchedulerResource              varchar(255)        DEFAULT NULL,                             " +
    "      AccountancyCode                varchar(20)         DEFAULT NULL,                             " +
    "      SalesZoneId                    int(11)             DEFAULT '0',                              " +
    "                                                                                                   " +
    "                                                                                                   " +
    "                                                                                                   " +
    "                                                                                                   " +
    "      PRIMARY KEY (Id),                                                                            " +
    "      UNIQUE KEY KeyId (KeyId),                                                                    " +
    "      KEY idx_entityId (KeyId),                                                                    " +
    "      KEY idx_entityVat (Vat)                                                             " +
    ");" +

    "CREATE TABLE IF NOT EXISTS EntityTypes (\r\n" +
    "                                                        Id              INTEGER         NOT NULL PRIMARY KEY,\r\n" +
    "                                                        Description     VARCHAR(255)    NOT NULL\r\n" +
    "                                                    );" +

    // Tabelas Temporarias para evitar erros de sync
    "CREATE TABLE IF NOT EXISTS TmpDocumentsTables (" +
    "     Id                   int           PRIMARY KEY AUTO_INCREMENT                                            NOT NULL," +
    "     Session              int           NOT NULL," +
    "     Shift                int           NOT NULL, " +
    "     SaleZoneAreaObjectId int           NOT NULL, " +

    "    SerieId              int           NOT NULL,  " +

    "      Terminal             int           NOT NULL, " +
    "      NumDocCX             int           NOT NULL," +
    "     Number               int           NOT NULL, " +

    "      OrderNumber          int           NULL," +
    "     SessionDate          DATETIME          NOT NULL," +



    "     CreationUserId       int           NOT NULL, " +
    "      CreationDate         DATETIME          NOT NULL," +
    "     CloseUserId          int           NOT NULL, " +
    "      CloseDate            DATETIME          NULL," +



    "     SortNumber           int," +
    "     SortLevel            int," +
    "     EntityKeyId          VARCHAR( 25 )     NOT NULL ," +
    "     ItemKeyId            VARCHAR( 25 )  ," +

    "     ItemGroupId          int NOT NULL," +
    "     ItemDescription      VARCHAR( 200 )  ," +
    "     ItemType             int ," +
    "     Quantity             DECIMAL( 18, 6 )," +
    "     RetailPrice          DECIMAL( 18, 6 )," +
    "     TaxId                int NOT NULL," +
    "     TaxValue             DECIMAL( 18, 6 )," +

    "    Discount              VARCHAR(20) ," +
    "     DiscountValue        DECIMAL( 18, 6 )," +
    "     TotalIncome          DECIMAL( 18, 6 )," +
    "     TotalTaxes           DECIMAL( 18, 6 )," +
    "     TotalDiscounts       DECIMAL( 18, 6 )," +
    "     Total                DECIMAL( 18, 6 )," +
    "     PaymentType          int NOT NULL," +

    "     Deleted              BIT, " +
    "      DeletedDate          DATETIME " +

    "  ); " +






    // Apagados
    "CREATE TABLE IF NOT EXISTS DocumentsBodysDeleted (" +
    "     Id                   int           PRIMARY KEY AUTO_INCREMENT                                            NOT NULL," +
    "     Session              int           NOT NULL," +
    "     Shift                int           NOT NULL, " +
    "     SaleZoneAreaObjectId int           NOT NULL, " +

    "    SerieId              int           NOT NULL,  " +

    "      Terminal             int           NOT NULL, " +
    "      NumDocCX             int           NOT NULL," +
    "     Number               int           NOT NULL, " +

    "      OrderNumber          int           NULL," +
    "     SessionDate          DATETIME          NOT NULL," +



    "     CreationUserId       int           NOT NULL, " +
    "      CreationDate         DATETIME          NOT NULL," +
    "     CloseUserId          int           NOT NULL, " +
    "      CloseDate            DATETIME          NULL," +



    "     SortNumber           int," +
    "     SortLevel            int," +
    "     EntityKeyId          VARCHAR( 25 )     NOT NULL ," +
    "     ItemKeyId            VARCHAR( 25 )  ," +

    "     ItemGroupId          int           NOT NULL," +
    "     ItemDescription      VARCHAR( 200 )  ," +
    "     ItemType             int ," +
    "     Quantity             DECIMAL( 18, 6 )," +
    "     RetailPrice          DECIMAL( 18, 6 )," +
    "     TaxId                int NOT NULL," +
    "     TaxValue             DECIMAL( 18, 6 )," +

    "    Discount              VARCHAR(20) ," +
    "     DiscountValue        DECIMAL( 18, 6 )," +
    "     TotalIncome          DECIMAL( 18, 6 )," +
    "     TotalTaxes           DECIMAL( 18, 6 )," +
    "     TotalDiscounts       DECIMAL( 18, 6 )," +
    "     Total                DECIMAL( 18, 6 )," +
    "     PaymentType          int NOT NULL," +

    "     Deleted              BIT, " +
    "      DeletedDate          DATETIME " +

    "  ); " +

    // PrinterQueue
    "create table IF NOT EXISTS PrinterQueue (" +
    "      Id int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "     PrinterOrderId int not null," +
    "     PrintText varchar(4000)  " +
    "  ); " +

    // PrinterOrder 
    "create table IF NOT EXISTS PrinterOrder (" +
    "      Id int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "     PrinterId int not null," +
    "      TerminalId int not null," +
    "      Copies int not null," +
    "      ToPrint BOOLEAN not null " +
    "  ); " +

    // Documents Printers
    "create table IF NOT EXISTS XConfigDocumentsPrinters (" +
    "     Id int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "     FunctionName VARCHAR(50) NOT NULL ," +
    "     PrinterId int not null," +
    "     TerminalId int not null," +
    "     Report varchar(255) not null " +
    ");" +

    // HappyHours

    "CREATE TABLE IF NOT EXISTS HappyHour (" +
    "   Id            int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "   StartDate     DATETIME, " +
    "  EndDate           DATETIME, " +
    "  StartHour     DATETIME, " +
    "  EndHour           DATETIME, " +
    "  StartTerminal int, " +
    "  EndTerminal       int, " +
    "  Price         DECIMAL( 18, 6 )); " +

    // Series de descontos por pontos

    "CREATE TABLE IF NOT EXISTS SeriesDiscount (" +
    "   Id            int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "   Name              VARCHAR( 50 ), " +
    "  StartSerie        int, " +
    "  EndSerie          int, " +
    "  MinConsumption    DECIMAL( 18, 6 ), " +
    "  MaxConsumption    DECIMAL( 18, 6 ), " +
    "  Price         int); " +

    // CXMovType 
    "CREATE TABLE IF NOT EXISTS CXMovType ( " +
    "CXMovTypeID   int( 1 )  PRIMARY KEY NOT NULL," +
    "CXMovTypeName varchar( 255 )   NOT NULL," +
    "CONSTRAINT UK_CXMovType UNIQUE (CXMovTypeName)" +
    ");" +

    // CXMov
    "CREATE TABLE IF NOT EXISTS CXMov ( " +
    "CXMovID       int       PRIMARY KEY AUTO_INCREMENT                            NOT NULL                            UNIQUE," +
    "CXMovNDOCCX   int       NOT NULL," +
    "CXMovTerminal int       NOT NULL," +
    "CXMovDate     DATE          NOT NULL," +
    "CXMovTime     varchar(20)          NOT NULL," +
    "CXMovUser     int       NOT NULL," +
    "CXMovTypeID   int( 1 )  NOT NULL," +
    "CXMovObs      varchar(400)," +
    "CXMovValue    REAL          NOT NULL" +
    ");" +

    // Reservations

    "CREATE TABLE IF NOT EXISTS Reservations (" +
    "   Id                int PRIMARY KEY AUTO_INCREMENT NOT NULL," +
    "   Date              DATETIME, " +
    "  StartHour     DATETIME, " +
    "  EndHour           DATETIME, " +
    "  TableId           int, " +
    "  NumberOfPersons   int, " +
    "  Obs               VarChar(100), " +
    "  CustomerId        int); " +

    // Black-List 
    "CREATE TABLE IF NOT EXISTS CustomersBlackList ( " +
    "Id                   INTEGER  AUTO_INCREMENT, " +
    "CustomerKeyId        VARCHAR( 25 )   NOT NULL, " +
    "SaleZoneAreaObjectId INTEGER, " +
    "StartDate            DATETIME, " +
    "EndDate              DATETIME, " +
    "Reason               VARCHAR( 512 ), " +
    "PRIMARY KEY (Id));";

        }

        /// <summary>
        /// Builds the seed and default statements that run after the tables and columns exist. The
        /// three flags are only meaningful if GetColumnCreationDictionary has already run on this
        /// instance.
        /// </summary>
        public override string GetPostExecuteCommands() {
            // Statements are appended in a fixed order: the XConfig insert, then at most one
            // ExternalExe update, then PrintOnline, then DirectBarcode. Each piece ends in ';', so
            // they can be joined without any separator. The insert ends in "; " with a trailing
            // space and the updates end in ";" alone, and either way the next statement starts
            // cleanly.
            string tmpSql = string.Empty;

            // INSERT IGNORE keeps an existing XConfig row with Id 1, so rerunning the script never
            // resets its session or counters. On the first run, the counters start at 0 and the
            // default serie, payment type and currency all start at 1.
            tmpSql = tmpSql + "insert ignore into XConfig(Id, Session, SessionDate, OsDate, InvoiceCounter,SubtotalCounter, OrderCounter, DefaultSerie, DefaultPaymentType, DefaultCurrency) values(1, 0,CURDATE(), CURDATE(), 0, 0, 0, 1, 1,1); ";

            // caminho do Windows Media Player
            if (_executeMPlayerUpdate) {
                // The 64-bit Program Files path is checked first and the x86 path only if it is
                // missing, so at most one update is added. The Id comes from the local ini
                // terminal, so only this terminal's row changes.
                if (System.IO.File.Exists(@"c:\program files\Windows Media Player\wmplayer.exe")) {
                    // The path is inside a single-quoted SQL literal written with forward slashes,
                    // and REPLACE turns them into backslashes on the server whatever its escape
                    // setting.
                    tmpSql = tmpSql + @"update XConfigTerminals set ExternalExe = REPLACE('c:/program files/Windows Media Player/wmplayer.exe', '/', CHAR(92)) where Id = " + Utils.IniFile.Terminal.ToString() + ";";
                } else if (System.IO.File.Exists(@"c:\Program Files (x86)\Windows Media Player\wmplayer.exe")) {
                    // This branch runs only when the 64-bit path was not found. If neither file
                    // exists, no ExternalExe update is added. Windows file names ignore case, so
                    // the lowercase path in the SQL names the same file the check found. The
                    // terminal value is pasted as text right after "Id = ": with terminal 3 the
                    // statement ends "where Id = 3;".
                    tmpSql = tmpSql + @"update XConfigTerminals set ExternalExe = REPLACE('c:/program files (x86)/Windows Media Player/wmplayer.exe', '/', CHAR(92)) where Id = " + Utils.IniFile.Terminal.ToString() + ";";
                }
            }

            // This update has no WHERE clause, so it sets PrintOnline on every terminal row, not
            // only the local one.
            if (_executePrintOnLine)
                tmpSql += @"update XConfigTerminals set PrintOnline = 1;";

            // DirectBarcode is switched on for every terminal, but only when the column was just
            // added and the licensed program is Retail.
            if (_executeDirectBarcode && Utils.XDLicence.XDProgram == XDProg.Retail)
                tmpSql += @"UPDATE XConfigTerminals SET DirectBarcode = 1;";

            // Returns an empty string when no statement was added, but the XConfig insert is
            // always present, so in practice it is never empty.
            return tmpSql;
        }
    }
}
