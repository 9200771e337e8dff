/*
 * Holds process-wide state as public static members of GlobalVars: a fixed map from entity classes
 * to database table names built in the static constructor, cached lookup lists and dictionaries,
 * settings objects, per-sale and per-document working values, and lists of document printer
 * configurations. Every member is static, so one assignment is seen by all code in the process.
 * Many caches start as null and only become usable once some caller assigns them. Others start as
 * empty collections or default objects, so each reader has to know which kind it is reading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Plugins;
// The printer lists hold the document printer configurations (TPAIngenicoPrinter and
// DayCloseBlockStatus read them as XConfigDocumentsPrintersBE).
using PrinterListItemBE = RalnoRa.Entities.XConfigDocumentsPrintersBE;

namespace RalnoRa.Utils
{
    public static partial class GlobalVars
    {
        /// <summary>
        /// Runs once, before the first use of any static member of GlobalVars, and the field
        /// initializers of this declaration have already run by then. If building the map throws,
        /// for example on a duplicated key, every later access to GlobalVars fails with
        /// TypeInitializationException.
        /// </summary>
        static GlobalVars()
        {
            // Lookups match the exact runtime type, so a subclass of a listed type finds no entry
            // unless it is listed itself. Table names are not unique: SalesDocument,
            // StockDocument, PurchaseDocument and ManualCheckingAccount all map to
            // documentsheaders, so a table name alone cannot give back one type. Each entry is an
            // Add call, so listing a type twice throws.
            TypeToTableNameMapping = new Dictionary<Type, string> {
                { typeof(Entity), "entities" },
                { typeof(UserBE), "users" },
                { typeof(ItemBE), "items" },
                { typeof(UserGroupBE), "usersgroups" },
                { typeof(SalesZone), "saleszone" },
                { typeof(SalesPromoBE), "promo" },
                { typeof(WarehouseBE), "xconfigwarehouses" },
                { typeof(DocumentCurrencyBE), "xconfigcurrency" },
                { typeof(PaymentTypeBE), "xconfigpaymenttypes" },
                { typeof(PaymentModeBE), "xconfigpaymentmode" },
                { typeof(LoadUnloadPlaceBE), "loadunloadplace" },
                { typeof(Entities.XDfree01), "XDfree01" },
                { typeof(Entities.XDfree02), "XDfree02" },
                { typeof(Entities.XDfree03), "XDfree03" },
                { typeof(BusinessAccount), "businessaccounts" },
                { typeof(AccountHeadingBE), "accountheadings" },
                { typeof(AccountTypeBE), "accounttype" },
                { typeof(FixedExpensesAndRevenues), "fixedexpensesandrevenues" },
                { typeof(TerminalBE), "xconfigterminals" },
                { typeof(SalesDocument), "documentsheaders" },
                { typeof(StockDocument), "documentsheaders" },
                { typeof(PurchaseDocument), "documentsheaders" },
                { typeof(SalesDocumentDetail), "documentsbodys" },
                { typeof(XConfigDocumentsSeriesBE), "xconfigdocumentsseries" },
                { typeof(XConfigDocumentsCountersBE), "xconfigdocumentscounters" },
                { typeof(XConfigCountryBE), "xconfigcountries" },
                { typeof(XConfigRegionBE), "xconfigregions" },
                { typeof(XConfigTaxCodeBE), "xconfigtaxescodes" },
                { typeof(XConfigTaxesBE), "xconfigtaxes" },
                { typeof(XConfigTaxGroupBE), "xconfigtaxesgroups" },
                { typeof(CRM_HistoryBE), "crm_history" },
                { typeof(RMA), "rma" },
                { typeof(Equipment), "equipments" },
                { typeof(ServiceOrder), "serviceorder" },
                { typeof(EntityContactsBE), "CustomersContacts" },
                { typeof(ManualCheckingAccount), "documentsheaders" },
                { typeof(CompanyInfo), "config" },
                { typeof(EntityContract), "entitycontract" },
                { typeof(ItemBatch), "ItemBatch" },
                { typeof(ItemSerialNumber), "ItemSerialNumber" },
                { typeof(Intervention), "Intervention" },
                { typeof(CovenantsAgreement), "CustomerCovenantAgreements" },
                { typeof(EntityAddress), "EntityAddresses" },
                { typeof(ItemGroupBE), "ItemsGroups" },
                { typeof(ProductionOrder), "ProductionOrder" }
            };
        }

        /// <summary>
        /// The private setter stops other classes from swapping the dictionary, but the instance
        /// itself stays mutable, so any caller can still add or change entries.
        /// </summary>
        public static Dictionary<Type, string> TypeToTableNameMapping { get; private set; }

        public static BusinessAccount _nextInvoiceDestinationCashier = null;
        public static bool ListingPluginOnline = false;

        #region Private Inner Classes
         
        /// <summary>
        /// Pairs a text description with an action to run and a background flag, and only the
        /// constructors set the three properties.
        /// </summary>
        private class InitialConfigAction
        {
            /// <summary>
            /// Chains to the three-argument constructor with true, so AllowBackground is true
            /// unless the other overload is called with false.
            /// </summary>
            public InitialConfigAction(string description, Action action)
                : this(description, action, true)
            { }

            public InitialConfigAction(string description, Action action, bool allowBackground)
            {
                Description = description;
                Action = action;
                AllowBackground = allowBackground;
            }

            public string Description { get; private set; }
            public Action Action { get; private set; }
            public bool AllowBackground { get; private set; }
        }

#endregion

        #region Global Vars /////////////////////
        /// <summary>
        /// These are plain public fields with no property logic, so an assignment takes effect at
        /// once for every reader and no code here checks the value.
        /// </summary>
        public static bool _consultationMode = false;
        public static string _currencyMaskFormat = string.Empty;
        public static string _currencyPriceMaskFormat = string.Empty;
        /// <summary>
        /// Left null until assigned, while the two mask strings just above start as empty strings
        /// rather than null.
        /// </summary>
        public static DataTable _globalCurrency = null;
        /// <summary>
        /// Like every member built with new at its declaration, this is never null at start, unlike
        /// the null-initialized caches around it.
        /// </summary>
        public static GDPRSettings _GDPR = new GDPRSettings();

        public static bool KitchenWeightReceiveNotifications = false;
        public static List<KitchenWeightBE> GlobalListKitchenWeight = null;

        public static bool LongPressing = false;
        public static bool PosInForeground = false;
        public static bool POSModeActive = false;

        public static bool ShowingOfflineMessage = false;

        public static string GlobalCashMachineSaleIdentification = string.Empty;
        public static string GlobalCashMachineError = string.Empty;

        public static bool XDSpa = false;
        public static bool IsLocationController = false;

        public static ResourceManagerConfig GlobalResourceManagerConfiguration = new ResourceManagerConfig();
        public static List<ItemUnitBE> GlobalListItemUnit = null;

        //Acesso aos Webservices silencioso
        public static bool GlobalGuiasTrasporteWSTestMode = false;

        public static int GlobalReEditDocumentNumber = 0;
        public static int GlobalReEditDocumentTypeId = 0;
        public static int GlobalReEditDocumentSerieId = 0;
        public static decimal GlobalReEditSaleZoneAreaObjectId = 0;
        public static int GlobalBoardNumber = 0;
        public static int GlobalBar = 0;
        public static string GlobalDocRef = string.Empty;

        public static string BusinessDataGlobal = string.Empty;

        /// <summary>
        /// Service-tax amounts are decimal, so they keep exact base-10 digits. GlobalServiceTaxesId
        /// alone starts at 1, while the other service-tax values start at 0.
        /// </summary>
        public static decimal GlobalServiceTax = 0;
        public static bool GlobalCalculateServiceTax = false;
        public static decimal GlobalServiceTaxPrice = 0;
        public static decimal GlobalServiceTaxesId = 1;

        /// <summary>
        /// Function to verify documents in edition mode
        /// </summary>
        public static string GlobalReEditCustomerKeyId = string.Empty;
        /// <summary>
        /// The re-edit values above start at zero or empty, but this one starts at the value built
        /// here rather than DateTime.MinValue. Code testing for an unset close date must compare
        /// against this value.
        /// </summary>
        public static DateTime GlobalReEditCloseDate = new DateTime(1900, 1, 1);
        public static decimal GlobalReEditTotal = 0; //Total a pagar

        /// <summary>
        /// Both configurations are created eagerly, so their properties can be read before any load
        /// without a null check, though until then they hold only constructor defaults.
        /// </summary>
        public static PaymentConfigBE GlobalPaymentConfigBE = new PaymentConfigBE();
        public static InboxConfigBE GlobalInboxConfigBE = new InboxConfigBE();

        /// <summary>
        /// These lists start null, and a null list means not yet assigned, which is different from
        /// an assigned empty list.
        /// </summary>
        public static List<EntityContactsBE> GlobalListAllEntityContacts = null;
        public static List<EntityAddress> GlobalListAllEntityAddresses = null;

        public static List<XBoardsBD> GlobalListBoardsBD = null;

        public static List<XBoardsConfig> GlobalListBoardsConfig = null;

        public static List<PaymentTypeBE> GlobalListPaymentType = null;

        public static List<PaymentModeBE> GlobalListPaymentMode = null;

        public static List<ItemBE> GlobalListItemBE = null;

        /// <summary>
        /// Rows are untyped object arrays, as in the other List&lt;object[]&gt; fields, so each
        /// reader must know the column order and cast every element itself.
        /// </summary>
        public static List<object[]> GlobalListMenuComposition = null;

        private static DeliveryConfigBE _globalDeliveryConfig = null;

        /// <summary>
        /// Uses the default string comparer, so keys are case-sensitive: "ab" and "AB" are two
        /// different items here, unlike in the extra-field dictionaries below that use
        /// InvariantCultureIgnoreCase.
        /// </summary>
        public static Dictionary<string, ItemBE> GlobalDictionaryItems = null;

        #region Date Constants
        /// <summary>
        /// Equals DateTime.MinValue, since that value is already midnight of its first day.
        /// </summary>
        public static DateTime GlobalMinValueDate = new DateTime(DateTime.MinValue.Year, DateTime.MinValue.Month, DateTime.MinValue.Day, 0, 0, 0);
        /// <summary>
        /// Midnight of the last day DateTime can hold, so it is almost a full day below
        /// DateTime.MaxValue, and a time later on that day compares greater than this constant.
        /// </summary>
        public static DateTime GlobalMaxValueDate = new DateTime(DateTime.MaxValue.Year, DateTime.MaxValue.Month, DateTime.MaxValue.Day, 0, 0, 0);
        /// <summary>
        /// DateTime is a struct, so this copies the value, and later reassigning GlobalMinValueDate
        /// leaves GlobalMinValueHour unchanged.
        /// </summary>
        public static DateTime GlobalMinValueHour = GlobalMinValueDate;
        /// <summary>
        /// Both hour bounds sit on the first day DateTime can hold, so only their time of day
        /// differs, running from 00:00:00 to 23:59:59 in whole seconds. A time such as 23:59:59.5
        /// on that day lies above the upper bound.
        /// </summary>
        public static DateTime GlobalMaxValueHour = new DateTime(DateTime.MinValue.Year, DateTime.MinValue.Month, DateTime.MinValue.Day, 23, 59, 59);
        #endregion Date Constants

        public static Dictionary<string, Entity> GlobalDictionaryEntities = null;
        public static Dictionary<string, string> GlobalDictionaryEntitiesId = null;
        public static List<Object[]> GlobalSearchForEntities = null;

        /// <summary>
        /// Each barcode key leads to an inner dictionary of named values, and the outer key uses
        /// the default case-sensitive comparer.
        /// </summary>
        public static Dictionary<string, Dictionary<string, object>> GlobalDictionaryItemBarcodes = null;

        public static Dictionary<string, ExtenderTypeBE> GlobalDictionaryExtConn = null;

        /// <summary>
        /// Only the outer dictionary ignores case, and inner dictionaries use whatever comparer
        /// their creator passes. A lookup such as ["Items"]["Name"] therefore matches "items" at
        /// the first level but need not match at the second.
        /// </summary>
        public static Dictionary<string, Dictionary<string, ExtraFieldsTable>> GlobalDictionaryExtraTablesByType = new Dictionary<string, Dictionary<string, ExtraFieldsTable>>(StringComparer.InvariantCultureIgnoreCase);

        public static Dictionary<string, Dictionary<string, EntityExtraField>> GlobalDictionaryExtraFieldsByTable = new Dictionary<string, Dictionary<string, EntityExtraField>>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Created empty rather than null, so code can iterate these lists or add services and
        /// listeners without first creating the list.
        /// </summary>
        public static List<IMBReferenceService> GlobalListMBReferenceService = new List<IMBReferenceService>();
        public static List<IBankReceiptListener> BankReceiptListenerList = new List<IBankReceiptListener>();

        public static List<object[]> GlobalListItemsComplements = null;

        public static List<object[]> GlobalListItemsGroupsComplements = null;

        public static List<ItemBarcodeBE> GlobalListItemBarcodeBE = null;

        public static List<ItemBarcodeTypeBE> GlobalListItemBarcodeTypeBE = null;

        public static List<ItemTypeBE> GlobalListItemTypeBE = null;

        public static List<ItemGroupBE> GlobalListItemGroups = null;

        /// <summary>
        /// Keyed by decimal, whose equality ignores trailing zeros, so 5m and 5.00m reach the same
        /// entry.
        /// </summary>
        public static Dictionary<decimal, List<object[]>> GlobalDictionaryItemCompositions = null;

        public static List<XConfigCountryBE> GlobalListCountries = null;

        public static List<XConfigRegionBE> GlobalListRegions = null;

        public static List<EntityContactsBE> GlobalListEmployeeBoards = null;

        public static List<UserBE> GlobalListEmployee = null;

        public static List<UserGroupBE> GlobalListEmployeeGroup = null;

        public static List<LoadUnloadPlaceBE> GlobalListLoadUnloadPlace = null;

        public static List<SchedulerResourceBE> GlobalListSchedulerResources = null;

        public static List<CancellationReasonBE> GlobalListReasonsCancellation = null;

        public static int GlobalDeliveryBoard = 1000000;

        public static decimal GlobalPAYMANYService = 0;

        public static bool GlobalDeliveryServiceTax = false;

        public static List<object[]> GlobalListFunctions = null;

        public static bool GlobalIsDelivery = false;

        public static List<XConfigTaxTypeBE> GlobalListTaxesTypes = null;

        public static List<XConfigTaxCodeBE> GlobalListTaxesCodes = null;

        public static List<XConfigTaxGroupBE> GlobalListTaxesGroups = null;

        public static List<XConfigTaxesBE> GlobalListTaxes = null;

        public static List<XConfigDocumentsSeriesBE> GlobalListXConfigDocumentsSeries = null;

        public static List<XConfigDocumentsTypesBE> GlobalListXConfigDocumentsTypes = null;

        public static List<TerminalBE> GlobalListTerminals = null;

        public static List<ApplicationDocumentType> GlobalListDocumentTypes2 = null;

        public static List<object[]> GlobalListReservedItemsKeyId = null;

        public static List<OfferBE> GlobalListOfferBE = null;

        public static List<HappyHour> GlobalListHappyHour = null;

        public static List<Campaign> GlobalListCampaign = null;

        public static List<BusinessAccount> GlobalListBusinessAccount = null;

        public static List<AccountHeadingBE> GlobalListAccountHeading = null;

        public static List<AccountCategoriesBE> GlobalListAccountCategories = null;

        public static List<AccountTypeBE> GlobalListAccountType = null;

        public static List<BalanceTypeBE> GlobalListBalanceType = null;

        public static List<FixedExpensesAndRevenues> GlobalListFixedExpensesAndRevenues = null;

        public static List<object[]> GlobalListBoardZone = null;

        public static List<AppointmentBE> GlobalListAppointments = null;

        public static List<SalesZone> GlobalListSalesZones = null;

        public static List<WarehouseBE> GlobalListWarehouses = null;

        public static List<int> KitchenPrintersOSDependable = null;

        public static List<int> KitchenPrintersDirectDependable = null;

        /// <summary>
        /// Driver name arrays start null, and an array cannot grow, so changing a list means
        /// assigning a new array.
        /// </summary>
        public static string[] DrawerDriversList = null;

        public static string[] TradeBalanceDriversList = null;
        public static string[] DisplayDriversList = null;

        public static string[] KitchenPrintersDriversList = null;
        /// <summary>
        /// Maps a string key to a DateTime and starts null, so it must be created before the first
        /// entry is stored.
        /// </summary>
        public static Dictionary<string, DateTime> KitchenPrintersNoPortControl = null;

        public static decimal GlobalDiscountPercentage = 0;

        public static decimal GlobalDiscountValue = 0;

        /// <summary>
        /// Used with promotions operation
        /// </summary>
        public static decimal GlobalDiscountPercentageOld = 0;

        public static decimal GlobalDiscountValueOld = 0;

        public static List<int> TerminalsForLicence = new List<int>();

        public static bool GlobalCustomerLineDiscount = false;

        public static List<Entity> GlobalListEntity = null;

        public static XConfigBE GlobalXConfigBE = null;

        public static QeroSettings GlobalQeroSettings = null;
        public static TaltaNexConnectionSettings GlobalTaltaNexSettings = null;
        public static XDB2BSettings GlobalXDB2BSettings = null;
        public static Entities.SIBS.SIBSSettings GlobalSIBSSettings = null;

        private static DataSyncService _dataSyncService = null;

        /// <summary>
        /// Starts at DateTime.MinValue, the same value as GlobalMinValueDate, so a comparison
        /// against either one detects a date that has not been set.
        /// </summary>
        public static DateTime GlobalCurrentDocumentDate = DateTime.MinValue;

        private static int _globalEmployeeNumber = 0;

        public static bool RunProfiler = false;

        public static DocumentCurrencyBE GlobalActualCurrency = null;

        public static List<DocumentCurrencyBE> GlobalCurrencyList = null;

        public static List<CRMPriorityBE> GlobalCrmPriorityList = null;

        public static List<CRMCategoryBE> GlobalCrmCategoryList = null;

        public static List<CRMQueryBE> GlobalCrmQueryList = null;

        public static List<CRMStateBE> GlobalCrmStateList = null;

        public static List<SchedulerStateBE> GlobalSchedulerStateList = null;

        public static List<SchedulerCategoryBE> GlobalSchedulerCategoryList = null;

        public static List<object[]> DictionaryShortcutKeys = null;

        public static ItemGroupDisplaySettings GlobalItemGroupDisplaySettings = null;

        public static ItemDisplaySettings GlobalItemDisplaySettings = null;

        public static BackupScheduleBE GlobalBackupSchedule = null;

        /// <summary>
        /// Page numbers are plain ints with separate defaults. GlobalEmployeePageNumber further
        /// down holds its page as a string, so comparing it with these needs a parse.
        /// </summary>
        public static int GlobalPageNumber = 1;

        public static int GlobalInitialPageNumber = 1;

        public static int GlobalConfigurationPageNumber = 1000;

        /// <summary>
        /// The 0.00m literal keeps a scale of two, so the value prints as 0.00 while still
        /// comparing equal to 0.
        /// </summary>
        public static decimal GlobalPrice = 0.00m;

        private static bool forceGlobalPrice = false;

        /// <summary>
        /// Contract details of each item, by item key; filled by LoadItemContractsDetailsDictionary.
        /// </summary>
        public static Dictionary<string, List<ItemContractDetail>> ItemContractDetailsDictionary = null;

        /// <summary>
        /// Composite details of each item, by item key; filled by LoadItemCompositeDetailsDictionary.
        /// </summary>
        public static Dictionary<string, List<CompositeDetail>> ItemCompositeDetailsDictionary = null;

        /// <summary>
        /// The tree of user actions, published whole by the method that builds it.
        /// </summary>
        public static UserActionBE GlobalXDPosActions = null;

        /// <summary>
        /// Splash messages from the loading methods go to the same event as those of the database layer.
        /// </summary>
        private static void OnIncrementedSplash(object sender, IncrementSplashArgs args)
        {
            // Sender and args pass through unchanged, so handlers of the database event cannot
            // tell these messages from the database layer's own.
            Db.OnIncrementedSplash(sender, args);
        }

        public static int GlobalFixedBoardNumber = 0;

        /// <summary>
        /// Starts as an empty UserBE rather than null, so a null check never shows that no employee
        /// is current.
        /// </summary>
        public static UserBE GlobalCurrentEmployee = new UserBE();

        public static string GlobalEmployeePageNumber = "1001";

        /// <summary>
        /// 1f is exactly 1.0, so widening the float literal to double changes nothing. Quantities
        /// are doubles while prices are decimals, so mixing them needs an explicit conversion.
        /// </summary>
        public static double GlobalQuantity = 1f;

        public static int GlobalMaxBoardNumber = 200;

        public static decimal GlobalSumCards = 0;

        public static int GlobalPriceRange = 0;

        public static bool GlobalPriceRangeFixed = false;

        public static int GlobalFPreco = 0;

        public static bool GlobalUpdatePrice = false;

        public static bool GlobalItemOffer = false;

        public static bool GlobalCouponOffer = false;

        public static bool GlobalStartRequest = false;

        public static bool GlobalFixedEmployee = false;

        public static string GlobalPaymanyObsString = string.Empty;

        /// <summary>
        /// Pagina Identificação Visitante no famix plus
        /// </summary>
        public static int FamixPlus_PageNumber = 1008;

        /// <summary>
        /// These int-keyed dictionaries start null, so they must be created before entries are
        /// added.
        /// </summary>
        public static Dictionary<int, string> GlobalDicFunctionPasswords = null;

        public static Dictionary<int, ReportPropertiesBE> GlobalDicReportsBE = null;

        public static Dictionary<string, UserVarsBE> GlobalDicUserVars = null;

        public static PrinterConfigBrBE GlobalXConfigPrinterBrBE = null;

        public static decimal _globalSelectedSerieId = 0;

        public static decimal GlobalSelectedDocumentTypeId = 0;

        /// <summary>
        /// One counter provider is created at type initialization and shared by all callers in the
        /// process.
        /// </summary>
        public static DocumentCounterProvider DocumentsCountersControl = new DocumentCounterProvider();

        public static bool GlobalIsBrazil = false;

        public static bool GlobalFiscalPrinterBR = false;

        public static string GlobalDigit = string.Empty;

        public static string GlobalBuffer = string.Empty;

        public static decimal GlobalTmpMinimumPrice = 0;

        public static decimal GlobalTmpServiceTaxes = 0;
        public static decimal ForcedServiceTax = 0;
        public static decimal ForcedServiceTaxValue = 0;
        public static DateTime DueDateInvoice = DateTime.MinValue;

        /// <summary>
        /// Nullable, so null stands for no value and stays distinct from 0.
        /// </summary>
        public static int? GlobalTmpBrazilVat = null;

        /// <summary>
        /// The load and unload dates start at DateTime.MinValue, matching GlobalMinValueDate.
        /// </summary>
        public static DateTime _loadPlaceDate = DateTime.MinValue;

        public static DateTime _unloadPlaceDate = DateTime.MinValue;

        public static string CarrierDescription = string.Empty;

        public static string LoadPlaceDescription = string.Empty;

        public static string UnloadPlaceDescription = string.Empty;

        public static bool GlobalTransactionHistory = false;

        public static bool GlobalPaymany = false;

        public static bool GlobalAutoUpdateTables = false;

        public static bool GlobalGetManualPaymentBR = false;

        public static bool GlobalCancelFiscalCoupon = false;

        public static decimal GlobalFiscalRound = 0.00m;

        public static List<object> GlobalHourList = null;

        public static decimal TmpOrderEmployeeToClose = 0;

        public static List<CustomerAddressBE> GlobalListCustomerAddressBE = null;

        public static List<PrinterListItemBE> ListPaymentECF = null;

        public static List<PrinterListItemBE> ListTaxesECF = null;

        public static List<BoardBE> GlobalListAllBoards = null;

        public static List<BoardBE> GlobalListOpenBoards = null;

        public static List<BoardBE> GlobalListFreeBoards = null;

        public static List<object[]> GlobalListDocRelations = null;

        /// <summary>
        /// Declared without an initializer, so it starts as null just like the fields set to null
        /// explicitly.
        /// </summary>
        public static Dictionary<string, object> GlobalDictionaryDocumentReferences;

        /// <summary>
        /// Keyed by Guid and created empty, so entries can be added at once, and Guid keys compare
        /// by value.
        /// </summary>
        public static Dictionary<Guid, List<ItemSerialNumber>> GlobalDictionaryItemSerialNumbers = new Dictionary<Guid, List<ItemSerialNumber>>();

        public static Dictionary<Guid, ItemBatch> GlobalDictionaryItemBatchs = new Dictionary<Guid, ItemBatch>();

        public static Dictionary<Guid, EmailConfiguration> GlobalDictionaryEmailConfiguration = new Dictionary<Guid, EmailConfiguration>();

        public static string GlobalCardPrefix = string.Empty;

        public static string GlobalItemPrefix = string.Empty;

        public static bool GlobalCardSystem = false;

        public static bool GlobalCardSystemIgnore = false;

        public static bool GlobalCXBlindPending = false;

        public static int GlobalTemporaryBoardNumber = 0;

        public static bool GlobalSerieCardsOnly = false;

        public static bool SalesManLine = false;

        public static decimal GlobalItemTotalPrice = 0.00m;
        public static decimal DivContaCorrection = 0;

        public static TranslateConfigLangBE GlobalTranslateConfigLangBE = new TranslateConfigLangBE();

        public static bool GlobalHideShutdownConfirmation = false;

        public static AirMenuSettings GlobalAirMenuConfig = null;

        private static int _initialLoadCount = 0;

        /// <summary>
        /// Private, so only GlobalVars code can take a lock on this object.
        /// </summary>
        private static object counterLock = new object();

        public static EInvoicingSettings GlobalEInvoicingConfig = null;

        public static Dictionary<string, XConfigEquipmentsBrandsBE> GlobalDictionaryEquipmentBrand = null;

        public static List<XConfigEquipmentModelsBE> GlobalDicEquipmentModel = null;

        public static bool GlobalShownCountersMessage = false;
        public static bool GlobalShownMySqlVersionCheck = false;
        public static bool GlobalShownMySqlUserCheck = false;

        public static SpecialSettings SpecialSettings = new SpecialSettings();

        /// <summary>
        /// Each list starts null, so a reader must check for null before iterating. The lists are
        /// separate instances, so assigning one leaves the others untouched.
        /// </summary>
        public static List<PrinterListItemBE> GlobalListPrintersENVIA = null;

        public static List<PrinterListItemBE> GlobalListPrintersSCONTA = null;

        public static List<PrinterListItemBE> GlobalListPrintersFCONTA = null;

        public static List<PrinterListItemBE> GlobalListPrintersFDIA = null;

        public static List<PrinterListItemBE> GlobalListPrintersCDIA = null;

        public static List<PrinterListItemBE> GlobalListPrintersMABERTAS = null;

        public static List<PrinterListItemBE> GlobalListPrintersCAIXA = null;

        public static List<PrinterListItemBE> GlobalListPrintersCAIXAFECHO = null;

        public static List<PrinterListItemBE> GlobalListPrintersCONTABILIDADE = null;

        public static List<PrinterListItemBE> GlobalListPrintersITEMS = null;

        public static List<PrinterListItemBE> GlobalListPrintersREPORTS = null;

        public static List<PrinterListItemBE> GlobalListPrintersRECIBO = null;

        public static List<PrinterListItemBE> GlobalListPrintersEXTRATO = null;

        public static List<PrinterListItemBE> GlobalListPrintersSERIESDISCOUNT = null;

        public static List<PrinterListItemBE> GlobalListPrintersPROFIT = null;

        public static List<PrinterListItemBE> GlobalListPrintersSERVTAX = null;

        public static List<PrinterListItemBE> GlobalListPrintersITEMSBARCODES = null;

        public static List<PrinterListItemBE> GlobalListPrintersRECEIPT = null;

        public static List<PrinterListItemBE> GlobalListPrintersUSERCHECK = null;

        public static List<PrinterListItemBE> GlobalListPrinterVars = null;

        public static Dictionary<string, string> GlobalDictDok = null;

        /// <summary>
        /// If true all printing will be redirectoed to print queue files
        /// </summary>
        public static bool PrintQueueToFiles = false;

        /// <summary>
        /// View settings use the default case-sensitive string comparer, unlike the extra-field
        /// dictionaries, so keys must match in case.
        /// </summary>
        public static Dictionary<string, DefaultViewConfig> GlobalDefaultViewSettings = new Dictionary<string, DefaultViewConfig>();

        public static Dictionary<string, InitialViewConfig> GlobalInitialViewSettings = new Dictionary<string, InitialViewConfig>();

        public static Dictionary<string, FilterAndViewSettings> GlobalFilterAndViewsSettings = new Dictionary<string, FilterAndViewSettings>();

        /// <summary>
        /// HasFlag for CanView, CanEdit or CanDelete returns true on this default. Being a public
        /// mutable field, reassigning it changes the default for every reader.
        /// </summary>
        public static UserTaskPermission DefaultUserTaskPermission = UserTaskPermission.CanView | UserTaskPermission.CanEdit | UserTaskPermission.CanDelete;

        /// <summary>
        /// Maps an int key to a permission set. GlobalUserTaskPermissions nests one such map under
        /// each outer int key, so a lookup there takes two keys.
        /// </summary>
        public static Dictionary<int, UserTaskPermission> GlobalCurrentUserTaskPermissions = new Dictionary<int, UserTaskPermission>();

        public static Dictionary<int, Dictionary<int, UserTaskPermission>> GlobalUserTaskPermissions = new Dictionary<int, Dictionary<int, UserTaskPermission>>();

        public static Dictionary<int, ItemAttribute> GlobalDicItemAttribute = new Dictionary<int, ItemAttribute>();

        public static Dictionary<int, BatchType> GlobalBatchTypes = new Dictionary<int, BatchType>();

        public static Dictionary<int, SerialNumberType> GlobalSerialNumberTypes = new Dictionary<int, SerialNumberType>();

        public static bool GlobalUsingCustomerBarDiscount = false;

        public static List<PriceTable> GlobalListPriceTablesHeaders = new List<PriceTable>();

        public static List<PriceTable> GlobalListActivePriceTables = new List<PriceTable>();

        public static ItemAttributeBarcodeMasks ItemAttributeMaskManager = new ItemAttributeBarcodeMasks();
        private static bool _isOffline = false;

        public static EntityConsentmentQuestion EntityConsentmentQuestions = new EntityConsentmentQuestion();
        #endregion /////////////////////
    }
}
