/*
 * Loads and stores terminal configuration rows of XConfigTerminals, plus each terminal's
 * per-document defaults in TerminalDocDefaultsConfig, through one DbUniversal handle fixed at
 * construction. Reads build a SELECT, map each row with GetFromDataRow, then fill misc and print
 * settings through a ConfigProvider and doc defaults through GetAllDocDefaultsConfig. Save routes
 * to Insert or Update, which bind the parameters from GetParameters inside a transaction on the
 * shared handle and rewrite the doc defaults, then saves TerminalMisc. Other methods count rows,
 * compute the next Id, check for issued documents, total cloud sync state and flag other terminals
 * to reload.
 */
using Dapper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Exceptions;
using RalnoRa.License;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Holds no cache, so every call queries the database again and two reads of the same Id return
    /// separate TerminalBE objects. The string-keyed Get serves the second interface by parsing the
    /// key to an int and reusing the int path.
    /// </summary>
    public class TerminalProvider : IEntityProvider<TerminalBE>, IEntityProvider<TerminalBE, string>
    {
        /// <summary>
        /// Fills TerminalMisc and ListDocPrintConfig on every read path after the row is mapped,
        /// and saves TerminalMisc at the end of Save; it is not used inside the Insert or Update
        /// transactions.
        /// </summary>
        private readonly ConfigProvider _configProvider;
        /// <summary>
        /// Every query this class builds itself goes through this handle. Its DbType decides the
        /// MySQL-only steps in Delete, Insert and Update, the INSERT form in SaveDocDefaultsConfig,
        /// the CastToInt expressions in GetSelectBaseQuery and the boolean reads in GetFromDataRow.
        /// The two NotifyTerminals methods instead branch on IniFile.DbType.
        /// </summary>
        private readonly DbUniversal _currentDb;
        /// <summary>
        /// Db.CurrentDatabase is read once here, so this instance keeps the handle it got even if
        /// the process-wide current database is later replaced.
        /// </summary>
        public TerminalProvider()
        {
            // Without a context, the provider and its ConfigProvider work on the process-wide
            // current database.
            _currentDb = Db.CurrentDatabase;
            _configProvider = new ConfigProvider();
        }
        /// <summary>
        /// The context is stored without a null check, so the caller must pass a usable handle.
        /// </summary>
        public TerminalProvider(DbUniversal context)
        {
            _currentDb = context;
            // With a context, ConfigProvider shares the same database, so its reads and writes use
            // the same connection and transaction.
            _configProvider = new ConfigProvider(_currentDb);
        }
        /// <summary>
        /// int.TryParse accepts surrounding whitespace and a leading sign, so " 12 " loads terminal
        /// 12, while "T12" or null return null without touching the database.
        /// </summary>
        public TerminalBE Get(string terminalId)
        {
            // An Id that is not numeric gives null instead of throwing; a numeric Id with no row
            // still throws in GetTerminal.
            if (int.TryParse(terminalId, out var res))
            {
                return Get(res);
            }
            return null;
        }
        /// <summary>
        /// Adds no handling of its own, so a missing Id raises the TerminalException from
        /// GetTerminal rather than returning null; Exists tests for a terminal without needing a
        /// catch.
        /// </summary>
        public TerminalBE Get(int terminalId)
        {
            return GetTerminal(terminalId);
        }
        /// <summary>
        /// Checks only for the row, loading none of its columns or related settings, so it costs a
        /// single scalar query.
        /// </summary>
        public bool Exists(int terminalId)
        {
            IDbDataParameter[] cmdParameters = { _currentDb.CreateParameter("@Id", terminalId) };
            // SELECT EXISTS yields 1 or 0 as one scalar, which DbUtil.GetBoolean turns into the
            // result; the Id is bound as @Id rather than written into the text.
            string query = $@"SELECT EXISTS (SELECT 1 FROM XConfigTerminals WHERE Id = @Id)";
            // The result is true only when a row with exactly this Id exists.
            return DbUtil.GetBoolean(_currentDb.ExecuteScalarCommand(query, cmdParameters));
        }
        /// <summary>
        /// Builds the base SELECT with a WHERE on the bound Id, maps the one row, then loads the
        /// related settings, so a single call runs the row query, the ConfigProvider reads and one
        /// doc-defaults query.
        /// </summary>
        public TerminalBE GetTerminal(int terminalId)
        {
            string selectQuery = $@"
                {GetSelectBaseQuery()}
                WHERE Id = @p_id;
            ";
            // The try also covers the ConfigProvider and doc-defaults loads, so their failures are
            // logged here as well before reaching the caller.
            try
            {
                var parameters = new List<DbParameter> { _currentDb.CreateParameter("@p_id", terminalId) };
                DataRow dr = _currentDb.GetDataRow(selectQuery, parameters.ToArray());
                // A missing row is an error, not null: the terminal number in xd.ini must exist in
                // this database.
                if (dr == null)
                    throw new TerminalException("Terminal " + terminalId + " is not configured in this database. Please configure an existing terminal in xd.ini");
                TerminalBE terminal = GetFromDataRow(dr);
                // Misc settings, print settings and doc defaults are loaded after the main row, so
                // they always belong to this terminal's Id.
                _configProvider.Get(terminal.TerminalMisc);
                _configProvider.Get(terminal.ListDocPrintConfig);
                // The dictionary built here replaces any DicDocDefaultsConfig the new TerminalBE
                // started with, and it is keyed by DocId.
                terminal.DicDocDefaultsConfig = GetAllDocDefaultsConfig(terminal.Id);

                return terminal;
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so callers still receive the
                // TerminalException.
                Utils.Log.Write(ex);
                // throw; rethrows the same exception with its original stack trace, so the caller
                // sees the TerminalException type and message unchanged.
                throw;
            }
        }
        /// <summary>
        /// Totals span all terminal rows, not one terminal. A row whose SyncStamp is null while
        /// CloudSyncStamp is set matches neither CASE, because comparisons with NULL are unknown,
        /// so it adds 0 to both counts and Sync plus NotSync can then be less than the row count.
        /// </summary>
        public Tuple<int, int> GetCloudSyncStatus()
        {
            // A row with a null CloudSyncStamp is counted as NotSync. Over an empty table SUM
            // returns NULL, which the checks below turn into 0.
            var dr = _currentDb.GetDataRow(@"select
                    sum(case when SyncStamp = CloudSyncStamp THEN 1 ELSE 0 END) AS Sync,
                    sum(case when SyncStamp != CloudSyncStamp or cloudsyncstamp is null THEN 1 ELSE 0 END) as NotSync
                from xconfigterminals;");
            // A null row gives (0, 0), the same as an empty table. Each sum is read through its
            // text, so whatever numeric type the provider returns for SUM converts the same way,
            // for example 2 becomes "2" and then 2.
            if (dr != null)
            {
                // The result is (synced, not synced). For example, 5 terminals with 2 stamps
                // matching give (2, 3).
                return new Tuple<int, int>(dr.IsNull("Sync") ? 0 : Convert.ToInt32(dr["Sync"].ToString()),
                        dr.IsNull("NotSync") ? 0 : Convert.ToInt32(dr["NotSync"].ToString()));
            }
            return new Tuple<int, int>(0, 0);
        }
        /// <summary>
        /// Returns all terminals in ascending Id order, using the CastToInt fallbacks of the base
        /// query; GetArrayList reads the same table through its own column list and defaults.
        /// </summary>
        public List<TerminalBE> GetAll()
        {
            string selectQuery = $@"
                {GetSelectBaseQuery()}
                Order by Id;
            ";
            DataTable dt = _currentDb.GetDataTable(selectQuery);
            // A null table gives an empty list.
            if (dt == null)
                return new List<TerminalBE>();

            var terminals = new List<TerminalBE>();
            // A table with no rows skips the loop and returns an empty list, the same result as a
            // null table.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                TerminalBE terminal = GetFromDataRow(dr);
                // Each terminal also loads its misc settings, print settings and doc defaults, so
                // every terminal adds further queries.
                _configProvider.Get(terminal.TerminalMisc);
                _configProvider.Get(terminal.ListDocPrintConfig);
                terminal.DicDocDefaultsConfig = GetAllDocDefaultsConfig(terminal.Id);

                terminals.Add(terminal);
            }
            return terminals;
        }
        /// <summary>
        /// Reads only Id, description and shop for each terminal through a data reader and loads no
        /// related settings, so it runs one query however many terminals exist.
        /// </summary>
        public List<TerminalIdentification> GetAllIdentifiers()
        {
            var lstTerminals = new List<TerminalIdentification>();
            // The columns are read by position: 0 is Id, 1 is Description and 2 is IdShop.
            using (var dr = _currentDb.GetDataReader("Select id, description, idShop From XConfigTerminals Order by Id;"))
            {
                // The using block disposes the reader even if a read throws, and rows arrive in Id
                // order, as in GetAll.
                while (dr.Read())
                {
                    // No ifnull is applied here, and the typed getters perform no conversion, so
                    // each of these columns must already hold a value of the matching type.
                    lstTerminals.Add(new TerminalIdentification(dr.GetInt32(0), dr.GetString(1), dr.GetInt32(2)));
                }
            }
            return lstTerminals;
        }
        /// <summary>
        /// Returns true or throws; no path returns false. No transaction is started in this method,
        /// and the same Id removes both the terminal row and its doc defaults.
        /// </summary>
        public bool Delete(TerminalBE terminal)
        {
            var parameters = new DbParameter[1];
            try
            {
                // On MySQL the extension data is removed before the terminal row.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    new ExtendableObjectDataProvider<TerminalBE>(_currentDb).Delete(terminal);
                }
                parameters[0] = _currentDb.CreateParameter("@p_id", terminal.Id);

                // The terminal row and its doc defaults are deleted in one command, so no doc
                // defaults are left behind for a removed Id.
                _currentDb.ExecuteCommand(@"Delete from XConfigTerminals Where Id = @p_id;
                           Delete from TerminalDocDefaultsConfig Where TerminalId = @p_id;", parameters);

                return true;
            }
            catch (Exception ex)
            {
                // Logged once here and then rethrown unchanged to the caller.
                Utils.Log.Write(ex);
                throw;
            }
        }
        /// <summary>
        /// isNew comes from the caller and is not checked against the table, so Exists or GetNextId
        /// is how a caller decides it. An Update for an Id with no row changes no terminal row, yet
        /// it still clears and reinserts doc defaults and returns true. The method returns true or
        /// throws.
        /// </summary>
        public bool Save(TerminalBE Entity, bool isNew)
        {
            try
            {
                if (isNew)
                {
                    Insert(Entity);
                }
                else
                {
                    Update(Entity);
                }
                // TerminalMisc is saved only after Insert or Update has committed, outside their
                // transaction. If this call fails, the terminal row stays saved.
                if (Entity.TerminalMisc != null)
                    _configProvider.Save(Entity.TerminalMisc);

                return true;
            }
            catch (Exception ex)
            {
                // Errors from Insert, Update or the TerminalMisc save are logged here; those from
                // Insert or Update have already been rolled back by then.
                Utils.Log.Write(ex);
                throw;
            }
        }
        /// <summary>
        /// Writes the row under the Id the entity already carries, so the caller must supply a free
        /// Id, for example one from GetNextId.
        /// </summary>
        private void Insert(TerminalBE terminal)
        {
            try
            {
                // The parameters are built before StartTransaction and include a SyncStamp of the
                // current local time, so each save marks the row as changed.
                var parameters = GetParameters(terminal);

                // From here until CommitTransaction every command runs on this same handle, which
                // is why the extension provider is given _currentDb and SaveDocDefaultsConfig uses
                // it too.
                _currentDb.StartTransaction();
                // On MySQL the extension data is saved first, inside the same transaction, so a
                // failure in the main insert rolls both back.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    new ExtendableObjectDataProvider<TerminalBE>(_currentDb).Save(terminal, false);
                }
                // The column list and the value list are matched by position; add or remove a
                // column in both lists and in GetParameters together.
                _currentDb.ExecuteCommand(@"Insert into XConfigTerminals(
                    Id, Description, Shift, DefaultObjectId, DefaultUserId, InitialPage, HasX64Device, PrintSystemTimerTick, NumDocCX,
                    DrawerPort, 
                    DisplayPort, DrawerDriver, DisplayDriver, BackupPath,TradeBalancePort,TradeBalanceDriver,ExternalExe,PrintOnline,DirectBarcode,
                    BoardType,KeyboardOnly, 
                    InitialDisplayMessage, FinalDisplayMessage, DisplayTimout,DefaultDocumentTypeId, DefaultSerieId, RequestBarNumber,
                    DspLicenceMsg, CloseMessages, 
                    UnlimitedNumberTables, IdShop, CardSystem, DefaultBar, BlindClose, CxMargin, CxTries, CxRemainingTries, BlockCashier,
                    ShowConsumption, 
                    ReasonsCancellation, StartWithTables, ShowCustomerBoard, ShowFacObs, OrdersById, ScannerPort, PriceIncome, DisplayMessage,
                    OnlineVat, HideBCInput, AskNumberPersons, DefaultCurrency, CloseAccountEmailSubject, CloseAccountEmailBody, 
                    SyncStamp, AutoTableRefresh, DocumentSortMode, ShowTableTime, RequestVatOnAccount, SkipWelcome, CheckDocumentReference, VideoPort,
                    FamixInitialGroupId, ReadNumberOnly, GridTextSize, GridCellHeight, BackupSchedule, AutoRecalculateDocument, ShowLastSaleInformation,
                    DefaultWarehouseId, SaveCustomerOnTables, AltBarcodeMode, RecalculateOnTransfer, SubtotalMaintainsBoard, SatFiscalBr, FontSizePizzaItems,
                    DefaultAccountId, OfflineSerieId, OfflineDefaultAccountId 
                )
                values
                (
                    @p_id, @p_description, @p_shift, @p_defaultObjectId, @p_defaultUserId, @p_initialPage, @p_hasX64Device, 
                    @p_printSystemTimerTick, @p_numDocCX, @p_drawerPort, @p_displayPort, @p_drawerDriver, @p_displayDriver, @p_backupPath, 
                    @p_tradeBalancePort, @p_tradeBalanceDriver, @p_externalExe,@p_printOnline, @p_directBarcode, @p_boardType,@p_keyboardonly, 
                    @p_initialDisplayMessage, @p_finalDisplayMessage, @p_displayTimout, @p_defaultDocumentTypeId, @p_defaultSerieId, @p_requestBarNumber, 
                    @p_dspLicenceMsg, @p_closeMessages, @p_unlimitedNumberTables, @p_idShop, @p_cardSystem, @p_defaultBar, 
                    @p_blindClose, @p_cxMargin, @p_cxTries, @p_cxRemainingTries, @p_blockCashier, @p_showConsumption, @p_reasonsCancellation, @p_startWithTables, @p_showCustomerBoard, 
                    @p_showFacObs, @p_ordersById, @p_scannerPort, @p_priceIncome, @p_displayMessage, @p_onlineVat, @p_hideBCInput, @p_askNumberPersons, @p_defaultCurrency,
                    @p_closeAccountEmailSubject, @p_closeAccountEmailBody,  
                    @p_syncStamp, @p_autoTableRefresh, @p_documentSortMode, @p_showTableTime, @p_requestVatOnAccount, @p_skipWelcome, @p_checkDocumentReference, @p_videoPort,
                    @p_famixInitialGroupId, @p_readNumberOnly, @p_gridTextSize, @p_gridCellHeight, @p_backupSchedule, @p_autoRecalculateDocument, @p_showLastSaleInformation,
                    @p_defaultWarehouseId, @p_saveCustomerOnTables, @p_altBarcodeMode, @p_recalculateOnTransfer, @p_subtotalMaintainsBoard, @p_satFiscalBr, @p_fontSizePizzaItems,
                    @p_defaultAccountId, @p_offlineSerieId, @p_offlineDefaultAccountId 
                );", parameters.ToArray());
                // The doc defaults are written with terminalId left at 0, so each row takes the
                // TerminalId stored in its own DocDefaultsConfig entry.
                SaveDocDefaultsConfig(terminal.DicDocDefaultsConfig);
                // Commit covers the terminal row, the extension data and the doc defaults; a throw
                // anywhere before this rolls all of them back.
                _currentDb.CommitTransaction();
            }
            catch (Exception)
            {
                // The rollback runs for any exception raised inside the try, then throw; passes
                // the original exception on to Save, which logs it before rethrowing.
                _currentDb.RollbackTransaction();
                throw;
            }
        }
        /// <summary>
        /// Binds the same parameter list as Insert, but Id appears only in the WHERE clause, so the
        /// Id of an existing terminal cannot be changed through Save.
        /// </summary>
        private void Update(TerminalBE terminal)
        {
            try
            {
                var parameters = GetParameters(terminal);
                // As in Insert, the row update, the extension data and the doc-defaults rewrite
                // all share this one transaction.
                _currentDb.StartTransaction();
                // The extension data is saved before the row update, in the same order as in
                // Insert.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    new ExtendableObjectDataProvider<TerminalBE>(_currentDb).Save(terminal, false);
                }
                // Every column except Id is overwritten with the entity's values, so any value the
                // entity did not load, such as a column GetArrayList does not select, is replaced
                // by the TerminalBE default held in the entity.
                _currentDb.ExecuteCommand(
                    @"Update XConfigTerminals
                    Set 
                        Description = @p_description, Shift = @p_shift, DefaultObjectId = @p_defaultObjectId, DefaultUserId = @p_defaultUserId,
                        InitialPage = @p_initialPage, HasX64Device = @p_hasX64Device, PrintSystemTimerTick = @p_printSystemTimerTick, 
                        NumDocCX = @p_numDocCX, DrawerPort = @p_drawerPort, DisplayPort = @p_displayPort, DrawerDriver = @p_drawerDriver, 
                        DisplayDriver = @p_displayDriver, BackupPath = @p_backupPath, TradeBalancePort = @p_tradeBalancePort, TradeBalanceDriver = @p_tradeBalanceDriver, 
                        ExternalExe = @p_externalExe, PrintOnline = @p_printOnline, DirectBarcode = @p_directBarcode, BoardType = @p_boardType, KeyboardOnly = @p_keyboardonly, 
                        InitialDisplayMessage = @p_initialDisplayMessage, FinalDisplayMessage = @p_finalDisplayMessage, DisplayTimout = @p_displayTimout, 
                        DefaultDocumentTypeId = @p_defaultDocumentTypeId, DefaultSerieId = @p_defaultSerieId, RequestBarNumber = @p_requestBarNumber, DspLicenceMsg= @p_dspLicenceMsg, 
                        CloseMessages = @p_closeMessages, UnlimitedNumberTables = @p_unlimitedNumberTables, IdShop = @p_idShop, 
                        CardSystem = @p_cardSystem, DefaultBar = @p_defaultBar, BlindClose = @p_blindClose, CxMargin = @p_cxMargin, CxTries = @p_cxTries, CxRemainingTries = @p_cxRemainingTries, BlockCashier = @p_blockCashier, 
                        ShowConsumption = @p_showConsumption, ReasonsCancellation = @p_reasonsCancellation, StartWithTables = @p_startWithTables, ShowCustomerBoard = @p_showCustomerBoard, ShowFacObs = @p_showFacObs, 
                        OrdersById = @p_ordersById, ScannerPort = @p_scannerPort, PriceIncome = @p_priceIncome, DisplayMessage = @p_displayMessage, OnlineVat = @p_onlineVat, HideBCInput = @p_hideBCInput, AskNumberPersons = @p_askNumberPersons, 
                        DefaultCurrency = @p_defaultCurrency, CloseAccountEmailSubject = @p_closeAccountEmailSubject, CloseAccountEmailBody = @p_closeAccountEmailBody , 
                        SyncStamp = @p_syncStamp, AutoTableRefresh = @p_autoTableRefresh, DocumentSortMode = @p_documentSortMode, ShowTableTime = @p_showTableTime, RequestVatOnAccount = @p_requestVatOnAccount, SkipWelcome = @p_skipWelcome, CheckDocumentReference = @p_checkDocumentReference, 
                        VideoPort = @p_videoPort, FamixInitialGroupid = @p_famixInitialGroupId, ReadNumberOnly = @p_readNumberOnly, GridTextSize = @p_gridTextSize, GridCellHeight = @p_gridCellHeight, BackupSchedule = @p_backupSchedule, 
                        AutoRecalculateDocument = @p_autoRecalculateDocument, ShowLastSaleInformation = @p_showLastSaleInformation, DefaultWarehouseId = @p_defaultWarehouseId, 
                        SaveCustomerOnTables = @p_saveCustomerOnTables, AltBarcodeMode = @p_altBarcodeMode, RecalculateOnTransfer = @p_recalculateOnTransfer, SubtotalMaintainsBoard = @p_subtotalMaintainsBoard, SatFiscalBr = @p_satFiscalBr, FontSizePizzaItems = @p_fontSizePizzaItems, 
                        DefaultAccountId = @p_defaultAccountId, OfflineSerieId = @p_offlineSerieId, OfflineDefaultAccountId = @p_offlineDefaultAccountId 
                    Where 
                        Id = @p_id;"
                    , parameters.ToArray());

                // The doc defaults are replaced as a whole: all rows for the terminal are deleted,
                // then the current dictionary is inserted. An empty or null dictionary leaves the
                // terminal with no doc defaults.
                DeleteDocDefaultsConfig(terminal.Id);
                // No terminalId argument is passed, so each entry must already carry this
                // terminal's Id. Dictionaries from GetAllDocDefaultsConfig do, but an entry whose
                // TerminalId is 2 is inserted under terminal 2 even while terminal 5 is being
                // updated.
                SaveDocDefaultsConfig(terminal.DicDocDefaultsConfig);
                // The delete and the re-insert commit together, so a failed insert restores the
                // previous doc defaults.
                _currentDb.CommitTransaction();
            }
            catch (Exception)
            {
                // Rolls back the row update, the doc-defaults delete and any inserted doc defaults
                // together before rethrowing.
                _currentDb.RollbackTransaction();
                throw;
            }
        }
        /// <summary>
        /// Returns an untyped ArrayList whose items are TerminalBE, ordered by Id; both
        /// NotifyTerminals methods use it to walk every terminal.
        /// </summary>
        public ArrayList GetArrayList()
        {
            // Same Fogo rule for DirectBarcode as in GetSelectBaseQuery. The ifnull defaults in
            // this query are not all the same as those of the base query; for example,
            // GridTextSize falls back to 0 here and to 1 there.
            var defdescr = XDLicence.XDProgram == XDProg.Fogo ? 1 : 0;
            // StartWithTables, SkipWelcome, BackupSchedule and ShowLastSaleInformation
            // are not selected here. Terminals read through this method get those values from the
            // TerminalBE defaults, not from the stored row.
            DataTable dt = _currentDb.GetDataTable(@"select Id,
                        Description,ifnull(Shift,0) as Shift,
                        ifnull(DefaultObjectId,0) as DefaultObjectId,
                        ifnull(DefaultUserId,0) as DefaultUserId,
                        ifnull(InitialPage,0) as InitialPage,
                        ifnull(HasX64Device,0) as HasX64Device,
                        ifnull(PrintSystemTimerTick,2000) as PrintSystemTimerTick,
                        ifnull(NumDocCX,1) as NumDocCX,
                        ifnull(DrawerPort,'') as DrawerPort,
                        ifnull(DrawerDriver,0) as DrawerDriver,
                        ifnull(DisplayPort,'') as DisplayPort,
                        ifnull(DisplayDriver,0) as DisplayDriver,
                        ifnull(BackupPath,'') as BackupPath,
                        ifnull(TradeBalancePort,'') as TradeBalancePort,
                        ifnull(TradeBalanceDriver,0) as TradeBalanceDriver,
                        ifnull(ExternalExe,'') as ExternalExe,     
                        ifnull(PrintOnline,1) as PrintOnline,                   
                        ifnull(DirectBarcode," + defdescr + @") as DirectBarcode,
                        ifnull(BoardType,'') as BoardType,
                        ifnull(KeyboardOnly,0) as KeyboardOnly,
                        ifnull(InitialDisplayMessage, '') as InitialDisplayMessage,
                        ifnull(FinalDisplayMessage, '') as FinalDisplayMessage,
                        ifnull(DisplayTimout, 10000) as DisplayTimout,
                        ifnull(DefaultDocumentTypeId,1) as DefaultDocumentTypeId,
                        ifnull(DefaultSerieId,1) as DefaultSerieId,
                        ifnull(RequestBarNumber,0) as RequestBarNumber, 
                        ifnull(DspLicenceMsg,0) as DspLicenceMsg, 
                        ifnull(CloseMessages, 0) as CloseMessages, 
                        ifnull(UnlimitedNumberTables, 0) as UnlimitedNumberTables,
                        ifnull(IdShop,1) as IdShop, 
                        ifnull(DefaultBar,0) as DefaultBar, 
                        ifnull(CardSystem,0) as CardSystem, 
                        ifnull(BlindClose,0) as BlindClose, 
                        ifnull(CxMargin,0) as CxMargin,
                        ifnull(CxTries,3) as CxTries,
                        ifnull(CxRemainingTries,3) as CxRemainingTries,
                        ifnull(BlockCashier,0) as BlockCashier, 
                        ifnull(ShowConsumption, 0) as ShowConsumption, 
                        ifnull(ReasonsCancellation, 0) as ReasonsCancellation, 
                        ifnull(ShowCustomerBoard, 0) as ShowCustomerBoard,
                        ifnull(ShowFacObs,0) as ShowFacObs, 
                        ifnull(OrdersById,0) as OrdersById,ScannerPort,
                        ifnull(PriceIncome, 0) as PriceIncome,DisplayMessage,
                        ifnull(OnlineVat, 0) as OnlineVat,ifnull(HideBCInput, 0) as HideBCInput,
                        ifnull(AskNumberPersons, 0) as AskNumberPersons,
                        ifnull(DefaultCurrency, 1) as DefaultCurrency,
                        CloseAccountEmailSubject, CloseAccountEmailBody,
                        ifnull(AutoTableRefresh,0) as AutoTableRefresh,ifnull(DocumentSortMode,0) as DocumentSortMode,ifnull(ShowTableTime,0) as ShowTableTime,
                        ifnull(RequestVatOnAccount,0) as RequestVatOnAccount,ifnull(CheckDocumentReference,0) as CheckDocumentReference,
                        VideoPort, ifnull(FamixInitialGroupId,-1) as FamixInitialGroupId, 
                        ifnull(ReadNumberOnly,0) as ReadNumberOnly, ifnull(AutoRecalculateDocument,0) as AutoRecalculateDocument,
                        ifnull(GridTextSize,0) as GridTextSize,ifnull(GridCellHeight,0) as GridCellHeight, 
                        ifnull(DefaultWarehouseId,0) as DefaultWarehouseId, SaveCustomerOnTables, AltBarcodeMode,
                        RecalculateOnTransfer, SubtotalMaintainsBoard, SatFiscalBr, FontSizePizzaItems,
                        DefaultAccountId, ifnull(OfflineSerieId,0) as OfflineSerieId, OfflineDefaultAccountId from XConfigTerminals
                        Order by Id;");
            // A null table gives an empty ArrayList instead of null, so callers can loop over the
            // result without a check.
            if (dt == null)
                return new ArrayList();

            var terminals = new ArrayList();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                TerminalBE terminal = GetFromDataRow(dt.Rows[i]);
                // Related settings load exactly as in GetAll, so the returned terminals differ
                // only through the column list and its defaults.
                _configProvider.Get(terminal.TerminalMisc);
                _configProvider.Get(terminal.ListDocPrintConfig);
                terminal.DicDocDefaultsConfig = GetAllDocDefaultsConfig(terminal.Id);

                terminals.Add(terminal);
            }
            return terminals;
        }
        /// <summary>
        /// COUNT(Id) counts rows with a non-null Id, and its text is parsed, so three rows give "3"
        /// and then 3. CountTotalTerminalsInstalled gives the same count through count(*) but
        /// reports failure as -1.
        /// </summary>
        public int VerifyRecords()
        {
            try
            {
                DataTable TerminalsTable = _currentDb.GetDataTable("SELECT COUNT(Id) as QNT FROM XConfigTerminals;");
                // Returns 0 when the table is null or the query fails, the same as when no
                // terminals exist.
                if (TerminalsTable != null)
                    return int.Parse(TerminalsTable.Rows[0]["QNT"].ToString());
                return 0;
            }
            catch (Exception pe)
            {
                Log.Write(pe);
                return 0;
            }
        }
        /// <summary>
        /// count(*) counts every row, whereas VerifyRecords uses COUNT(Id), which skips rows with a
        /// null Id.
        /// </summary>
        public int CountTotalTerminalsInstalled()
        {
            try
            {
                string sql = "select count(*) as Counter from XConfigTerminals;";
                // If GetDataTable returns null, reading Rows throws a NullReferenceException,
                // which the catch below turns into -1.
                return Convert.ToInt32(_currentDb.GetDataTable(sql).Rows[0][0].ToString());
            }
            catch (Exception ex)
            {
                // -1 means the count failed. VerifyRecords returns 0 on failure instead, so the
                // two cannot be told apart from an empty table in the same way.
                Log.Write(ex);
                return -1;
            }
        }
        /// <summary>
        /// The value reflects the rows at the moment of the query and is not reserved in the table.
        /// </summary>
        public int GetNextId()
        {
            try
            {
                // The next free number is the highest Id plus one, not the first gap. An empty
                // table gives 1, and Ids 1, 2 and 5 give 6.
                string sql = "SELECT ifnull(max(Id),0)+1 as 'Id' FROM xconfigterminals;";
                // Rows[0][0] holds the one computed value; reading it through ToString lets
                // Convert.ToInt32 accept whatever numeric type the provider returns. A null table
                // makes the Rows access throw, which gives -1.
                return Convert.ToInt32(_currentDb.GetDataTable(sql).Rows[0][0].ToString());
            }
            catch (Exception ex)
            {
                // -1 signals failure; check for it before using the value as an Id.
                Log.Write(ex);
                return -1;
            }
        }
        /// <summary>
        /// Both arguments are ints and are written into the SQL text as numbers. For terminal 2 and
        /// object 7, if only terminal 4 has DefaultObjectId 7, the result is 4. An objectId of 0
        /// matches every other terminal whose stored DefaultObjectId is 0.
        /// </summary>
        public int VerifyDefaultObjectId(int terminal, int objectId)
        {
            // 0 means no other terminal uses this object as its default; otherwise it returns the
            // Id of the first such terminal found.
            var res = 0;
            // The terminal itself is excluded, so re-saving its own default does not report a
            // conflict.
            var sql = "select Id from XConfigTerminals where DefaultObjectId = " + objectId + " and Id <> " + terminal + ";";
            var dt = _currentDb.GetDataTable(sql);
            // With a null table, dt?.Rows.Count is null and the comparison is false, so res stays
            // 0, as for an empty result. With several matches there is no ORDER BY, so the Id
            // returned is whichever row the database lists first.
            if (dt?.Rows.Count > 0)
                res = Convert.ToInt32(dt.Rows[0][0].ToString());
            return res;
        }
        /// <summary>
        /// Marks every other terminal with the update_lockedcards flag, as a timestamp file per
        /// terminal on SQLite or as a TerminalSyncBE row on MySQL. Errors while reading the
        /// terminal list or flagging one terminal are logged instead of thrown.
        /// </summary>
        public void NotifyTerminals_LockedCards()
        {
            ArrayList terminals;
            try
            {
                // If the terminal list cannot be read, the error is logged and nobody is notified,
                // rather than throwing.
                terminals = GetArrayList();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                terminals = new ArrayList();
            }

            // One TerminalSyncProvider is created for MySQL and reused for every terminal in the
            // loop; for other database types it stays null.
            TerminalSyncProvider tsp = null;
            if (IniFile.DbType == (int)IniFile.DatabaseType.MySQL)
                tsp = new TerminalSyncProvider();

            // Only other terminals are flagged; the current terminal, from IniFile.Terminal, is
            // skipped.
            foreach (TerminalBE termTmp in terminals)
            {
                if (termTmp.Id != IniFile.Terminal)
                {
                    try
                    {
                        // On BackOffice a file named "<id>_lockedcards.xd" is written in the
                        // server database folder, holding the current time.
                        if (IniFile.DbType == (int)IniFile.DatabaseType.SQLite)
                        {
                            // The path is plain concatenation, so PathServerDatabase must end with
                            // a directory separator; for terminal 3 the file name is
                            // "3_lockedcards.xd". This StreamWriter constructor replaces an
                            // existing file, so the file holds only the latest time, written in
                            // the current culture's date format.
                            var swNotifyLocks = new StreamWriter(Constant.PathServerDatabase + termTmp.Id + "_lockedcards.xd");
                            swNotifyLocks.WriteLine(DateTime.Now.ToString());
                            swNotifyLocks.Close();
                        }
                        else if (tsp?.Get(termTmp.Id, "update_lockedcards") == null)
                        {
                            // A row is added only when Get finds no update_lockedcards flag for
                            // that terminal, so repeated calls leave one pending row per terminal
                            // rather than adding more.
                            tsp.Save(new TerminalSyncBE { Terminal = termTmp.Id, Flag = "update_lockedcards" }, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure for one terminal is logged and the loop continues with the
                        // remaining terminals.
                        Log.Write(ex);
                        continue;
                    }
                }
            }
        }
        /// <summary>
        /// Follows the same steps as NotifyTerminals_LockedCards; only the file suffix "_config.xd"
        /// and the flag text "update_config" differ.
        /// </summary>
        public void NotifyTerminals_Configuration()
        {
            ArrayList terminals;
            try
            {
                terminals = GetArrayList();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                terminals = new ArrayList();
            }

            TerminalSyncProvider tsp = null;
            if (IniFile.DbType == (int)IniFile.DatabaseType.MySQL)
                tsp = new TerminalSyncProvider();

            // Every terminal except the current one is flagged to reload its settings.
            foreach (TerminalBE termTmp in terminals)
            {
                if (termTmp.Id != IniFile.Terminal)
                {
                    try
                    {
                        // On BackOffice the flag is a file named "<id>_config.xd" holding the
                        // current time.
                        if (IniFile.DbType == (int)IniFile.DatabaseType.SQLite)
                        {
                            // As with the locked-cards file, the file is replaced on each call
                            // rather than appended to; terminal 3, for example, gets
                            // "3_config.xd".
                            var swConfig = new StreamWriter(Constant.PathServerDatabase + termTmp.Id + "_config.xd");
                            swConfig.WriteLine(DateTime.Now.ToString());
                            swConfig.Close();
                        }
                        else if (tsp?.Get(termTmp.Id, "update_config") == null)
                        {
                            // Inserted only when no update_config row is already pending for that
                            // terminal.
                            tsp.Save(new TerminalSyncBE { Terminal = termTmp.Id, Flag = "update_config" }, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        continue;
                    }
                }
            }
        }
        /// <summary>
        /// Resolves this machine's own host name through DNS, so the result depends on local name
        /// resolution, not on a query of the network adapters.
        /// </summary>
        public string GetMyIP()
        {
            try
            {
                string myIP = "?";
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                // Only IPv4 addresses are considered. With several, the last one listed is
                // returned; with none, "?" is returned.
                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        myIP = ip.ToString();
                    }
                }
                return myIP;
            }
            catch
            {
                // Any failure returns an empty string, which callers can tell apart from "?",
                // meaning no IPv4 address was found.
                return "";
            }
        }
        private List<DbParameter> GetParameters(TerminalBE terminal)
        {
            // KeyboardOnly and RequestBarNumber are bound as the strings "1" and "0", while the
            // other flags are bound as bool. CardSystem is stored true only when the program is
            // StockControl or XDCon and the entity's flag is set, the same rule GetFromDataRow
            // applies on read. SyncStamp is always the current local time, never a value from the
            // entity, and the Bar property is bound as @p_defaultBar.
            return new List<DbParameter>
            {
                _currentDb.CreateParameter("@p_id", terminal.Id),
                _currentDb.CreateParameter("@p_description", terminal.Description),
                _currentDb.CreateParameter("@p_shift", terminal.Shift),
                _currentDb.CreateParameter("@p_defaultObjectId", terminal.DefaultObjectId),
                _currentDb.CreateParameter("@p_defaultUserId", terminal.DefaultUserId),
                _currentDb.CreateParameter("@p_initialPage", terminal.InitialPage),
                _currentDb.CreateParameter("@p_hasX64Device", terminal.HasX64Device),
                _currentDb.CreateParameter("@p_printSystemTimerTick", terminal.PrintSystemTimerTick),
                _currentDb.CreateParameter("@p_numDocCX", terminal.NumDocCX),
                _currentDb.CreateParameter("@p_drawerPort", terminal.DrawerPort),
                _currentDb.CreateParameter("@p_displayPort", terminal.DisplayPort),
                _currentDb.CreateParameter("@p_drawerDriver", terminal.DrawerDriver),
                _currentDb.CreateParameter("@p_displayDriver", terminal.DisplayDriver),
                _currentDb.CreateParameter("@p_backupPath", terminal.BackupPath),
                _currentDb.CreateParameter("@p_tradeBalancePort", terminal.TradeBalancePort),
                _currentDb.CreateParameter("@p_tradeBalanceDriver", terminal.TradeBalanceDriver),
                _currentDb.CreateParameter("@p_externalExe", terminal.ExternalExe),
                _currentDb.CreateParameter("@p_printOnline", terminal.PrintOnline),
                _currentDb.CreateParameter("@p_directBarcode", terminal.DirectBarcode),
                _currentDb.CreateParameter("@p_boardType", terminal.BoardType),
                _currentDb.CreateParameter("@p_keyboardonly", terminal.KeyboardOnly ? "1" : "0"),
                _currentDb.CreateParameter("@p_initialDisplayMessage", terminal.InitialDisplayMessage),
                _currentDb.CreateParameter("@p_finalDisplayMessage", terminal.FinalDisplayMessage),
                _currentDb.CreateParameter("@p_displayTimout", terminal.DisplayTimout),
                _currentDb.CreateParameter("@p_defaultDocumentTypeId", terminal.DefaultDocumentTypeId),
                _currentDb.CreateParameter("@p_defaultSerieId", terminal.DefaultSerieId),
                _currentDb.CreateParameter("@p_requestBarNumber", terminal.RequestBarNumber ? "1" : "0"),
                _currentDb.CreateParameter("@p_dspLicenceMsg", terminal.DspLicenceMsg),
                _currentDb.CreateParameter("@p_closeMessages", terminal.CloseMessages),
                _currentDb.CreateParameter("@p_unlimitedNumberTables", terminal.UnlimitedNumberTables),
                _currentDb.CreateParameter("@p_cardSystem", (XDLicence.XDProgram == XDProg.StockControl || XDLicence.XDProgram == XDProg.XDCon) && terminal.CardSystem),
                _currentDb.CreateParameter("@p_idShop", terminal.IdShop),
                _currentDb.CreateParameter("@p_defaultBar", terminal.Bar),
                _currentDb.CreateParameter("@p_blindClose", terminal.BlindClose),
                _currentDb.CreateParameter("@p_cxMargin", terminal.CxMargin),
                _currentDb.CreateParameter("@p_cxTries", terminal.CxTries),
                _currentDb.CreateParameter("@p_cxRemainingTries", terminal.CxRemainingTries),
                _currentDb.CreateParameter("@p_blockCashier", terminal.BlockCashier),
                _currentDb.CreateParameter("@p_showConsumption", terminal.ShowConsumption),
                _currentDb.CreateParameter("@p_reasonsCancellation", terminal.ReasonsCancellation),
                _currentDb.CreateParameter("@p_startWithTables", terminal.StartWithTables),
                _currentDb.CreateParameter("@p_showCustomerBoard", terminal.ShowCustomerBoard),
                _currentDb.CreateParameter("@p_showFacObs", terminal.ShowFacObs),
                _currentDb.CreateParameter("@p_ordersById", terminal.OrdersById),
                _currentDb.CreateParameter("@p_scannerPort", terminal.ScannerPort),
                _currentDb.CreateParameter("@p_priceIncome", terminal.PriceIncome),
                _currentDb.CreateParameter("@p_displayMessage", terminal.DisplayMessage),
                _currentDb.CreateParameter("@p_onlineVat", terminal.OnlineVat),
                _currentDb.CreateParameter("@p_hideBCInput", terminal.HideBCInput),
                _currentDb.CreateParameter("@p_askNumberPersons", terminal.AskNumberPersons),
                _currentDb.CreateParameter("@p_defaultCurrency", terminal.DefaultCurrency),
                _currentDb.CreateParameter("@p_closeAccountEmailSubject", terminal.CloseAccountEmailSubject),
                _currentDb.CreateParameter("@p_closeAccountEmailBody", terminal.CloseAccountEmailBody),
                _currentDb.CreateParameter("@p_syncStamp", DateTime.Now),
                _currentDb.CreateParameter("@p_autoTableRefresh", terminal.AutoTableRefresh),
                _currentDb.CreateParameter("@p_documentSortMode", terminal.DocumentSortMode),
                _currentDb.CreateParameter("@p_showTableTime", terminal.ShowTableTime),
                _currentDb.CreateParameter("@p_requestVatOnAccount", terminal.RequestVatOnAccount),
                _currentDb.CreateParameter("@p_skipWelcome", terminal.SkipWelcome),
                _currentDb.CreateParameter("@p_checkDocumentReference", terminal.CheckDocumentReference),
                _currentDb.CreateParameter("@p_videoPort", terminal.VideoPort),
                _currentDb.CreateParameter("@p_famixInitialGroupid", terminal.FamixInitialGroupId),
                _currentDb.CreateParameter("@p_readNumberOnly", terminal.ReadNumberOnly),
                _currentDb.CreateParameter("@p_gridTextSize", terminal.GridTextSize),
                _currentDb.CreateParameter("@p_gridCellHeight", terminal.GridCellHeight),
                _currentDb.CreateParameter("@p_backupSchedule", terminal.BackupSchedule),
                _currentDb.CreateParameter("@p_autoRecalculateDocument", terminal.AutoRecalculateDocument),
                _currentDb.CreateParameter("@p_showLastSaleInformation", terminal.ShowLastSaleInformation),
                _currentDb.CreateParameter("@p_defaultWarehouseId", terminal.DefaultWarehouseId),
                _currentDb.CreateParameter("@p_saveCustomerOnTables", terminal.SaveCustomerOnTables),
                _currentDb.CreateParameter("@p_altBarcodeMode", terminal.AltBarcodeMode),
                _currentDb.CreateParameter("@p_recalculateOnTransfer", terminal.RecalculateOnTransfer),
                _currentDb.CreateParameter("@p_subtotalMaintainsBoard", terminal.SubtotalMaintainsBoard),
                _currentDb.CreateParameter("@p_satFiscalBr", terminal.SatFiscalBr),
                _currentDb.CreateParameter("@p_fontSizePizzaItems", terminal.FontSizePizzaItems),
                _currentDb.CreateParameter("@p_defaultAccountId", terminal.DefaultAccountId),
                _currentDb.CreateParameter("@p_offlineSerieId", terminal.OfflineSerieId),
                _currentDb.CreateParameter("@p_offlineDefaultAccountId", terminal.OfflineDefaultAccountId)
            };
        }
        /// <summary>
        /// Maps one row into a new TerminalBE in two passes. Columns in the object initializer are
        /// read with the DataRow indexer, which throws ArgumentException for a missing column, so
        /// every query feeding this method must select them; the GetValueOrFallback calls that
        /// follow read the remaining columns.
        /// </summary>
        private TerminalBE GetFromDataRow(DataRow dr)
        {
            // Id is read through its text, so any integer type the provider returns converts the
            // same way. VideoPort uses ToString, so a null column becomes an empty string rather
            // than null. SaveCustomerOnTables is forced true under the Fogo program whatever the
            // column holds, and CardSystem is forced false unless the program is StockControl or
            // XDCon.
            var ent = new TerminalBE
            {
                Id = Convert.ToInt32(dr["Id"].ToString()),

                PrintOnline = DbUtil.GetBoolean(_currentDb.DbType, dr["PrintOnline"]),
                DirectBarcode = DbUtil.GetBoolean(_currentDb.DbType, dr["DirectBarcode"]),
                AltBarcodeMode = DbUtil.GetBoolean(_currentDb.DbType, dr["AltBarcodeMode"]),
                KeyboardOnly = DbUtil.GetBoolean(_currentDb.DbType, dr["KeyboardOnly"]),
                RequestBarNumber = DbUtil.GetBoolean(_currentDb.DbType, dr["RequestBarNumber"]),
                DspLicenceMsg = DbUtil.GetBoolean(_currentDb.DbType, dr["DspLicenceMsg"]),
                CloseMessages = DbUtil.GetBoolean(_currentDb.DbType, dr["CloseMessages"]),
                UnlimitedNumberTables = DbUtil.GetBoolean(_currentDb.DbType, dr["UnlimitedNumberTables"]),
                BlindClose = DbUtil.GetBoolean(_currentDb.DbType, dr["BlindClose"]),
                CxMargin = StringUtils.StringToDouble(dr["CxMargin"].ToString()),
                BlockCashier = DbUtil.GetBoolean(_currentDb.DbType, dr["BlockCashier"]),
                ShowConsumption = DbUtil.GetBoolean(_currentDb.DbType, dr["ShowConsumption"]),
                ReasonsCancellation = DbUtil.GetBoolean(_currentDb.DbType, dr["ReasonsCancellation"]),
                ShowCustomerBoard = DbUtil.GetBoolean(_currentDb.DbType, dr["ShowCustomerBoard"]),
                ShowFacObs = DbUtil.GetBoolean(_currentDb.DbType, dr["ShowFacObs"]),
                OrdersById = DbUtil.GetBoolean(_currentDb.DbType, dr["OrdersById"]),
                PriceIncome = DbUtil.GetBoolean(_currentDb.DbType, dr["PriceIncome"]),
                OnlineVat = DbUtil.GetBoolean(_currentDb.DbType, dr["OnlineVat"]),
                HideBCInput = DbUtil.GetBoolean(_currentDb.DbType, dr["HideBCInput"]),
                AskNumberPersons = DbUtil.GetBoolean(_currentDb.DbType, dr["AskNumberPersons"]),
                AutoTableRefresh = DbUtil.GetBoolean(_currentDb.DbType, dr["AutoTableRefresh"]),
                RequestVatOnAccount = DbUtil.GetBoolean(_currentDb.DbType, dr["RequestVatOnAccount"]),
                CheckDocumentReference = DbUtil.GetBoolean(_currentDb.DbType, dr["CheckDocumentReference"]),
                VideoPort = dr["VideoPort"].ToString(),
                ReadNumberOnly = DbUtil.GetBoolean(_currentDb.DbType, dr["ReadNumberOnly"]),
                RecalculateOnTransfer = DbUtil.GetBoolean(_currentDb.DbType, dr["RecalculateOnTransfer"]),
                SubtotalMaintainsBoard = DbUtil.GetBoolean(_currentDb.DbType, dr["SubtotalMaintainsBoard"]),
                SatFiscalBr = DbUtil.GetBoolean(_currentDb.DbType, dr["SatFiscalBr"]),
                SaveCustomerOnTables = XDLicence.XDProgram == XDProg.Fogo || DbUtil.GetBoolean(_currentDb.DbType, dr["SaveCustomerOnTables"]),
                CardSystem = (XDLicence.XDProgram == XDProg.StockControl ||
                              XDLicence.XDProgram == XDProg.XDCon) && DbUtil.GetBoolean(_currentDb.DbType, dr["CardSystem"])
            };
            // GetValueOrFallback keeps the TerminalBE default when the column is null or missing.
            // The read paths select different sets of columns, so those defaults matter.
            ent.Description = dr.GetValueOrFallback("Description", ent.Description);
            ent.Shift = dr.GetValueOrFallback("Shift", ent.Shift);
            ent.DefaultObjectId = dr.GetValueOrFallback("DefaultObjectId", ent.DefaultObjectId);
            ent.DefaultUserId = dr.GetValueOrFallback("DefaultUserId", ent.DefaultUserId);
            ent.InitialPage = dr.GetValueOrFallback("InitialPage", ent.InitialPage);
            ent.HasX64Device = dr.GetValueOrFallback("HasX64Device", ent.HasX64Device);
            ent.PrintSystemTimerTick = dr.GetValueOrFallback("PrintSystemTimerTick", ent.PrintSystemTimerTick);
            ent.NumDocCX = dr.GetValueOrFallback("NumDocCX", ent.NumDocCX);
            ent.DrawerPort = dr.GetValueOrFallback("DrawerPort", ent.DrawerPort);
            ent.DisplayPort = dr.GetValueOrFallback("DisplayPort", ent.DisplayPort);
            ent.DrawerDriver = dr.GetValueOrFallback("DrawerDriver", ent.DrawerDriver);
            ent.DisplayDriver = dr.GetValueOrFallback("DisplayDriver", ent.DisplayDriver);
            ent.BackupPath = dr.GetValueOrFallback("BackupPath", ent.BackupPath);
            ent.TradeBalancePort = dr.GetValueOrFallback("TradeBalancePort", ent.TradeBalancePort);
            ent.TradeBalanceDriver = dr.GetValueOrFallback("TradeBalanceDriver", ent.TradeBalanceDriver);
            ent.ExternalExe = dr.GetValueOrFallback("ExternalExe", ent.ExternalExe);
            ent.BoardType = dr.GetValueOrFallback("BoardType", ent.BoardType);
            ent.InitialDisplayMessage = dr.GetValueOrFallback("InitialDisplayMessage", ent.InitialDisplayMessage);
            ent.FinalDisplayMessage = dr.GetValueOrFallback("FinalDisplayMessage", ent.FinalDisplayMessage);
            ent.DisplayTimout = dr.GetValueOrFallback("DisplayTimout", ent.DisplayTimout);
            ent.DefaultDocumentTypeId = dr.GetValueOrFallback("DefaultDocumentTypeId", ent.DefaultDocumentTypeId);
            ent.DefaultSerieId = dr.GetValueOrFallback("DefaultSerieId", ent.DefaultSerieId);
            ent.IdShop = dr.GetValueOrFallback("IdShop", ent.IdShop);
            // The column is DefaultBar but the property is Bar, matching the @p_defaultBar
            // parameter in GetParameters.
            ent.Bar = dr.GetValueOrFallback("DefaultBar", ent.Bar);
            ent.CxTries = dr.GetValueOrFallback("CxTries", ent.CxTries);
            ent.CxRemainingTries = dr.GetValueOrFallback("CxRemainingTries", ent.CxRemainingTries);
            ent.StartWithTables = dr.GetValueOrFallback("StartWithTables", ent.StartWithTables);
            ent.ScannerPort = dr.GetValueOrFallback("ScannerPort", ent.ScannerPort);
            ent.DisplayMessage = dr.GetValueOrFallback("DisplayMessage", ent.DisplayMessage);
            ent.CloseAccountEmailBody = dr.GetValueOrFallback("CloseAccountEmailBody", ent.CloseAccountEmailBody);
            ent.CloseAccountEmailSubject = dr.GetValueOrFallback("CloseAccountEmailSubject", ent.CloseAccountEmailSubject);
            ent.DefaultCurrency = dr.GetValueOrFallback("DefaultCurrency", ent.DefaultCurrency);
            ent.DocumentSortMode = dr.GetValueOrFallback("DocumentSortMode", ent.DocumentSortMode);
            ent.ShowTableTime = dr.GetValueOrFallback("ShowTableTime", ent.ShowTableTime);
            ent.SkipWelcome = dr.GetValueOrFallback("SkipWelcome", ent.SkipWelcome);
            // Both queries turn a null FamixInitialGroupId into -1, so -1 is what a stored null
            // reads as.
            ent.FamixInitialGroupId = dr.GetValueOrFallback("FamixInitialGroupId", ent.FamixInitialGroupId);
            ent.GridTextSize = dr.GetValueOrFallback("GridTextSize", ent.GridTextSize);
            ent.GridCellHeight = dr.GetValueOrFallback("GridCellHeight", ent.GridCellHeight);
            ent.BackupSchedule = dr.GetValueOrFallback("BackupSchedule", ent.BackupSchedule);
            ent.AutoRecalculateDocument = dr.GetValueOrFallback("AutoRecalculateDocument", ent.AutoRecalculateDocument);
            ent.ShowLastSaleInformation = dr.GetValueOrFallback("ShowLastSaleInformation", ent.ShowLastSaleInformation);
            ent.DefaultWarehouseId = dr.GetValueOrFallback("DefaultWarehouseId", ent.DefaultWarehouseId);
            ent.FontSizePizzaItems = dr.GetValueOrFallback("FontSizePizzaItems", ent.FontSizePizzaItems);
            ent.DefaultAccountId = dr.GetValueOrFallback("DefaultAccountId", ent.DefaultAccountId);
            // A null or missing OfflineSerieId reads as 0 here; both queries already turn NULL
            // into 0.
            ent.OfflineSerieId = dr.GetValueOrFallback<int>("OfflineSerieId");
            // val takes the parsed number only when TryParse succeeds: a stored 12 gives 12, while
            // text such as "abc" gives null. IsNullOrMissing is checked first and || stops there,
            // so the indexer is never reached for a missing column.
            var val = 0;
            // OfflineDefaultAccountId stays null, rather than 0, when the column is null, missing
            // or not an integer.
            ent.OfflineDefaultAccountId =
                dr.IsNullOrMissing("OfflineDefaultAccountId") ||
                int.TryParse(dr["OfflineDefaultAccountId"]?.ToString(), out val) == false
                    ? (int?)null
                    : val;
            return ent;
        }
        /// <summary>
        /// Returns only the column list and FROM clause, with no WHERE, ORDER BY or semicolon, so
        /// GetTerminal and GetAll append their own. It is rebuilt on each call because the
        /// CastToInt text depends on the handle's DbType and the DirectBarcode fallback on the
        /// program. Columns selected raw keep their nulls for GetFromDataRow to handle. The alias
        /// showCustomerBoard is still found by dr["ShowCustomerBoard"], because DataTable column
        /// lookup falls back to a case-insensitive match.
        /// </summary>
        private string GetSelectBaseQuery()
        {
            // DirectBarcode defaults to 1 under the Fogo program and to 0 otherwise, when the
            // column is null.
            var defdescr = XDLicence.XDProgram == XDProg.Fogo ? 1 : 0;
            // CastToInt supplies the fallback used when a column is null. For example, CxTries
            // gives 3 and BackupSchedule gives 30, so NULL never reaches GetFromDataRow for these
            // columns.
            string query = $@"
                SELECT  
                    Id, Description, Shift, DefaultObjectId, DefaultUserId, InitialPage, HasX64Device, PrintSystemTimerTick, NumDocCX,  
                    DrawerPort, DisplayPort, DrawerDriver, DisplayDriver, BackupPath, TradeBalancePort, TradeBalanceDriver,ExternalExe,  
                    {DbUtil.CastToInt(_currentDb.DbType, "PrintOnline", 1)} as PrintOnline,  
                    {DbUtil.CastToInt(_currentDb.DbType, "DirectBarcode", defdescr)} as DirectBarcode,  
                    BoardType, KeyboardOnly, InitialDisplayMessage, FinalDisplayMessage, DisplayTimout,  
                    {DbUtil.CastToInt(_currentDb.DbType, "defaultDocumentTypeId", 1)} as DefaultDocumentTypeId,  
                    {DbUtil.CastToInt(_currentDb.DbType, "DefaultSerieId", 1)} as DefaultSerieId,  
                    RequestBarNumber, {DbUtil.CastToInt(_currentDb.DbType, "DspLicenceMsg", 0)} as DspLicenceMsg,  
                    {DbUtil.CastToInt(_currentDb.DbType, "CloseMessages", 0)}  as CloseMessages,
                    {DbUtil.CastToInt(_currentDb.DbType, "UnlimitedNumberTables", 0)} as UnlimitedNumberTables,  
                    {DbUtil.CastToInt(_currentDb.DbType, "IdShop", 1)} as IdShop,  
                    {DbUtil.CastToInt(_currentDb.DbType, "CardSystem", 0)} as CardSystem,  
                    {DbUtil.CastToInt(_currentDb.DbType, "DefaultBar", 0)} as DefaultBar,  
                    {DbUtil.CastToInt(_currentDb.DbType, "BlindClose", 0)} as BlindClose,  
                    {DbUtil.CastToInt(_currentDb.DbType, "CxMargin", 0)} as CxMargin,  
                    {DbUtil.CastToInt(_currentDb.DbType, "CxTries", 3)} as CxTries,  
                    {DbUtil.CastToInt(_currentDb.DbType, "CxRemainingTries", 3)} as CxRemainingTries,  
                    {DbUtil.CastToInt(_currentDb.DbType, "BlockCashier", 0)} as BlockCashier,  
                    {DbUtil.CastToInt(_currentDb.DbType, "ShowConsumption", 0)} as ShowConsumption,  
                    {DbUtil.CastToInt(_currentDb.DbType, "ReasonsCancellation", 0)} as ReasonsCancellation,  
                    {DbUtil.CastToInt(_currentDb.DbType, "StartWithTables", 0)} as StartWithTables,  
                    {DbUtil.CastToInt(_currentDb.DbType, "showCustomerBoard", 0)} as showCustomerBoard,  
                    {DbUtil.CastToInt(_currentDb.DbType, "ShowFacObs", 0)} as ShowFacObs,  
                    {DbUtil.CastToInt(_currentDb.DbType, "OrdersById", 0)} as OrdersById, ScannerPort,  
                    {DbUtil.CastToInt(_currentDb.DbType, "PriceIncome", 0)} as PriceIncome, 
                    DisplayMessage,  
                    {DbUtil.CastToInt(_currentDb.DbType, "OnlineVat", 0)} as OnlineVat,
                    {DbUtil.CastToInt(_currentDb.DbType, "HideBCInput", 0)} as HideBCInput,  
                    ifnull(AskNumberPersons,0) as AskNumberPersons,   
                    {DbUtil.CastToInt(_currentDb.DbType, "DefaultCurrency", 1)} as DefaultCurrency,  
                    CloseAccountEmailBody, CloseAccountEmailSubject, ifnull(AutoTableRefresh,0) as AutoTableRefresh,  
                    ifnull(DocumentSortMode,0) as DocumentSortMode, ifnull(ShowTableTime,0) as ShowTableTime,  
                    {DbUtil.CastToInt(_currentDb.DbType, "RequestVatOnAccount", 0)} as RequestVatOnAccount,
                    {DbUtil.CastToInt(_currentDb.DbType, "SkipWelcome", 0)} as SkipWelcome,  
                    {DbUtil.CastToInt(_currentDb.DbType, "CheckDocumentReference", 0)} as CheckDocumentReference,  
                    VideoPort, ifnull(famixInitialGroupId,-1) as FamixInitialGroupId,  
                    {DbUtil.CastToInt(_currentDb.DbType, "ReadNumberOnly", 0)} as ReadNumberOnly,
                    {DbUtil.CastToInt(_currentDb.DbType, "GridTextSize", 1)} as GridTextSize,  
                    {DbUtil.CastToInt(_currentDb.DbType, "GridCellHeight", 1)} as GridCellHeight,  
                    {DbUtil.CastToInt(_currentDb.DbType, "BackupSchedule", 30)} as BackupSchedule,  
                    {DbUtil.CastToInt(_currentDb.DbType, "AutoRecalculateDocument", 0)} as AutoRecalculateDocument,  
                    {DbUtil.CastToInt(_currentDb.DbType, "ShowLastSaleInformation", 1)} as ShowLastSaleInformation,  
                    DefaultWarehouseId, SaveCustomerOnTables, AltBarcodeMode, RecalculateOnTransfer, SubtotalMaintainsBoard, 
                    SatFiscalBr, FontSizePizzaItems, DefaultAccountId,   
                    ifnull(OfflineSerieId,0) as OfflineSerieId, OfflineDefaultAccountId
                FROM XConfigTerminals
            ";
            return query;
        }
        /// <summary>
        /// Returns one terminal's doc defaults keyed by DocId, in a single query. The TerminalId
        /// column is selected, but each entry's TerminalId is set from the argument, and
        /// SaveDocDefaultsConfig later writes that value back.
        /// </summary>
        public Dictionary<int, DocDefaultsConfig> GetAllDocDefaultsConfig(int terminalId)
        {
            var dicDocDefaultsConfig = new Dictionary<int, DocDefaultsConfig>();

            IDbDataParameter[] cmdParameters =
            {
                _currentDb.CreateParameter("@p_terminalId", terminalId)
            };
            var dt = _currentDb.GetDataTable(@"SELECT Guid, TerminalId, DocId, SalesmanId, PaymentTypeId, PriceLineId, WarehouseId, SerieId, Observations
                       FROM TerminalDocDefaultsConfig
                       WHERE TerminalId = @p_terminalId;", cmdParameters);
            // A null table gives an empty dictionary, the same result as a terminal with no rows.
            if (dt == null)
                return new Dictionary<int, DocDefaultsConfig>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var docDefaultsConfig = new DocDefaultsConfig
                {
                    TerminalId = terminalId
                };
                DataRow dataRow = dt.Rows[i];
                // Null columns are skipped, so those properties keep the defaults of
                // DocDefaultsConfig.
                if (!dataRow.IsNull("Guid"))
                {
                    // new Guid throws FormatException when the stored text is not a GUID; nothing
                    // here catches it, so the whole load fails.
                    docDefaultsConfig.Guid = new Guid(dataRow["Guid"].ToString());
                }
                if (!dataRow.IsNull("DocId"))
                {
                    docDefaultsConfig.DocId = Convert.ToInt32(dataRow["DocId"].ToString());
                }
                if (!dataRow.IsNull("SalesmanId"))
                {
                    docDefaultsConfig.SalesmanId = Convert.ToInt32(dataRow["SalesmanId"].ToString());
                }
                if (!dataRow.IsNull("PaymentTypeId"))
                {
                    docDefaultsConfig.PaymentTypeId = Convert.ToInt32(dataRow["PaymentTypeId"].ToString());
                }
                if (!dataRow.IsNull("PriceLineId"))
                {
                    // The column is PriceLineId but the property is PriceLine, matching
                    // @p_priceLineId on save.
                    docDefaultsConfig.PriceLine = Convert.ToInt32(dataRow["PriceLineId"].ToString());
                }
                if (!dataRow.IsNull("WarehouseId"))
                {
                    docDefaultsConfig.WarehouseId = Convert.ToInt32(dataRow["WarehouseId"].ToString());
                }
                if (!dataRow.IsNull("SerieId"))
                {
                    docDefaultsConfig.SerieId = Convert.ToInt32(dataRow["SerieId"].ToString());
                }
                if (!dataRow.IsNull("Observations"))
                {
                    docDefaultsConfig.Observations = dataRow["Observations"].ToString();
                }

                // The dictionary is keyed by DocId, so only the first row read for a given DocId
                // is kept and later duplicates are dropped. A row with a null DocId uses the
                // default DocId of DocDefaultsConfig as its key.
                if (!dicDocDefaultsConfig.ContainsKey(docDefaultsConfig.DocId))
                {
                    // The query has no ORDER BY, so which of two rows sharing a DocId is kept
                    // depends on the order in which the database returns them.
                    dicDocDefaultsConfig.Add(docDefaultsConfig.DocId, docDefaultsConfig);
                }
            }

            return dicDocDefaultsConfig;
        }
        /// <summary>
        /// Only inserts rows and never updates or deletes, so Update clears the terminal's rows
        /// with DeleteDocDefaultsConfig before calling it. It starts no transaction of its own;
        /// Insert and Update call it inside theirs.
        /// </summary>
        public void SaveDocDefaultsConfig(Dictionary<int, DocDefaultsConfig> dicDocDefaultsConfig, int terminalId = 0)
        {
            // A null or empty dictionary writes nothing; it does not clear existing rows.
            if (dicDocDefaultsConfig == null || dicDocDefaultsConfig.Count == 0) return;
            // Each entry uses nine parameters, suffixed by its position. For example, three
            // entries make 27 parameters, named @p_guid_0 to @p_observations_2.
            var parameters = new IDbDataParameter[dicDocDefaultsConfig.Count * 9];
            // paramCounter advances by nine per entry, so after the loop it equals
            // parameters.Length and every slot is filled.
            var paramCounter = 0;

            var s = new StringBuilder();
            for (var i = 0; i < dicDocDefaultsConfig.Count; i++)
            {
                // ElementAt(i) follows the dictionary's enumeration order, and the suffix i is
                // that position, not the DocId key. With keys 4 and 9 enumerated in that order,
                // the entry for DocId 9 uses the _1 suffix.
                var kvp = dicDocDefaultsConfig.ElementAt(i);
                var conf = kvp.Value;
                parameters[paramCounter++] = _currentDb.CreateParameter("@p_guid_" + i, conf.Guid);
                // A terminalId of 0 means each row keeps the TerminalId from its own entry; any
                // other value overrides them all.
                parameters[paramCounter++] = _currentDb.CreateParameter("@p_terminalId_" + i, terminalId == 0 ? conf.TerminalId : terminalId);
                parameters[paramCounter++] = _currentDb.CreateParameter("@p_docId_" + i, conf.DocId);
                parameters[paramCounter++] = _currentDb.CreateParameter("@p_salesmanId_" + i, conf.SalesmanId);
                parameters[paramCounter++] = _currentDb.CreateParameter("@p_paymentTypeId_" + i, conf.PaymentTypeId);
                parameters[paramCounter++] = _currentDb.CreateParameter("@p_priceLineId_" + i, conf.PriceLine);
                parameters[paramCounter++] = _currentDb.CreateParameter("@p_warehouseId_" + i, conf.WarehouseId);
                parameters[paramCounter++] = _currentDb.CreateParameter("@p_serieId_" + i, conf.SerieId);
                // A null Observations is stored as an empty string.
                parameters[paramCounter++] = _currentDb.CreateParameter("@p_observations_" + i, conf.Observations ?? "");
                // On MySQL the rows become a single multi-row INSERT, with a comma after every row
                // but the last. Other database types get one INSERT statement per entry in a
                // single command.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    // The last row is found by comparing with the dictionary's last value, so the
                    // final tuple has no trailing comma before the statement ends.
                    if (conf.Equals(dicDocDefaultsConfig.Last().Value))
                    {
                        // With three entries the MySQL text becomes VALUES (..._0), (..._1),
                        // (..._2), and the last tuple closes the statement without a trailing
                        // comma.
                        s.AppendFormat(
                        @"(@p_guid_{0}, @p_terminalId_{0}, @p_docId_{0}, @p_salesmanId_{0}, @p_paymentTypeId_{0}, @p_priceLineId_{0}, @p_warehouseId_{0}, @p_serieId_{0}, @p_observations_{0})",
                        i);
                    }
                    else
                    {
                        s.AppendFormat(
                            @"(@p_guid_{0}, @p_terminalId_{0}, @p_docId_{0}, @p_salesmanId_{0}, @p_paymentTypeId_{0}, @p_priceLineId_{0}, @p_warehouseId_{0}, @p_serieId_{0}, @p_observations_{0}), ",
                        i);
                    }
                }
                else
                {
                    // Each INSERT ends with its own semicolon, so the command holds one complete
                    // statement per entry; two entries give two INSERT statements.
                    s.AppendFormat(
                        @"    INSERT INTO TerminalDocDefaultsConfig
        (Guid, TerminalId, DocId, SalesmanId, PaymentTypeId, PriceLineId, WarehouseId, SerieId, Observations)
    VALUES
        (@p_guid_{0}, @p_terminalId_{0}, @p_docId_{0}, @p_salesmanId_{0}, @p_paymentTypeId_{0}, @p_priceLineId_{0}, @p_warehouseId_{0}, @p_serieId_{0}, @p_observations_{0});",
                    i);

                    // A newline separates the statements, and none follows the last one.
                    if (!conf.Equals(dicDocDefaultsConfig.Last().Value))
                        s.AppendLine();
                }
            }

            string sql;
            if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
            {
                // The VALUES list built in the loop is appended here; without this header, the
                // MySQL text would be only the value tuples.
                sql = $@"    INSERT INTO TerminalDocDefaultsConfig
    (
        Guid, TerminalId, DocId, SalesmanId, PaymentTypeId, PriceLineId, WarehouseId, SerieId, Observations
    )
     VALUES {s}";
            }
            else sql = s.ToString();

            // All rows go in one command with one parameter array, so a single round trip writes
            // the whole dictionary.
            _currentDb.ExecuteCommand(sql, parameters);
        }
        /// <summary>
        /// Deletes every row for the Id and returns true, or logs and rethrows; an Id with no rows
        /// deletes nothing and still returns true. It starts no transaction and is called inside
        /// Update's transaction.
        /// </summary>
        public bool DeleteDocDefaultsConfig(int terminalId)
        {
            var parameters = new DbParameter[1];
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_terminalId", terminalId);

                _currentDb.ExecuteCommand(@"DELETE FROM TerminalDocDefaultsConfig
                           WHERE TerminalId = @p_terminalId;", parameters);

            }
            catch (Exception ex)
            {
                Utils.Log.Write(ex);
                throw;
            }

            return true;
        }
        /// <summary>
        /// Returns true as soon as one of four document tables has a row for the terminal. A
        /// terminal with only a receipt runs all four queries, and one with normal documents runs
        /// just one. The same bound parameter array is reused for each query, while the table name
        /// is a fixed string from the list.
        /// </summary>
        public bool HasDocuments(int terminalId)
        {
            try
            {
                // These four document tables are checked: normal, manual and canceled document
                // headers, and receipt headers.
                var tablesList = new List<string>();
                var parameters = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_TerminalId", terminalId)
                };
                tablesList.Add("documentsheaders");
                tablesList.Add("docheadersmanual");
                tablesList.Add("docheaderscanceled");
                tablesList.Add("receiptsheaders");

                // The method stops at the first table with a document for this terminal; false
                // means all four tables have a count of zero.
                for (int i = 0; i < tablesList.Count; i++)
                {
                    // WHERE Terminal = @p_TerminalId already excludes nulls, so count(Terminal)
                    // equals the number of matching rows, and Convert.ToInt32 accepts the count
                    // whatever numeric type the provider returns.
                    if (Convert.ToInt32(
                            _currentDb.ExecuteScalarCommand(
                                "Select count(Terminal) from " + tablesList[i] + " where Terminal = @p_TerminalId;",
                                parameters)) != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Utils.Log.Write(ex);
                // On any error the method reports true, so callers treat an unknown state as if
                // documents had been issued.
                return true;
            }
        }
    }
}
