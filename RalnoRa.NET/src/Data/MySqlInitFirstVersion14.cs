/*
 * Describes a later MySQL schema upgrade step with the same three hooks: new columns for many
 * existing tables, a long batch of CREATE TABLE IF NOT EXISTS statements, and unconditional
 * post-execute column changes. Column definitions are queued through the DatabaseInitializerBase
 * helpers and returned as the base's ColumnCreationDictionary. The two command methods return raw
 * SQL text for the caller to run. Pieces depend on each other across methods: UserTask is created
 * in GetExecuteCommands without several columns that only the column list supplies, and its
 * Description is widened to LONGTEXT only in GetPostExecuteCommands.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInitFirstVersion14 : DatabaseInitializerBase
    {
        /// <summary>
        /// Uses the same DbScriptRunFromVersion value as MySqlInitFirstVersion13 and passes the
        /// data-access object through to the base.
        /// </summary>
        public MySqlInitFirstVersion14(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201735)
        {
        }

        /// <summary>
        /// Queues every definition unconditionally, with no ColumnExists check of its own, then
        /// returns the base's ColumnCreationDictionary.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // AlternativeTaxId on items and UseAlternativeTax on boardzones both default to 0, so
            // existing rows start with tax id 0 and the flag off.
            AddDatabaseColumn(new DbInt("items", "AlternativeTaxId", false, "0"));
            AddDatabaseColumn(new DbBool("boardzones", "UseAlternativeTax", false, "0"));
            AddDatabaseColumn(new DbBool("entityLayouts", "inactive", false, "0"));
            AddDatabaseColumn(new DbBool("entityLayouts", "multipleJobPrinting", false, "0"));
            AddDatabaseColumn(new DbVarchar("BoardZones", "Terminals", 255));
            // The 35-character widths of ExtraReference, CreditorSchemeId, DebitDirectAccount and
            // DirectDebitId in this group match the VARCHAR(35) identifiers of the
            // customerdirectdebit table created in GetExecuteCommands.
            AddDatabaseColumn(new DbBool("xconfigpaymenttypes", "IssueDirectDebit", false, "0"));
            AddDatabaseColumn(new DbInt("BankAccounts", "LocalInstrumentCode", false, "0"));
            // customerdirectdebit's CREATE TABLE already includes ExtraReference VARCHAR(35), so
            // this entry and that statement must keep the same length.
            AddDatabaseColumn(new DbVarchar("customerdirectdebit", "ExtraReference", 35));
            AddDatabaseColumn(new DbVarchar("businessaccounts", "CreditorSchemeId", 35, false, "''"));
            AddDatabaseColumn(new DbBool("CustomerCovenantAgreements", "IssueDirectDebit", false, "0"));
            AddDatabaseColumn(new DbVarchar("CustomerCovenantAgreements", "DebitDirectAccount", 35));
            AddDatabaseColumn(new DbVarchar("bankreceipt", "DirectDebitId", 35));
            // The Receipts tables gain 50-character Guid columns, plus DocumentGuid or BodyGuid
            // columns of the same width. This matches the 50-character Guid keys of tables created
            // below.
            AddDatabaseColumn(new DbVarchar("ReceiptsHeaders", "Guid", 50));
            AddDatabaseColumn(new DbVarchar("ReceiptsBodys", "Guid", 50));
            AddDatabaseColumn(new DbVarchar("ReceiptsBodys", "DocumentGuid", 50));
            AddDatabaseColumn(new DbVarchar("ReceiptsPaymentDetails", "Guid", 50));
            AddDatabaseColumn(new DbVarchar("ReceiptsPaymentDetails", "DocumentGuid", 50));
            AddDatabaseColumn(new DbVarchar("ReceiptsTaxDetails", "Guid", 50));
            AddDatabaseColumn(new DbVarchar("ReceiptsTaxDetails", "BodyGuid", 50));
            // As in the previous version, documentsheaders uses AddDatabaseColumnToHeaders.
            // suspendeddocumentsheaders and ReceiptsHeaders get the same ClientVat and CheckSum
            // columns through the plain helper.
            AddDatabaseColumnToHeaders(new DbVarchar("documentsheaders", "ClientVat", 30));
            AddDatabaseColumn(new DbVarchar("suspendeddocumentsheaders", "ClientVat", 30));
            AddDatabaseColumnToHeaders(new DbVarchar("documentsheaders", "CheckSum", 256));
            AddDatabaseColumn(new DbVarchar("suspendeddocumentsheaders", "CheckSum", 256));
            AddDatabaseColumn(new DbVarchar("ReceiptsHeaders", "ClientVat", 30));
            AddDatabaseColumn(new DbVarchar("ReceiptsHeaders", "CheckSum", 256));
            AddDatabaseColumn(new DbVarchar("Intervention", "DiscountTimeItemId", 25));
            AddDatabaseColumn(new DbVarchar("Intervention", "CommuteTimeItemId", 25));
            AddDatabaseColumn(new DbInt("Intervention", "EntityContractId", false, "0"));
            AddDatabaseColumn(new DbInt("ServiceOrder", "EntityContractId", false, "0"));
            AddDatabaseColumn(new DbBool("XConfigDocumentsTypes", "Inactive", false, "0"));
            AddDatabaseColumn(new DbVarchar("Items", "ExtraTableType", 255));
            AddDatabaseColumn(new DbVarchar("Appointment", "InterventionGuid", 50));
            AddDatabaseColumn(new DbBool("Intervention", "ToScheduler", false, "0"));
            AddDatabaseColumn(new DbBool("XConfigDocumentsSeries", "Offline", true, "0"));
            AddDatabaseColumn(new DbInt("XConfigTerminals", "OfflineSerieId", true, "0"));
            // Items.PLU is an integer, the same type as the PLU column of ScaleTicketDetail
            // created in GetExecuteCommands.
            AddDatabaseColumn(new DbInt("Items", "PLU", false, "0"));
            AddDatabaseColumn(new DbBool("ServiceOrderStates", "ClosePendingQuotes", true, "0"));
            AddDatabaseColumn(new DbBool("xconfigpaymenttypes", "Inactive", false, "0"));
            AddDatabaseColumn(new DbInt("Users", "Profile", false, "0"));
            AddDatabaseColumn(new DbBool("Users", "Inactive", false, "0"));
            AddDatabaseColumn(new DbInt("ReceiptsHeaders", "Shift", true, "1"));
            AddDatabaseColumn(new DbVarchar("Entities", "BusinessName", 100, true, "NULL"));
            AddDatabaseColumn(new DbDate("Entities", "CreationDate", true, "NULL"));
            
            // bankremittance.LocalInstrumentCode mirrors BankAccounts.LocalInstrumentCode above,
            // but that one defaults to 0 and this one to NULL.
            AddDatabaseColumn(new DbInt("bankremittance", "SequenceType", true, "NULL"));
            AddDatabaseColumn(new DbInt("bankremittance", "LocalInstrumentCode", true, "NULL"));
            AddDatabaseColumn(new DbInt("items", "ProductionPrinter", false, "0"));
            AddDatabaseColumn(new DbBool("customercovenantagreements", "Inactive", false, "0"));
            AddDatabaseColumn(new DbVarchar("bankreceipthistory", "Observations", 500, true, "NULL"));
            AddDatabaseColumn(new DbInt("seriesdiscount", "serietype", false, "0"));
            AddDatabaseColumn(new DbInt("seriesdiscounthistory", "serietype", false, "0"));
            AddDatabaseColumn(new DbBool("seriesdiscount", "closeondayclose", false, "0"));
            AddDatabaseColumn(new DbBool("seriesdiscounthistory", "closeondayclose", false, "0"));
            AddDatabaseColumn(new DbVarchar("customercovenantagreements", "ExtraReference", 50, true, "NULL"));
            // The six UserTask columns from here on are absent from the UserTask CREATE TABLE in
            // GetExecuteCommands, so a newly created UserTask gets them only from these entries.
            // CreateDate is given the default '1900-01-01'.
            AddDatabaseColumn(new DbInt("UserTask", "CreateUser", false, "0"));
            AddDatabaseColumn(new DbDateTime("UserTask", "CreateDate", false, "'1900-01-01'"));
            AddDatabaseColumn(new DbInt("UserTask", "ChangeUser", false, "0"));
            // This SyncStamp defaults to current_timestamp and Promo.SyncStamp below to now();
            // MySQL treats both as the current date and time.
            AddDatabaseColumn(new DbTimeStamp("UserTask", "SyncStamp", false, "current_timestamp"));
            AddDatabaseColumn(new DbBool("UserTask", "HasFiles", false, "0"));
            AddDatabaseColumn(new DbInt("UserTask", "EstimatedDays", false, "0"));
            AddDatabaseColumn(new DbTimeStamp("Promo", "SyncStamp", true, "now()"));


            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Returns twelve CREATE TABLE IF NOT EXISTS statements concatenated into one string, each
        /// ending in a semicolon. Because of IF NOT EXISTS, an existing table is left as it is even
        /// when its definition here differs, so later changes to these tables need column entries
        /// or ALTER statements.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // xconfigsalezonesareaobjectsconfig keeps one row per id, with twenty XPrinter flags
            // defaulting to false. ScaleTicketHeader is keyed by Guid, and Identifier is a plain
            // index, so the same (Type, Section, Number) triple may appear twice.
            // ScaleTicketDetail links to a header only through HeaderGuid, which has no foreign
            // key or index. usertaskpermission allows one Permission row per user and task
            // resource, and ExtraConfigData one Data row per Id and ObjectType.
            return string.Empty + @"
                        create table if not exists xconfigsalezonesareaobjectsconfig
                        (
                            id int not null,
                            XPrinter1 boolean not null default 0 ,
                            XPrinter2 boolean not null default 0 ,
                            XPrinter3 boolean not null default 0 ,
                            XPrinter4 boolean not null default 0 ,
                            XPrinter5 boolean not null default 0 ,
                            XPrinter6 boolean not null default 0 ,
                            XPrinter7 boolean not null default 0 ,
                            XPrinter8 boolean not null default 0 ,
                            XPrinter9 boolean not null default 0 ,
                            XPrinter10 boolean not null default 0 ,
                            XPrinter11 boolean not null default 0 ,
                            XPrinter12 boolean not null default 0 ,
                            XPrinter13 boolean not null default 0 ,
                            XPrinter14 boolean not null default 0 ,
                            XPrinter15 boolean not null default 0 ,
                            XPrinter16 boolean not null default 0 ,
                            XPrinter17 boolean not null default 0 ,
                            XPrinter18 boolean not null default 0 ,
                            XPrinter19 boolean not null default 0 ,
                            XPrinter20 boolean not null default 0 ,
                            SContaPrinterId int not null default 0,
                            FContaPrinterId int not null default 0,
                            primary key (id) 
                        );" + @"
                        CREATE TABLE IF NOT EXISTS customerdirectdebit
                        (
                            EndToEndId VARCHAR(35) NOT NULL,
                            Description VARCHAR(255),
                            MandateId VARCHAR(35),
                            ExtraReference VARCHAR(35),
                            DateOfSignature DateTime,
                            EntityKeyId VARCHAR(25),
                            BusinessAccountId INT(11),
                            EntityBankAccountId INT(11),
                            Status INT(11),
                            FRSTStatus bool,
                            PRIMARY KEY (EndToEndId)
                        );" +
                @" CREATE TABLE IF NOT EXISTS ScaleTicketHeader
                                      (
                                        Guid                  VARCHAR(50)     NOT NULL,
                                        Type                  VARCHAR(2)      NOT NULL,
                                        Section               INT             NOT NULL,
                                        Number                INT             NOT NULL,
                                        Salesman              INT             NOT NULL,
                                        Processed             BOOLEAN         NOT NULL    DEFAULT 0,
                                        PRIMARY KEY (Guid),
                                        Index Identifier (Type, Section, Number)
                                      );" +
                @" CREATE TABLE IF NOT EXISTS ScaleTicketDetail
                                      (
                                        Guid                  VARCHAR(50)        NOT NULL,
                                        HeaderGuid            VARCHAR(50)        NOT NULL,
                                        PLU                   INT                NOT NULL,
                                        Price                 DECIMAL(18, 6)     NOT NULL,
                                        Weight                DECIMAL(18, 6)     NOT NULL,          
                                        PRIMARY KEY (Guid)
                                      );" +
                @" CREATE TABLE IF NOT EXISTS InterventionHoursLog
                            (
                              Id            INTEGER        PRIMARY KEY AUTO_INCREMENT,
                              InterventionGuid      varchar(50)     DEFAULT NULL,
                              OpeningTime           datetime        DEFAULT NULL,
                              ClosureTime           datetime        DEFAULT NULL
                            );" +
                @" CREATE TABLE IF NOT EXISTS UserTask
                                      (
                                        Id                    INT               AUTO_INCREMENT,
                                        TaskResourceId        INT,
                                        Subject               VARCHAR(150),
                                        Description           VARCHAR(700),
                                        StartTime             DATETIME,
                                        EndTime               DATETIME,
                                        AllDay                BOOLEAN            NOT NULL DEFAULT 0,
                                        Label                 INT,
                                        Location              VARCHAR(150),
                                        PercentComplete       INT                NOT NULL DEFAULT 0,
                                        RecurrenceInfo        VARCHAR(1000),
                                        ReminderInfo          VARCHAR(1000),
                                        EventType             INT                NOT NULL DEFAULT 0,
                                        AssignTo              INT                NOT NULL DEFAULT 0,
                                        FollowUp              INT                NOT NULL DEFAULT 0,
                                        Priority              INT                NOT NULL DEFAULT 0,
                                        PRIMARY KEY (Id)
                                      );" +
                @" CREATE TABLE IF NOT EXISTS UserTaskResources
                                      (
                                        Id                    INT                AUTO_INCREMENT,
                                        ParentId              INT,
                                        Description           VARCHAR(255),
                                        DaysPlanned           INT,
                                        PRIMARY KEY (Id)
                                      );" +
                @" CREATE TABLE IF NOT EXISTS UserTaskDependencies
                                      (
                                        Id                    INT        AUTO_INCREMENT,
                                        Parent                INT,
                                        Dependent             INT,
                                        Type                  INT        NOT NULL DEFAULT 0,
                                        PRIMARY KEY (Id)
                                       );" +
                @"CREATE TABLE IF NOT EXISTS usertaskpermission
                                    (
                                        UserId INT NOT NULL,
                                        TaskResourceId INT NOT NULL,
                                        Permission INT NOT NULL DEFAULT 0,
                                        PRIMARY KEY (UserId, TaskResourceId)
                                    );" +
                @"
                        CREATE TABLE IF NOT EXISTS salesnfce
                        (
                            documentguid VARCHAR(36) NOT NULL,
                            accesskey VARCHAR(44) NOT NULL,
                            receiptnumber VARCHAR(15),
                            qrcode TEXT NOT NULL,
                            deliverydate DATETIME NOT NULL,
                            cancelationdate DATETIME NOT NULL,
                            status INT NOT NULL,
                            PRIMARY KEY (documentguid)
                        );
                    " +
                    @"
                        CREATE TABLE IF NOT EXISTS ExtraConfigData
                        (
                            Id VARCHAR(100),
                            ObjectType VARCHAR(100),
                            Data LONGTEXT,
                            PRIMARY KEY(Id,ObjectType)
                        );" +
                    @"
                        CREATE TABLE IF NOT EXISTS `dynamicdashboard` (
                          Guid          varchar(50) NOT NULL,
                          Name          varchar(25) DEFAULT NULL,
                          Description   varchar(256) DEFAULT NULL,
                          DashboardConfig longtext,
                          UserId        int(11) DEFAULT NULL,
                          AddToRibbon        BOOLEAN NOT NULL DEFAULT 0,
                          PermissionType int(11) DEFAULT '0',
                          PRIMARY KEY (Guid)
                        ); ";

        }
        /// <summary>
        /// Runs on every pass with no existence check. MODIFY COLUMN restates the whole definition,
        /// so repeating it leaves the column as the first run left it.
        /// </summary>
        public override string GetPostExecuteCommands()
        {
            // config.Id is widened to VARCHAR(100), the same width as ExtraConfigData.Id.
            // UserTask.Description goes from the VARCHAR(700) in its CREATE TABLE to LONGTEXT, so
            // longer text is accepted only once this step has run.
            return string.Empty + "Alter Table config modify column Id varchar(100);" +
                                "Alter Table UserTask modify column Description longText;";
        }
    }
}
