/*
 * Holds the settings of one terminal on top of its identification: devices and ports, default
 * document type, series, user, account and warehouse, display messages, and screen and table
 * options. Clone copies the settings but gives the copy its own CustomValues dictionary.
 * GetDocDefaultsConfig looks up defaults per document type. TerminalMisc carries further settings
 * that are stored as their own JSON config.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    /// <summary>
    /// Inherits Id, Description and IdShop from TerminalIdentification, so one object is both the
    /// terminal's identity and its settings.
    /// </summary>
    public class TerminalBE : TerminalIdentification
    {
        public bool AltBarcodeMode { get; set; }
        public bool AskNumberPersons { get; set; }
        public bool AutoRecalculateDocument { get; set; }
        public bool AutoTableRefresh { get; set; }
        public string BackupPath { get; set; }
        public int BackupSchedule { get; set; }
        public int Bar { get; set; }
        public bool BlindClose { get; set; }
        public bool BlockCashier { get; set; }
        public string BoardType { get; set; }
        public bool CardSystem { get; set; }
        public bool CheckDocumentReference { get; set; }
        /// <summary>
        /// MemberwiseClone shares every reference member with the original. So CustomValues is
        /// copied into a new dictionary, and the clone's custom values can change on their own.
        /// DicDocDefaultsConfig, ListDocPrintConfig and TerminalMisc still point to the same
        /// objects as the original's.
        /// </summary>
        public TerminalBE Clone()
        {
            var clone = (TerminalBE)this.MemberwiseClone();
            // The copy matches keys ignoring case whatever comparer the original used, so "Foo"
            // and "foo" find the same value in it.
            clone.CustomValues = new Dictionary<string, object>(this.CustomValues, StringComparer.InvariantCultureIgnoreCase);
            return clone;
        }
        public string CloseAccountEmailBody { get; set; }
        public string CloseAccountEmailSubject { get; set; }
        public bool CloseMessages { get; set; }
        public double CxMargin { get; set; }
        public int CxRemainingTries { get; set; }
        public int CxTries { get; set; }
        public int DefaultAccountId { get; set; }
        public int DefaultCurrency { get; set; }
        public int DefaultDocumentTypeId { get; set; }
        public int DefaultObjectId { get; set; }
        public int DefaultSerieId { get; set; }
        public int DefaultUserId { get; set; }
        public int DefaultWarehouseId { get; set; }
        /// <summary>
        /// Keyed by document type id. It may be null, which GetDocDefaultsConfig allows for.
        /// </summary>
        public Dictionary<int, DocDefaultsConfig> DicDocDefaultsConfig { get; set; }
        /// <summary>
        /// The terminal's defaults for documents of this type; null when it has none.
        /// </summary>
        public DocDefaultsConfig GetDocDefaultsConfig(int documentTypeId)
        {
            // A missing dictionary and a missing type id both give null. TryGetValue leaves config
            // null when the key is absent, so the lookup never throws for an unknown type.
            DocDefaultsConfig config = null;
            if (this.DicDocDefaultsConfig != null)
                this.DicDocDefaultsConfig.TryGetValue(documentTypeId, out config);
            return config;
        }
        public bool DirectBarcode { get; set; }
        public int DisplayDriver { get; set; }
        public string DisplayMessage { get; set; }
        public string DisplayPort { get; set; }
        public int DisplayTimout { get; set; }
        public int DocumentSortMode { get; set; }
        public int DrawerDriver { get; set; }
        public string DrawerPort { get; set; }
        public bool DspLicenceMsg { get; set; }
        public string ExternalExe { get; set; }
        public int FamixInitialGroupId { get; set; }
        public string FinalDisplayMessage { get; set; }
        public int FontSizePizzaItems { get; set; }
        public int GridCellHeight { get; set; }
        public int GridTextSize { get; set; }
        public bool HasX64Device { get; set; }
        public bool HideBCInput { get; set; }
        public string InitialDisplayMessage { get; set; }
        public int InitialPage { get; set; }
        public bool KeyboardOnly { get; set; }
        public ListDocPrintConfig ListDocPrintConfig { get; set; }
        public int NumDocCX { get; set; }
        /// <summary>
        /// Nullable, unlike DefaultAccountId, so having no offline account is kept apart from an
        /// account id of zero.
        /// </summary>
        public int? OfflineDefaultAccountId { get; set; }
        public int OfflineSerieId { get; set; }
        public bool OnlineVat { get; set; }
        public bool OrdersById { get; set; }
        public bool PriceIncome { get; set; }
        public bool PrintOnline { get; set; }
        public int PrintSystemTimerTick { get; set; }
        public bool ReadNumberOnly { get; set; }
        public bool ReasonsCancellation { get; set; }
        public bool RecalculateOnTransfer { get; set; }
        public bool RequestBarNumber { get; set; }
        public bool RequestVatOnAccount { get; set; }
        public bool SatFiscalBr { get; set; }
        public bool SaveCustomerOnTables { get; set; }
        public string ScannerPort { get; set; }
        public int Shift { get; set; }
        public bool ShowConsumption { get; set; }
        public bool ShowCustomerBoard { get; set; }
        public bool ShowFacObs { get; set; }
        public bool ShowLastSaleInformation { get; set; }
        public int ShowTableTime { get; set; }
        public bool SkipWelcome { get; set; }
        public bool StartWithTables { get; set; }
        public bool SubtotalMaintainsBoard { get; set; }
        /// <summary>
        /// Starts as a new config with an empty price-table priority list, so a new terminal's
        /// TerminalMisc is not null until something replaces it. Clone shares this instance between
        /// original and copy.
        /// </summary>
        public TerminalMiscConfig TerminalMisc { get; set; } = new TerminalMiscConfig();
        public int TradeBalanceDriver { get; set; }
        public string TradeBalancePort { get; set; }
        public bool UnlimitedNumberTables { get; set; }
        public string VideoPort { get; set; }
        public bool HasOfflineSeries { get; set; }
    }
}
