using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Session properties over the fields declared in GlobalVars.Fields, the requests the screens
    /// answer (printing, exporting, dialogs), and the loading of the configuration caches.
    /// </summary>
    public static partial class GlobalVars
    {
        #region Properties

        /// <summary>
        /// The company's default currency (LoadCurrency sets it).
        /// </summary>
        public static DocumentCurrencyBE GlobalCurrency { get; set; }

        /// <summary>
        /// True while the program works without the central database (offline mode): stock checks
        /// and restores are skipped, documents are not synchronised.
        /// </summary>
        public static bool IsOffline
        {
            get { return _isOffline; }
            set { _isOffline = value; }
        }

        /// <summary>
        /// The series chosen for new documents in this session; 0 when none is chosen.
        /// </summary>
        public static int GlobalSelectedSerieId
        {
            get { return (int)_globalSelectedSerieId; }
            set { _globalSelectedSerieId = value; }
        }

        /// <summary>
        /// Display format of amounts: thousands separator and the currency's decimal places
        /// ("#,##0.00" for 2). Set to override.
        /// </summary>
        public static string CurrencyMaskFormat
        {
            get
            {
                if (string.IsNullOrEmpty(_currencyMaskFormat))
                {
                    return FixedDecimalsFormat(GlobalCurrency == null ? 2 : GlobalCurrency.DecimalPlaces);
                }
                return _currencyMaskFormat;
            }
            set { _currencyMaskFormat = value; }
        }

        /// <summary>
        /// Display format of unit prices, with the currency's item decimal places. Set to
        /// override.
        /// </summary>
        public static string CurrencyPriceMaskFormat
        {
            get
            {
                if (string.IsNullOrEmpty(_currencyPriceMaskFormat))
                {
                    return FixedDecimalsFormat(GlobalCurrency == null ? 2 : GlobalCurrency.DecimalItemPlaces);
                }
                return _currencyPriceMaskFormat;
            }
            set { _currencyPriceMaskFormat = value; }
        }

        /// <summary>
        /// Display format of quantities: up to three decimals, shown only when present. It never
        /// equals the amount formats, which always show their decimals.
        /// </summary>
        public static string QuantityMaskFormat
        {
            get { return "#,##0.###"; }
        }

        /// <summary>
        /// True when the cloud connection (TaltaNex) is configured for this installation.
        /// </summary>
        public static bool IsTaltaNexActive
        {
            get { return GlobalTaltaNexSettings != null; }
        }

        private static string FixedDecimalsFormat(int decimals)
        {
            return decimals <= 0 ? "#,##0" : "#,##0." + new string('0', decimals);
        }

        #endregion

        #region Requests answered by the screens

        public static event EventHandler<BulkPrintEventArgs> BulkPrintRequest;
        public static event EventHandler<VoucherPrintEventArgs> VoucherPrintRequest;
        public static event EventHandler<SaleLayoutExportEventArgs> LayoutExportRequest;
        public static event EventHandler<CustomerDirectDebitRequestEventArgs> CustomerDirectDebitRequest;
        public static event EventHandler<AppTaskExecuteEventArgs> ShowAppTaskExecuteDialogRequest;

        /// <summary>
        /// Asks the host to print many documents at once; nothing happens when no host listens.
        /// </summary>
        public static void OnBulkPrintRequest(object sender, BulkPrintEventArgs e)
        {
            BulkPrintRequest?.Invoke(sender, e);
        }

        public static void OnVoucherPrintRequest(object sender, VoucherPrintEventArgs e)
        {
            VoucherPrintRequest?.Invoke(sender, e);
        }

        public static void OnLayoutExportRequest(object sender, SaleLayoutExportEventArgs e)
        {
            LayoutExportRequest?.Invoke(sender, e);
        }

        public static void OnCustomerDirectDebitRequest(object sender, CustomerDirectDebitRequestEventArgs e)
        {
            CustomerDirectDebitRequest?.Invoke(sender, e);
        }

        public static void OnShowAppTaskExecuteDialogRequest(object sender, AppTaskExecuteEventArgs e)
        {
            ShowAppTaskExecuteDialogRequest?.Invoke(sender, e);
        }

        #endregion

        #region Lists loaded with the others

        /// <summary>
        /// The series discounts (LoadListSeriesDiscounts fills it).
        /// </summary>
        public static List<SeriesDiscount> GlobalListSeriesDiscount = null;

        /// <summary>
        /// The items marked as favorites (IsFavorite), loaded after the item groups.
        /// </summary>
        public static List<ItemBE> GlobalListFavoriteItems = new List<ItemBE>();

        /// <summary>
        /// Loads the favorite items. A failure is logged and leaves an empty list.
        /// </summary>
        public static void LoadFavoriteItems()
        {
            try
            {
                GlobalListFavoriteItems = new ItemProvider().GetAll().Where(x => x.IsFavorite).ToList();
            }
            catch (Exception ex)
            {
                GlobalListFavoriteItems = new List<ItemBE>();
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Loads the terminals of the database (as ReloadDataListMessage reloads them).
        /// </summary>
        public static void LoadListTerminals()
        {
            GlobalListTerminals = new TerminalProvider().GetAll();
        }

        /// <summary>
        /// Loads this terminal's document printers (XConfigDocumentsPrinters) into the list of their
        /// function: GlobalListPrintersFCONTA holds those of FunctionName FCONTA, and so on.
        /// </summary>
        public static void LoadListPrinters()
        {
            var printers = DataRowMapper.FillAll<XConfigDocumentsPrintersBE>(Db.CurrentDatabase.GetDataTable("SELECT * FROM XConfigDocumentsPrinters WHERE TerminalId = @p_terminal;",
                Db.CurrentDatabase.CreateParameter("@p_terminal", IniFile.Terminal)));
            foreach (var list in typeof(GlobalVars).GetFields().Where(f => f.Name.StartsWith("GlobalListPrinters")))
                list.SetValue(null, printers.Where(p => p.FunctionName == list.Name.Substring("GlobalListPrinters".Length)).ToList());
        }

        /// <summary>
        /// Loads the layouts of the layout folder into GlobalDictDok, each text under its file name
        /// within the folder in lower case: the printers and the day close's blocks read them there.
        /// </summary>
        public static void LoadDictDok()
        {
            GlobalDictDok = !System.IO.Directory.Exists(Constant.PathDocLayout) ? new Dictionary<string, string>()
                : System.IO.Directory.GetFiles(Constant.PathDocLayout, "*.dok", System.IO.SearchOption.AllDirectories).ToDictionary(f => f.Substring(Constant.PathDocLayout.Length).ToLower(), System.IO.File.ReadAllText);
        }

        /// <summary>
        /// Loads every item into GlobalListItemBE and GlobalDictionaryItems (by KeyId). The item
        /// attribute values, the stock rebuild and the reports look items up there.
        /// </summary>
        public static void LoadListItems()
        {
            List<ItemBE> items = new ItemProvider().GetAll() ?? new List<ItemBE>();
            var dictionary = new Dictionary<string, ItemBE>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ItemBE item in items)
            {
                if (item.KeyId != null)
                    dictionary[item.KeyId] = item;
            }
            GlobalListItemBE = items;
            GlobalDictionaryItems = dictionary;
        }

        /// <summary>
        /// Loads every partner (customers and suppliers) into GlobalListEntity and its dictionaries
        /// by KeyId; the imports find a supplier there by VAT number.
        /// </summary>
        public static void LoadListCustomers()
        {
            GlobalListEntity = new EntityProvider().GetAll() ?? new List<Entity>();
            BuildEntitiesDictionary();
        }

        /// <summary>
        /// Builds the document kinds the application defines (sales, purchases, stock...), each with
        /// the natures (InvoiceType) of the configured document types of that kind. The tax
        /// authority code of a nature is its own code when the authority knows it.
        /// </summary>
        public static void LoadListDocumentTypes2()
        {
            var atNatures = DocumentNature.GetATCUDDocumentNatureList();
            var configured = GlobalListXConfigDocumentsTypes ?? new List<XConfigDocumentsTypesBE>();
            var kinds = new[] { EDocumentType.Sales, EDocumentType.Purchase, EDocumentType.CheckingAccount, EDocumentType.Stock,
                EDocumentType.BankRemittance, EDocumentType.ManualCheckingAccount };

            GlobalListDocumentTypes2 = kinds.Select(kind => new ApplicationDocumentType
            {
                Id = kind,
                DocumentNatures = configured
                    .Where(x => x.DocumentType == (int)kind && !string.IsNullOrEmpty(x.InvoiceType))
                    .Select(x => x.InvoiceType)
                    .Distinct(StringComparer.InvariantCultureIgnoreCase)
                    .Select(key =>
                    {
                        var at = atNatures.FirstOrDefault(n => n.KeyId.Equals(key, StringComparison.InvariantCultureIgnoreCase));
                        return new DocumentNature { KeyId = key, ATKeyId = at?.ATKeyId, ClassDoc = at?.ClassDoc };
                    })
                    .ToList()
            }).ToList();
        }

        #endregion

        #region Initial load

        /// <summary>
        /// Number of configuration caches loaded by the last LoadTerminalConfig.
        /// </summary>
        public static int InitialLoadCount
        {
            get
            {
                lock (counterLock)
                {
                    return _initialLoadCount;
                }
            }
        }

        /// <summary>
        /// Reads this terminal's configuration again (IniFile.Terminal) and fills the
        /// configuration caches, currency and series first. A cache that fails to load is logged
        /// and the others still load; the terminal configuration itself must exist.
        /// </summary>
        public static void LoadTerminalConfig()
        {
            TerminalBE terminal = new TerminalProvider().Get(IniFile.Terminal);
            if (terminal != null)
            {
                IniFile.TerminalConfiguration = terminal;
            }

            var actions = new List<InitialConfigAction>
            {
                new InitialConfigAction("Currency", LoadCurrency, false),
                new InitialConfigAction("Document types", LoadListXConfigDocumentsTypes, false),
                new InitialConfigAction("Document series", LoadListXConfigDocumentsSeries, false),
                new InitialConfigAction("Drivers", LoadListDrivers),
                new InitialConfigAction("Payment configuration", LoadPaymentConfig),
                new InitialConfigAction("Inbox configuration", LoadInBoxConfig),
                new InitialConfigAction("Taxes", LoadTaxes),
                new InitialConfigAction("Warehouses", LoadWarehouses),
                new InitialConfigAction("Payment types", LoadListPaymentTypes),
                new InitialConfigAction("Payment modes", LoadListPaymentModes),
                new InitialConfigAction("Countries", LoadListCountries),
                new InitialConfigAction("Regions", LoadListRegions),
                new InitialConfigAction("Item units", LoadListItemsUnits),
                new InitialConfigAction("Employees", LoadListEmployees),
                new InitialConfigAction("Employee groups", LoadListEmployeeGroup),
                new InitialConfigAction("Load and unload places", LoadListLoadUnloadPlace),
                new InitialConfigAction("Sale zones", LoadSaleZones),
                new InitialConfigAction("Business accounts", LoadListBusinessAccount),
                new InitialConfigAction("Account headings", LoadListAccountHeading),
                new InitialConfigAction("Account categories", LoadListAccountCategories),
                new InitialConfigAction("Account types", LoadListAccountType),
                new InitialConfigAction("Fixed expenses and revenues", LoadListFixedExpensesAndRevenues),
                new InitialConfigAction("Balance types", LoadListBalanceType),
                new InitialConfigAction("Promotions", LoadListPromos),
                new InitialConfigAction("Happy hours", LoadListHappyHour),
                new InitialConfigAction("Offers", LoadListOfferSystem),
                new InitialConfigAction("Series discounts", LoadListSeriesDiscounts),
                new InitialConfigAction("Kitchen weights", LoadListKitchenWeight),
                new InitialConfigAction("Terminals", LoadListTerminals),
                new InitialConfigAction("Item groups", LoadListItemGroups),
                new InitialConfigAction("Items", LoadListItems),
                new InitialConfigAction("Item attributes", LoadItemAttributes),
                new InitialConfigAction("Item attribute values", LoadItemAttributeValues),
                new InitialConfigAction("Item attribute prices", LoadItemAttributePrices),
                new InitialConfigAction("Batch types", LoadBatchTypes),
                new InitialConfigAction("Serial number types", LoadSerialNumberTypes),
            };

            lock (counterLock)
            {
                _initialLoadCount = 0;
            }

            foreach (InitialConfigAction action in actions)
            {
                try
                {
                    action.Action();
                    lock (counterLock)
                    {
                        _initialLoadCount++;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(action.Description + ": " + ex.Message);
                }
            }
        }

        #endregion
    }
}
