/*
 * Archives document data by first making sure two history tables exist and then bulk-copying rows
 * into them with INSERT ... SELECT statements. MoveToHistoryTable calls CreateHistoryTables. That
 * method picks one of two CREATE TABLE dialects from the connection's DbType. Only when it returns
 * true does the copy open a transaction, insert headers, then insert lines, and commit. Every step
 * goes through the single connection held in _currentDb, so creation, copy, commit and rollback
 * all target the same database. The two methods fail differently: creation errors are logged and
 * returned as false, while copy errors are logged, rolled back and rethrown. The statements shown
 * only create and insert, so source rows stay where they are.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Copies every sale header and line (current, cancelled and sub-document) into the history
    /// tables, creating those tables first for whichever database engine is active.
    /// </summary>
    public class ClearAllDataHistoryProvider
    {
        /// <summary>
        /// All statements, including the transaction calls, run through this one connection, so the
        /// copy and its rollback act on the same database.
        /// </summary>
        private DbUniversal _currentDb;


        /// <summary>
        /// Uses the process-wide current database. Use the other constructor to point the copy at a
        /// specific connection.
        /// </summary>
        public ClearAllDataHistoryProvider()
        {
            // The reference is read once, at construction, so a later change to Db.CurrentDatabase
            // does not redirect an instance that already exists. A new provider is needed to
            // follow the change. If Db.CurrentDatabase is null at this moment, the field stays
            // null. The first use of it, reading DbType inside the try in CreateHistoryTables,
            // then throws a NullReferenceException. That catch logs the exception and returns
            // false, so MoveToHistoryTable returns false without starting a transaction.
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// No null check is made on context. A null value is stored as is and behaves like a null
        /// Db.CurrentDatabase in the other constructor: CreateHistoryTables catches the failure,
        /// logs it and returns false, and no copy is attempted. This constructor lets a caller run
        /// history creation and the copy against a connection it already holds, instead of the
        /// process-wide one.
        /// </summary>
        public ClearAllDataHistoryProvider(DbUniversal context)
        {
            // DbType is not cached here. CreateHistoryTables reads it from this connection on
            // every call, so the dialect choice always follows the connection as it is at that
            // moment. The same object later receives StartTransaction, both ExecuteCommand calls,
            // and CommitTransaction or RollbackTransaction, so these must be used on one
            // connection for the rollback to cover both inserts.
            _currentDb = context;
        }

        /// <summary>
        /// Returns false only when the history tables could not be created. A failure during the
        /// copy is logged, rolled back and rethrown, so callers must handle both a false result and
        /// an exception.
        /// </summary>
        public bool MoveToHistoryTable()
        {

            // The INSERT statements below assume both history tables exist, so creation runs
            // first. It runs outside the transaction, so tables it creates stay in place even if
            // the copy is later rolled back.
            if (!CreateHistoryTables())
            { return false; }

            // One list serves as both the INSERT target columns and the SELECT columns of all
            // three source tables. Every name here must exist in documentsheaders,
            // docheaderscanceled and documentsheaderssub as well as in the history table, or the
            // statement fails and nothing is copied.
            string allFieldsDocshist = @"Id, Terminal, NumDocCx, Session, Shift, SaleZoneAreaObjectId, SerieId, Number, SignatureHashPT, SignatureVersionPT, SignatureStampPT, TotalCustomers, OsDate,
                                            CreationDate, CreationUserId, CloseUserId, CloseDate, EntityKeyId, EntityDescription, EntityAddress, EntityPostalCode, entitycity, entitystate, EntityVat,
                                            CurrencyId, CurrencyRate, Discount, DiscountValue, RoundValue, TotalIncome, TotalTaxes, TotalDiscounts, Total, PaymentType, DocumentCopy, Deleted, 
                                            DocumentTypeId, SubTotalReference, DocReference, Obs, IdShop, DueDate, LoadPlaceDate, UnloadPlaceDate, LoadPlaceDescription, UnloadPlaceDescription,
                                            CarrierDescription, NumberPersons, HoldingTaxValue, TotalHoldingTaxes, DueValue, ATDocCodeID, StatusReason, EmissionReason, NumberCopies, PaymentModeId,
                                            PaymentDivisionDiscount, TotalServiceTax, Guid, HasTaxIncludedPrices, DiscountPercent1, DiscountPercent2, DiscountPercent3, LineDiscountAmount, PaidAmount,
                                            AdvancementAmount, TotalNetAmount, TotalTaxAmount, EntityAddressId, EntityCountry, ExtraDocReference, CashierFlow, CheckingAccountFlow, InvoiceType,
                                            DocumentKeyId, TaxRegionId, PublicRelationsId, Points, FullyConverted, Closed, ClientVat, CheckSum";
            // Same rule for lines: each column must exist in documentsbodys, docbodyscanceled,
            // documentsbodyssub and the history table. Because columns are matched by position,
            // the order only has to be the same across these uses, not the same as in the table
            // definition.
            string allFieldsBodyshist = @"Id, Session, Shift, Terminal, NumDocCX, SaleZoneAreaObjectId, SerieId, Number, OrderNumber, SessionDate, CreationUserId, CreationDate, CloseUserId, CloseDate,
                                        SortNumber, SortLevel, EntityKeyId, ItemKeyId, ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice, TaxId, TaxValue, Discount, DiscountValue, TotalIncome,
                                        TotalTaxes, TotalDiscounts, Total, PaymentType, Deleted, DeletedDate, Bar, DocumentTypeId, IdShop, ReasonsCancellation, Observation, IsOffer, SortKey, HoldingTaxValue,
                                        TotalHoldingTaxes, CurrencyId, CurrencyRate, PaymentDivisionDiscount, ServiceTaxValue, ServiceTaxUserId, DocumentGuid, Guid, ParentGuid, NetPrice, OriginWarehouse,
                                        DestinationWarehouse, DiscountPercent1, DiscountPercent2, DiscountPercent3, TotalNetAmount, TotalTaxAmount, TotalAmount, TaxPointDate, HeaderDiscountAmount,
                                        Commission, StockFlow, StockBehavior, LastCostPrice, AverageCostPrice, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue, VolumeCount, Measure1, Measure2, Measure3";

            // UNION ALL keeps duplicates. A row present in two source tables is copied twice, and
            // running this method again copies every row again, because nothing clears the history
            // table or checks for rows already there.
            string createDocHistSQL = $@"INSERT INTO documentsheadershistory ( {allFieldsDocshist} )
                                         SELECT {allFieldsDocshist} FROM (select {allFieldsDocshist} from documentsheaders union all  select {allFieldsDocshist} from docheaderscanceled union all select {allFieldsDocshist} from documentsheaderssub) as headers;";

            // Same pattern for lines. With 3 current, 1 cancelled and 2 sub lines, a single run
            // adds 6 rows to documentsbodyshistory.
            string createBodyHistSQL = $@"INSERT INTO documentsbodyshistory ( {allFieldsBodyshist} ) SELECT {allFieldsBodyshist} FROM (Select {allFieldsBodyshist} from documentsbodys union all Select {allFieldsBodyshist} from docbodyscanceled union all Select {allFieldsBodyshist} from documentsbodyssub) as bodys;";

            // Headers and lines are copied in one transaction, so history never holds the headers
            // without their lines.
            try
            {

                // Each ExecuteCommand below must run on the transaction started here. Committing
                // only after both inserts means a failure in the second insert also undoes the
                // first.
                _currentDb.StartTransaction();
                // The subquery alias "headers" is required because MySQL rejects a derived table
                // without an alias. Rows come from documentsheaders, docheaderscanceled and
                // documentsheaderssub in that order inside the union, but an INSERT ... SELECT
                // without ORDER BY guarantees no row order in the target table. Example: 10
                // current, 2 cancelled and 0 sub headers make this statement add 12 rows to
                // documentsheadershistory. An empty set of sources adds none and is not an error.
                _currentDb.ExecuteCommand(createDocHistSQL);
                // This runs only if the header insert returned normally. If it throws, control
                // jumps to the catch before CommitTransaction, and the rollback there also undoes
                // the headers inserted just above. No join links a line to a header. A line whose
                // header exists in none of the three header tables is still copied, and a header
                // with no lines is copied on its own. Nothing here compares the header and line
                // counts.
                _currentDb.ExecuteCommand(createBodyHistSQL);
                // Commit is reached only after both inserts finished without throwing. If the
                // commit itself throws, the same catch runs: it logs the error, calls
                // RollbackTransaction and rethrows. The caller then sees the commit error rather
                // than a false result.
                _currentDb.CommitTransaction();
                // True means the tables existed or were created and both inserts were committed.
                // It does not mean rows were copied. When all six source tables are empty, both
                // INSERT ... SELECT statements add zero rows and the method still returns true.
                return true;
            }
            catch(Exception ex)
            {
                // The catch covers every call in the try, including StartTransaction. A failure to
                // open the transaction is therefore also logged and followed by a
                // RollbackTransaction call on a transaction that may never have started. Only
                // MoveToHistoryTable's own catch logs here, so a caller that also logs the
                // rethrown exception records it twice.
                Log.Write(ex);
                // Rollback happens after logging, so the error is recorded even if the rollback
                // itself throws.
                _currentDb.RollbackTransaction();
                // Rethrowing with "throw ex" resets the stack trace to this line. The logged
                // exception still carries the stack trace from the original throw site.
                throw ex;
            }

            

        }

       

        /// <summary>
        /// Creates both history tables for the active engine. Any failure is logged and reported as
        /// false rather than thrown, so the caller can stop before copying.
        /// </summary>
        private bool CreateHistoryTables()
        {
            // Definition used for every engine except DbType 1. It uses COLLATE NOCASE and plain
            // INTEGER and DECIMAL type names. IF NOT EXISTS leaves an existing table untouched, so
            // column changes made here never reach a database that already has the table.
            string createDocHistSQL = @"CREATE TABLE IF NOT EXISTS  DocumentsHeadersHistory (
                                            Id                      INTEGER,
                                            Terminal                INTEGER,
                                            NumDocCx                INTEGER,
                                            Session                 INTEGER,
                                            Shift                   INTEGER,
                                            SaleZoneAreaObjectId    INTEGER,
                                            SerieId                 INTEGER,
                                            Number                  INTEGER,
                                            SignatureHashPT         VARCHAR (255),
                                            SignatureVersionPT      INTEGER,
                                            SignatureStampPT        VARCHAR (4),
                                            TotalCustomers          INTEGER,
                                            OsDate                  DATETIME,
                                            CreationDate            DATETIME,
                                            CreationUserId          INTEGER,
                                            CloseUserId             INTEGER,
                                            CloseDate               DATETIME,
                                            EntityKeyId             VARCHAR (25)    COLLATE NOCASE,
                                            EntityDescription       VARCHAR (40)    COLLATE NOCASE,
                                            EntityAddress           VARCHAR (200)   COLLATE NOCASE,
                                            EntityPostalCode        VARCHAR (20)    COLLATE NOCASE,
                                            EntityCity              VARCHAR (20)    COLLATE NOCASE,
                                            EntityState             VARCHAR (20)    COLLATE NOCASE,
                                            EntityVat               VARCHAR (30)    COLLATE NOCASE,
                                            CurrencyId              INTEGER,
                                            CurrencyRate            DECIMAL (12, 6),
                                            Discount                VARCHAR (20)    COLLATE NOCASE,
                                            DiscountValue           DECIMAL (3, 3),
                                            RoundValue              DECIMAL (12, 6),
                                            TotalIncome             DECIMAL (12, 6),
                                            TotalTaxes              DECIMAL (12, 6),
                                            TotalDiscounts          DECIMAL (12, 6),
                                            Total                   DECIMAL (12, 6),
                                            PaymentType             INTEGER,
                                            DocumentCopy            BIT,
                                            Deleted                 BIT,
                                            SubTotalReference       VARCHAR (4000),
                                            DocReference            VARCHAR (255),
                                            DocumentTypeId          INTEGER,
                                            Obs                     VARCHAR (5000),
                                            IdShop                  INTEGER,
                                            DueDate                 DATETIME,
                                            LoadPlaceDate           DATETIME,
                                            UnloadPlaceDate         DATETIME,
                                            LoadPlaceDescription    VARCHAR (512)   COLLATE NOCASE,
                                            UnloadPlaceDescription  VARCHAR (512)   COLLATE NOCASE,
                                            CarrierDescription      VARCHAR (512)   COLLATE NOCASE,
                                            NumberPersons           INTEGER    DEFAULT (0),
                                            HoldingTaxValue         DECIMAL (12, 6) DEFAULT (0),
                                            TotalHoldingTaxes       DECIMAL (12, 6) DEFAULT (0),
                                            DueValue                DECIMAL (12, 6) DEFAULT (0),
                                            ATDocCodeID             VARCHAR (255),
                                            StatusReason            VARCHAR (50),
                                            EmissionReason          VARCHAR (50),
                                            NumberCopies            INTEGER         DEFAULT (0),
                                            PaymentModeId           INTEGER         DEFAULT (0),
                                            PaymentDivisionDiscount DECIMAL (12, 6) DEFAULT (0),
                                            TotalServiceTax         DECIMAL (12, 6) DEFAULT (0),
                                            Guid                    VARCHAR (50),
                                            HasTaxIncludedPrices    BIT             DEFAULT (1),
                                            DiscountPercent1        DECIMAL (5, 2)  DEFAULT (0),
                                            DiscountPercent2        DECIMAL (5, 2)  DEFAULT (0),
                                            DiscountPercent3        DECIMAL (5, 2)  DEFAULT (0),
                                            LineDiscountAmount      DECIMAL (12, 6) DEFAULT (0),
                                            PaidAmount              DECIMAL (12, 6) DEFAULT (0),
                                            AdvancementAmount       DECIMAL (12, 6) DEFAULT (0),
                                            TotalNetAmount          DECIMAL (12, 6) DEFAULT (0),
                                            TotalTaxAmount          DECIMAL (12, 6) DEFAULT (0),
                                            EntityAddressId         INTEGER         DEFAULT (0),
                                            EntityCountry           VARCHAR (2),
                                            ExtraDocReference       VARCHAR (255),
                                            CashierFlow             INTEGER         DEFAULT (0),
                                            InvoiceType             VARCHAR (3),
                                            DocumentKeyId           VARCHAR (3),
                                            CheckingAccountFlow     INTEGER         DEFAULT (0),
                                            TaxRegionId             INT             DEFAULT (1),
                                            PublicRelationsId       INTEGER         DEFAULT (0),
                                            Points                  DECIMAL (12, 6) DEFAULT (0),
                                            FullyConverted          BOOLEAN         DEFAULT (0),
                                            Closed                  BOOLEAN         DEFAULT (0),
                                            ClientVat               VARCHAR (30),
                                            CheckSum                VARCHAR (256)    
                                        );";
            // Definition for DbType 1. It uses int(11) and tinyint(1), ENGINE=InnoDB and utf8, and
            // several widths and precisions differ from the other definition; for example,
            // EntityDescription is varchar(100) here and VARCHAR (40) there. A new column must be
            // added to both definitions and to the field list in MoveToHistoryTable.
            string createDocHistOnlineSQL = @"CREATE TABLE IF NOT EXISTS DocumentsHeadersHistory (
                                            Id int(11),
                                            Terminal int(11),
                                            NumDocCx int(11),
                                            Session int(11),
                                            Shift int(11),
                                            SaleZoneAreaObjectId int(11),
                                            SerieId int(11),
                                            Number int(11),
                                            SignatureHashPT varchar(255),
                                            SignatureVersionPT int(11),
                                            SignatureStampPT varchar(4),
                                            TotalCustomers int(11),
                                            OsDate datetime,
                                            CreationDate datetime,
                                            CreationUserId int(11),
                                            CloseUserId int(11),
                                            CloseDate datetime,
                                            EntityKeyId varchar(25),
                                            EntityDescription varchar(100),
                                            EntityAddress varchar(200),
                                            EntityPostalCode varchar(20),
                                            entitycity varchar(50),
                                            entitystate varchar(50),
                                            EntityVat varchar(30),
                                            CurrencyId int(11),
                                            CurrencyRate decimal(18,6),
                                            Discount varchar(20),
                                            DiscountValue decimal(18,6),
                                            RoundValue decimal(18,6),
                                            TotalIncome decimal(18,6),
                                            TotalTaxes decimal(18,6),
                                            TotalDiscounts decimal(18,6),
                                            Total decimal(18,6),
                                            PaymentType int(11),
                                            DocumentCopy tinyint(1),
                                            Deleted tinyint(1),
                                            DocumentTypeId int(11),
                                            SubTotalReference varchar(4000),
                                            DocReference varchar(255),
                                            Obs varchar(5000),
                                            IdShop int(11),
                                            DueDate datetime,
                                            LoadPlaceDate datetime,
                                            UnloadPlaceDate datetime,
                                            LoadPlaceDescription varchar(512),
                                            UnloadPlaceDescription varchar(512),
                                            CarrierDescription varchar(512),
                                            NumberPersons int(11),
                                            HoldingTaxValue decimal(18,6),
                                            TotalHoldingTaxes decimal(18,6),
                                            DueValue decimal(18,6),
                                            ATDocCodeID varchar(255),
                                            StatusReason varchar(50),
                                            EmissionReason varchar(50),
                                            NumberCopies int(11),
                                            PaymentModeId int(11),
                                            PaymentDivisionDiscount decimal(18,6),
                                            TotalServiceTax decimal(18,6),
                                            Guid varchar(50),
                                            HasTaxIncludedPrices tinyint(1),
                                            DiscountPercent1 decimal(18,6),
                                            DiscountPercent2 decimal(18,6),
                                            DiscountPercent3 decimal(18,6),
                                            LineDiscountAmount decimal(18,6),
                                            PaidAmount decimal(18,6),
                                            AdvancementAmount decimal(18,6),
                                            TotalNetAmount decimal(18,6),
                                            TotalTaxAmount decimal(18,6),
                                            EntityAddressId int(11),
                                            EntityCountry varchar(2),
                                            ExtraDocReference varchar(255),
                                            CashierFlow int(11),
                                            CheckingAccountFlow int(11),
                                            InvoiceType varchar(3),
                                            DocumentKeyId varchar(3),
                                            TaxRegionId int(11),
                                            PublicRelationsId int(11),
                                            Points decimal(18,6),
                                            FullyConverted tinyint(1),
                                            Closed tinyint(1),
                                            ClientVat varchar(30),
                                            CheckSum varchar(256) 
                                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";

            // Line history definition for every engine except DbType 1. It must contain every
            // column named in the line field list.
            string createBodyHistSQL = @"CREATE TABLE IF NOT EXISTS DocumentsBodysHistory (
                                            Id                      INTEGER,
                                            Session                 INTEGER,
                                            Shift                   INTEGER,
                                            Terminal                INTEGER,
                                            NumDocCX                INTEGER,
                                            SaleZoneAreaObjectId    INTEGER,
                                            SerieId                 INTEGER,
                                            Number                  INTEGER,
                                            OrderNumber             INTEGER,
                                            SessionDate             DATETIME,
                                            CreationUserId          INTEGER,
                                            CreationDate            DATETIME,
                                            CloseUserId             INTEGER,
                                            CloseDate               DATETIME,
                                            SortNumber              INTEGER,
                                            SortLevel               INTEGER,
                                            EntityKeyId             VARCHAR (25)    COLLATE NOCASE,
                                            ItemKeyId               VARCHAR (25)    COLLATE NOCASE,
                                            ItemGroupId             INTEGER,
                                            ItemDescription         VARCHAR (40)    COLLATE NOCASE,
                                            ItemType                INTEGER,
                                            Quantity                DECIMAL (12, 6),
                                            RetailPrice             DECIMAL (12, 6),
                                            TaxId                   INTEGER,
                                            TaxValue                DECIMAL (12, 6),
                                            Discount                VARCHAR (20)    COLLATE NOCASE,
                                            DiscountValue           DECIMAL (12, 6),
                                            TotalIncome             DECIMAL (12, 6),
                                            TotalTaxes              DECIMAL (12, 6),
                                            TotalDiscounts          DECIMAL (12, 6),
                                            Total                   DECIMAL (12, 6),
                                            PaymentType             INTEGER,
                                            Deleted                 BIT,
                                            DeletedDate             DATETIME,
                                            Bar                     INTEGER,
                                            DocumentTypeId          INTEGER,
                                            IdShop                  INT,
                                            ReasonsCancellation     INTEGER,
                                            Observation             VARCHAR (255)   COLLATE NOCASE,
                                            IsOffer                 INTEGER,
                                            SortKey                 INTEGER,
                                            HoldingTaxValue         DECIMAL (12, 6),
                                            TotalHoldingTaxes       DECIMAL (12, 6),
                                            CurrencyId              INTEGER,
                                            CurrencyRate            DECIMAL (12, 6),
                                            PaymentDivisionDiscount DECIMAL (12, 6),
                                            ServiceTaxValue         DECIMAL (12, 6),
                                            ServiceTaxUserId        INTEGER,
                                            DocumentGuid            VARCHAR (50),
                                            Guid                    VARCHAR (50),
                                            ParentGuid              VARCHAR (50),
                                            NetPrice                DECIMAL (12, 6),
                                            OriginWarehouse         INTEGER,
                                            DestinationWarehouse    INTEGER,
                                            DiscountPercent1        DECIMAL (5, 2),
                                            DiscountPercent2        DECIMAL (5, 2),
                                            DiscountPercent3        DECIMAL (5, 2),
                                            TotalNetAmount          DECIMAL (12, 6),
                                            TotalTaxAmount          DECIMAL (12, 6),
                                            TotalAmount             DECIMAL (12, 6),
                                            TaxPointDate            DATETIME,
                                            HeaderDiscountAmount    DECIMAL (18, 6),
                                            Commission              DECIMAL (12, 6),
                                            StockFlow               INTEGER,
                                            StockBehavior           INTEGER,
                                            LastCostPrice           DECIMAL (12, 6),
                                            AverageCostPrice        DECIMAL (12, 6),
                                            TaxAmount               DECIMAL (12, 6),
                                            SecondTaxAmount         DECIMAL (12, 6),
                                            SecondTaxId             INT,
                                            SecondTaxValue          DECIMAL (12, 6),
                                            VolumeCount             DECIMAL (12, 6),
                                            Measure1                DECIMAL (12, 6),
                                            Measure2                DECIMAL (12, 6),
                                            Measure3                DECIMAL (12, 6)
                                        );";

            // Line history definition for DbType 1. It has the same columns as the definition
            // above, with different widths and precisions for some of them.
            string createBodyHistOnlineSQL = @"CREATE TABLE IF NOT EXISTS DocumentsBodysHistory (
                                          Id int(11),
                                          Session int(11),
                                          Shift int(11),
                                          Terminal int(11),
                                          NumDocCX int(11),
                                          SaleZoneAreaObjectId int(11),
                                          SerieId int(11),
                                          Number int(11),
                                          OrderNumber int(11),
                                          SessionDate datetime,
                                          CreationUserId int(11),
                                          CreationDate datetime,
                                          CloseUserId int(11),
                                          CloseDate datetime,
                                          SortNumber int(11),
                                          SortLevel int(11),
                                          EntityKeyId varchar(25),
                                          ItemKeyId varchar(25),
                                          ItemGroupId int(11),
                                          ItemDescription varchar(200),
                                          ItemType int(11),
                                          Quantity decimal(18,6),
                                          RetailPrice decimal(18,6),
                                          TaxId int(11),
                                          TaxValue decimal(18,6),
                                          Discount varchar(20),
                                          DiscountValue decimal(18,6),
                                          TotalIncome decimal(18,6),
                                          TotalTaxes decimal(18,6),
                                          TotalDiscounts decimal(18,6),
                                          Total decimal(18,6),
                                          PaymentType int(11),
                                          Deleted tinyint(1),
                                          DeletedDate datetime,
                                          Bar int(11),
                                          DocumentTypeId int(11),
                                          IdShop int(11),
                                          ReasonsCancellation int(11),
                                          Observation varchar(255),
                                          IsOffer int(11),
                                          SortKey int(11),
                                          HoldingTaxValue decimal(18,6),
                                          TotalHoldingTaxes decimal(18,6),
                                          CurrencyId int(11),
                                          CurrencyRate decimal(18,6),
                                          PaymentDivisionDiscount decimal(18,6),
                                          ServiceTaxValue decimal(12,6),
                                          ServiceTaxUserId int(11),
                                          DocumentGuid varchar(50),
                                          Guid varchar(50),
                                          ParentGuid varchar(50),
                                          NetPrice decimal(18,6),
                                          OriginWarehouse int(11),
                                          DestinationWarehouse int(11),
                                          DiscountPercent1 decimal(18,6),
                                          DiscountPercent2 decimal(18,6),
                                          DiscountPercent3 decimal(18,6),
                                          TotalNetAmount decimal(18,6),
                                          TotalTaxAmount decimal(18,6),
                                          TotalAmount decimal(18,6),
                                          TaxPointDate datetime,
                                          HeaderDiscountAmount decimal(18,6),
                                          Commission decimal(18,6),
                                          StockFlow int(11),
                                          StockBehavior int(11),
                                          LastCostPrice decimal(18,6),
                                          AverageCostPrice decimal(18,6),
                                          TaxAmount decimal(18,6),
                                          SecondTaxAmount decimal(18,6),
                                          SecondTaxId int(11),
                                          SecondTaxValue decimal(18,6),
                                          VolumeCount decimal(18,6),
                                          Measure1 decimal(18,6),
                                          Measure2 decimal(18,6),
                                          Measure3 decimal(18,6)
                                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";

            

            // In MySQL, CREATE TABLE commits any open transaction implicitly. The creation
            // statements run before MoveToHistoryTable calls StartTransaction, so the copy
            // transaction is not affected by them. Reading DbType sits inside this try, so a null
            // connection or a failing DbType getter ends in the catch and a false result rather
            // than an exception reaching the caller.
            try
            {
                // DbType 1 selects the definitions with the InnoDB engine clause. Every other
                // value uses the NOCASE definitions.
                if(_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    // Header and line tables are created as separate statements without a
                    // transaction. If the line table fails, the header table may already exist,
                    // and the method still returns false.
                    _currentDb.ExecuteCommand(createDocHistOnlineSQL);
                    // InnoDB is MySQL's transactional storage engine. That is why the later
                    // rollback in MoveToHistoryTable can undo inserts into this table, and the
                    // header table carries the same ENGINE clause. Several declared sizes differ
                    // from the other variant: ItemDescription is varchar(200) here against VARCHAR
                    // (40) there, and DiscountPercent1 to 3 are decimal(18,6) here against DECIMAL
                    // (5, 2) there. A change to one line definition therefore has to be repeated
                    // in the other by hand.
                    _currentDb.ExecuteCommand(createBodyHistOnlineSQL);
                }
                else
                {
                    // Any DbType other than the MySQL value of IniFile.DatabaseType lands here,
                    // including values the code does not name, so these definitions are the
                    // default. COLLATE NOCASE is SQLite collation syntax, and an engine that
                    // rejects it fails this statement, which the catch reports as false. The
                    // DEFAULT clauses in the header definition do not apply to copied rows. The
                    // copy lists every column explicitly, so a NULL in a source row is stored as
                    // NULL, not replaced by the default.
                    _currentDb.ExecuteCommand(createDocHistSQL);
                    // This runs only after the header table statement succeeded. A failure here
                    // returns false with the header table already present, and the next call
                    // simply skips it because of IF NOT EXISTS. Unlike the header definition, this
                    // line definition declares no DEFAULT values, so every column's content comes
                    // from the source row named in the line field list.
                    _currentDb.ExecuteCommand(createBodyHistSQL);
                }

                // True means both statements ran without throwing, whether the tables were created
                // now or already existed, because IF NOT EXISTS treats an existing table as
                // success. It does not confirm that an existing table has the columns the field
                // lists name. A table missing one of them passes here, and the later INSERT fails
                // inside MoveToHistoryTable's transaction, which is rolled back and rethrown.
                return true;
            }
            catch(Exception ex)
            {
                // The log is the only record of why creation failed. The caller receives just
                // false, and MoveToHistoryTable then returns false without attempting the copy or
                // opening a transaction.
                Log.Write(ex);
                // False stands for every exception in the try, from a null connection to an SQL
                // syntax error or a permission problem. A caller cannot tell these apart from the
                // return value and has to consult the log.
                return false;
            }
            
        }


        
    }
}
