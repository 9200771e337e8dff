/*
 * Loads the shared lists and settings kept in GlobalVars, so the rest of the program can read them
 * without querying the database again. LoadListDrivers fills fixed arrays of driver names and the
 * kitchen-printer index sets; every other method asks one provider for its rows and stores them in
 * a static field. Many loaders catch any exception and store an empty list, while others let the
 * failure reach the caller and keep the old value. Many then pass the list to
 * ExtendableObjectDataProvider.FillAll. LoadCurrency reads IniFile settings, so those must be
 * loaded first.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Utils
{

    /// <summary>
    /// Classe que permite trocar informação em todo o programa sem ter de a ler várias vezes da base de dados
    /// </summary>
    public static partial class GlobalVars
    {
        #region LIST LOAD

        /// <summary>
        /// Carrega lista de drivers disponiveis para funcionamento da gaveta.
        /// Deve ser adicionado um novo driver no caso de necessidade a esta mesma lista.
        /// </summary>
        public static void LoadListDrivers()
        {
            // Each array size is set by hand and must equal the highest index written plus one: 33
            // here, for indices 0 to 32. Adding a driver without raising the size throws
            // IndexOutOfRangeException at the new line. Raising the size without filling the new
            // slot leaves a null entry.
            DrawerDriversList                   = new string[33];
            // Slot 0 is the only text passed through Language; all other drawer slots hold fixed
            // names.
            DrawerDriversList[0]                = Language.Translate(4109);
            DrawerDriversList[1]                = "SENOR AK-1700";
            DrawerDriversList[2]                = "ABS II/III/3000";
            DrawerDriversList[3]                = "BAUDE";
            DrawerDriversList[4]                = "Outras";
            DrawerDriversList[5]                = "FREETECH 8005/1";
            DrawerDriversList[6]                = "PCU";
            DrawerDriversList[7]                = "FREETECH";
            DrawerDriversList[8]                = "CITIZEN IDP-3530";
            DrawerDriversList[9]                = "EPSON TM Pin 2";
            DrawerDriversList[10]               = "EPSON TM Pin 5";
            DrawerDriversList[11]               = "COP";
            DrawerDriversList[12]               = "BPM";
            DrawerDriversList[13]               = "STAR";
            DrawerDriversList[14]               = "SAMSUNG";
            DrawerDriversList[15]               = "CASIO SA-5000";
            DrawerDriversList[16]               = "SENOR AP-800";
            DrawerDriversList[17]               = "ELTRON Companion";
            DrawerDriversList[18]               = "ABS System GII (1)";
            DrawerDriversList[19]               = "ABS System GII (2)";
            DrawerDriversList[20]               = "BPM Touch";
            DrawerDriversList[21]               = "BPM Modelo novo";
            DrawerDriversList[22]               = "IBM Sure500 COM4";
            DrawerDriversList[23]               = "SIEMENS NIXDORF";
            DrawerDriversList[24]               = "SAMSUNG SRP-350";
            DrawerDriversList[25]               = "EPSON FISCAL BR";
            DrawerDriversList[26]               = "BEMATECH FISCAL BR";
            DrawerDriversList[27]               = "DARUMA FISCAL BR";
            DrawerDriversList[28]               = "SWEDA FISCAL BR";
            DrawerDriversList[29]               = "ELGIN FISCAL BR";
            DrawerDriversList[30]               = "EPSON FISCAL IT";
            DrawerDriversList[31]               = "PROTECH PS";
            DrawerDriversList[32]               = "IBM SUREPOS";


            // 42 slots, for indices 0 to 41. Several names repeat at different positions (2 and 5,
            // 8 and 15, 13 and 14, 25 and 27, 33 and 34), so those entries can be told apart only
            // by index.
            DisplayDriversList                  = new string[42];
            DisplayDriversList[0]               = Language.Translate(4108);
            DisplayDriversList[1]               = "SENOR AK-1700";
            DisplayDriversList[2]               = "ABS";
            DisplayDriversList[3]               = "TYSSO";
            DisplayDriversList[4]               = "CR-3100/3200/3104/3204";
            DisplayDriversList[5]               = "ABS";
            DisplayDriversList[6]               = "FREETECH CD5220";
            DisplayDriversList[7]               = "FREETECH FT100-VFD";
            DisplayDriversList[8]               = "PCU";
            DisplayDriversList[9]               = "JARLTECH 8003";
            DisplayDriversList[10]              = "COP";
            DisplayDriversList[11]              = "iPOS ICD-2002";
            DisplayDriversList[12]              = "GIGATEK DSP 800";
            DisplayDriversList[13]              = "BPM";
            DisplayDriversList[14]              = "BPM";
            DisplayDriversList[15]              = "PCU";
            DisplayDriversList[16]              = "ICD-2002 VFD";
            DisplayDriversList[17]              = "CASIO SA-5000";
            DisplayDriversList[18]              = "SENOR AP-800";
            DisplayDriversList[19]              = "EPSON DM-D202";
            DisplayDriversList[20]              = "GIGATEK DSP 852/853";
            DisplayDriversList[21]              = "GIGATEK DSP 851/852";
            DisplayDriversList[22]              = "ABS System GII";
            DisplayDriversList[23]              = "STAR SCD-400";
            DisplayDriversList[24]              = "BPM Touch";
            DisplayDriversList[25]              = "POSIFLEX PD2100";
            DisplayDriversList[26]              = "Emulação Noritake";
            DisplayDriversList[27]              = "POSIFLEX PD2100";
            DisplayDriversList[28]              = "Emulação Futaba";
            DisplayDriversList[29]              = "LIUST-5X";
            DisplayDriversList[30]              = "Emulação (Aedx)";
            DisplayDriversList[31]              = "CD7720";
            DisplayDriversList[32]              = "EPSON SR600";
            DisplayDriversList[33]              = "IBM Sure500";
            DisplayDriversList[34]              = "IBM Sure500";
            DisplayDriversList[35]              = "SIEMENS NIXDORF";
            DisplayDriversList[36]              = "DSP-800F";
            DisplayDriversList[37]              = "DSP-2*16";
            DisplayDriversList[38]              = "WEUSE LED8";
            DisplayDriversList[39]              = "Glancetron 8034";
            DisplayDriversList[40]              = "EPSON FISCAL IT";
            DisplayDriversList[41]              = "GENERIC ESC/POS";

            /* Drivers para o programa balança */

            TradeBalanceDriversList             = new string[44];

            /* Drivers por conexão: */
            TradeBalanceDriversList[0]          = Language.Translate(4108) + " (9600,N,8,1) ";


            /* Drivers por Conexão:                         =============================                            CORRESPONDE AO CODIGO DA BALANÇA    */
            TradeBalanceDriversList[1]          = "Asep15/30 (LIBRA) | [F4.4OFF,F5.br96,F7.7pu_6,F8.7rAn0]";                         //  5419
            // The array holds 44 slots, 0 to 43. The sections marked by the block comments are not
            // one contiguous range each: connection drivers fill 1 to 29 and again 32 to 38, with
            // the physical drivers at 30 and 31 between them, and 41 to 43 follow the configurable
            // entries at 39 and 40. Where an entry carries settings, they follow a | separator in
            // square brackets, often in the usual serial notation such as 9600,8,N,1 for baud
            // rate, data bits, parity and stop bits.
            TradeBalanceDriversList[2]          = "RubyRB50 (IPESA) | [Ruby,Manual]";                                                //  5426
            TradeBalanceDriversList[3]          = "Prix 3 Light (TOLEDO) ";                                                          //  5430
            TradeBalanceDriversList[4]          = "Prix 3 (TOLEDO)";                                                                 //  5435
            TradeBalanceDriversList[5]          = "G320 (DIBAL) | [5 (EANPCL) - 9600,8,N,1]";                                        //  5441
            TradeBalanceDriversList[6]          = "MS2xxx Stratos (Honeywell) [NCI-ECR 9600,7,E,1]";                                 //  5462
            TradeBalanceDriversList[7]          = "Pti (Medines) | Type 0 ";                                                         //  5463
            TradeBalanceDriversList[8]          = "GA, BP, RB600, Delta Super (IPESA) | [xGatDLL.dll]";                              //  5464
            TradeBalanceDriversList[9]          = "B0 Checkout Inox (EPS) | [Modo 9 (EPELSA)]";                                      //  5465
            TradeBalanceDriversList[10]         = "Aviator 7000 (OHAUS) | [NCI - 9600,7,N,1]";                                       //  5467
            TradeBalanceDriversList[11]         = "PC100 (ACOM) | [NCI - 9600,7,E,1]";                                               //  5468
            TradeBalanceDriversList[12]         = "Ruby Delta Checkout (IPESA) | [9600,8,N,1]";                                      //  5505 --> Foi criado o protocolo Ruby Delta Checkout por causa do código que mudou para 5505 (antes existia Ruby); consequentemente a balanças antigas têm de mudar de IPESA para 'Ruby Delta Checkout (IPESA)'
            TradeBalanceDriversList[13]         = "G310 (DIBAL) | [8 (DELTA) - 9600,8,N,1]";                                        //  5506
            TradeBalanceDriversList[14]         = "AM-15K (UWE)";                                                                    //  5513
            TradeBalanceDriversList[15]         = "PTI (Baxtran) | [Type 2]";                                                        //  5515
            TradeBalanceDriversList[16]         = "CO1 (DataValue) | [$]";                                                           //  5517
            TradeBalanceDriversList[17]         = "DS700E (Digi) | [SOM - 9600,8,N,1]";                                              //  5520
            TradeBalanceDriversList[18]         = "TISSOT | [REQ.W - 9600,7,N,1]";                                                   //  5522
            TradeBalanceDriversList[19]         = "CAS PD-II | [Type 6 - 9600,7,E,1]";                                               //  5531
            TradeBalanceDriversList[20]         = "GRAM XFOC | [UF2=4]";                                                             //  5539
            TradeBalanceDriversList[21]         = "Ruby LCD | [9600,8,N,1]";                                                         //  5545
            TradeBalanceDriversList[22]         = "RubyBA50 | [9600,8,N,1]";                                                         //  5548
            TradeBalanceDriversList[23]         = "Generica | [xd.ini]";                                                             //  5551
            TradeBalanceDriversList[24]         = "Ruby RB200S | [Type 1 - 9600,8,N,1]";                                             //  5576
            TradeBalanceDriversList[25]         = "Filizola Pluris | [Comanda - 9600,8,N,1]";                                        //  5577
            TradeBalanceDriversList[26]         = "Minerva | [A1 - 9600,8,N,1]";                                                     //  5578
            TradeBalanceDriversList[27]         = "Medines PTI | [TPV0 A Command - 9600,8,N,1]";                                     //  5579
            TradeBalanceDriversList[28]         = "Kingship KSP30 | [A2 - Delta8 - 9600,8,N,1]";                                     //  5580
            TradeBalanceDriversList[29]         = "CAS Er PLUS | [Factory]";                                                         //  5584

            /* Drivers Físicos */
            TradeBalanceDriversList[30]         = "Balança Genérica";                                                                //   0
            TradeBalanceDriversList[31]         = "GRAM ZFOC-15RS";

            /* Drivers por Conexão */
            TradeBalanceDriversList[32]         = "Ruby RK100 | [9600,8,N,1]";
            TradeBalanceDriversList[33]         = "TISA (Protocol) | [9600,8,N,1]";
            TradeBalanceDriversList[34]         = "Continuous Reading (type1)";
            TradeBalanceDriversList[35]         = "Toledo (Protocol) | [9600,8,N,1]";
            TradeBalanceDriversList[36]         = "TISA2 (Protocol) | [9600,8,N,1]";
            TradeBalanceDriversList[37]         = "Toledo2 (Protocol) | [9600,8,N,1]";
            TradeBalanceDriversList[38]         = "DibalG Series (Delta) | [PR1,PROT8,CON1]";

            /* Configurativas */
            TradeBalanceDriversList[39]         = "BIZERBA (CS300) | [9600,7,O,1]";
            // Index 9 and index 40 have the same text before the separator and differ only in the
            // bracketed mode, so the part before | alone does not identify an entry.
            TradeBalanceDriversList[40]         = "B0 Checkout Inox (EPS) | [Modo 1/8 (Continuous Reading)]";

            /* Novas referência disponíveis a partir da versão 5.0.4.2: */
            TradeBalanceDriversList[41]         = "Dibal G Series (TISA)";
            TradeBalanceDriversList[42]         = "Stratos (Honeywell)";
            TradeBalanceDriversList[43]         = "Baxtran PTI (TISA)";

            /* Drivers das Impressaoras de Cozinha */
            KitchenPrintersDriversList          = new string[17];
            // 17 slots, 0 to 16. Slots 0 and 15 are translated through Language; the rest are
            // fixed names.
            KitchenPrintersDriversList[0]       = Language.Translate(4108);
            KitchenPrintersDriversList[1]       = "Sistema Operativo";
            KitchenPrintersDriversList[2]       = "EPSON TM-88";
            KitchenPrintersDriversList[3]       = "EPSON TM-U220";
            KitchenPrintersDriversList[4]       = "EPSON TM-T20";
            KitchenPrintersDriversList[5]       = "EPSON TM-T70";
            KitchenPrintersDriversList[6]       = "BIRCH BP003";
            KitchenPrintersDriversList[7]       = "SAMSUNG SRP";
            KitchenPrintersDriversList[8]       = "EPSON FISCAL BR";                //Nova impressora fiscal
            KitchenPrintersDriversList[9]       = "BEMATECH FISCAL BR";             //Nova impressora fiscal
            KitchenPrintersDriversList[10]      = "DARUMA FISCAL BR";               //Nova impressora fiscal
            KitchenPrintersDriversList[11]      = "ZEBRA TLP";
            KitchenPrintersDriversList[12]      = "SWEDA FISCAL BR";
            KitchenPrintersDriversList[13]      = "ELGIN FISCAL BR";
            KitchenPrintersDriversList[14]      = "EPSON FISCAL IT";
            KitchenPrintersDriversList[15]      = Language.Translate(14458);
            KitchenPrintersDriversList[16]      = "ESC POS";

            // The numbers here and in KitchenPrintersOSDependable all fall within 0 to 16, the
            // positions of KitchenPrintersDriversList. Reordering or inserting a printer name
            // therefore means renumbering both sets. Index 0 is in neither set.
            KitchenPrintersDirectDependable     = new List<int>();                  //Cria a lista com as impressoras de porta direta
            KitchenPrintersDirectDependable.AddRange(new int[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 15, 16 });

            KitchenPrintersOSDependable         = new List<int>();                  //Cria a lista com as impressoras de depender do SO
            // Five positions, 8, 9, 10, 12 and 13, are in both sets. 1 and 14 appear only here,
            // while 2 to 7, 11, 15 and 16 appear only in the direct-port set.
            KitchenPrintersOSDependable.AddRange(new int[] { 1, 8, 9, 10, 12, 13, 14 });

            // Each call replaces the dictionary with a new empty one, so reloading the drivers
            // drops every stored last-read time.
            KitchenPrintersNoPortControl        = new Dictionary<string, DateTime>();       //Coleção para guardar por Mac (portCon) a última data de leitura das Cozinhas que não usação campo 'Porta'

        }

        /// <summary>
        /// Reads every currency, then picks two of them: GlobalCurrency from the stored
        /// configuration's DefaultCurrency, and GlobalActualCurrency from the terminal's
        /// DefaultCurrency in IniFile. When only one id matches, both globals take that currency.
        /// When neither matches, the method throws before FillAll runs.
        /// </summary>
        public static void LoadCurrency()
        {
            CurrencyProvider currencyProvider = new CurrencyProvider();
            // The configuration is read from the database only while GlobalXConfigBE is null, so
            // one loaded earlier is reused as is.
            if (GlobalXConfigBE == null)
            {
                XConfigProvider xconfigProvider = new XConfigProvider();

                GlobalXConfigBE = xconfigProvider.Get(IniFile.ConfigID);
            }
            GlobalCurrencyList = new List<DocumentCurrencyBE>();
            GlobalCurrencyList = currencyProvider.GetAll();

            // Neither global is cleared before this loop. When no id matches, a currency set by an
            // earlier call therefore stays in place and the null checks below do not fire. If two
            // rows share a matching id, the later one wins.
            foreach (DocumentCurrencyBE currency in GlobalCurrencyList)
            {
                if (GlobalXConfigBE.DefaultCurrency == currency.Id)
                {
                    GlobalCurrency = currency;
                }
                if (IniFile.TerminalConfiguration.DefaultCurrency == currency.Id)
                {
                    GlobalActualCurrency = currency;
                }
            }
            // Example: the configuration default id 1 has no row, but the terminal default id 2
            // does. The loop sets only GlobalActualCurrency to currency 2, and this branch copies
            // it, so both globals point to currency 2.
            if(GlobalCurrency == null && GlobalActualCurrency != null)
            {
                GlobalCurrency = GlobalActualCurrency;
            }

            if (GlobalCurrency != null && GlobalActualCurrency == null)
            {
                GlobalActualCurrency = GlobalCurrency;
            }

            // After the two fallbacks above, this check fails only when both globals are null. In
            // that case the second check is never reached, and when this one passes the second
            // cannot fail.
            if(GlobalCurrency == null)
            {
                throw new Exception($"GlobalCurrency is null");
            }

            if(GlobalActualCurrency == null)
            {
                throw new Exception($"GlobalActualCurrency is null");
            }


            // FillAll receives the whole currency list, not only the two selected entries. It runs
            // only after both checks pass.
            new ExtendableObjectDataProvider<DocumentCurrencyBE>().FillAll(GlobalCurrencyList);

        }

        /// <summary>
        /// Carrega a configuração do Pagamento para as variáveis globais
        /// </summary>
        public static void LoadPaymentConfig()
        {
            ConfigProvider configPro = new ConfigProvider();
            try
            {
                // The object already held in GlobalPaymentConfigBE is passed in rather than a new
                // one. Any exception, whatever its cause, replaces the global with a new
                // PaymentConfigBE(false) and is not rethrown.
                configPro.Get(GlobalPaymentConfigBE);
            }
            catch
            {
                GlobalPaymentConfigBE = new PaymentConfigBE(false);
            }
        }

        /// <summary>
        /// Carrega a configuração da Inbox para as variáveis globais
        /// </summary>
        public static void LoadInBoxConfig()
        {
            ConfigProvider configPro = new ConfigProvider();
            try
            {
                // Same pattern as LoadPaymentConfig: the current GlobalInboxConfigBE goes to Get,
                // and any failure swaps in a new InboxConfigBE(false).
                configPro.Get(GlobalInboxConfigBE);
            }
            catch
            {
                GlobalInboxConfigBE = new InboxConfigBE(false);
            }
        }

        /// <summary>
        /// Carrega a Happyhour para as variáveis globais
        /// </summary>
        public static void LoadListHappyHour()
        {
            // No try/catch and no FillAll: a provider failure reaches the caller and
            // GlobalListHappyHour keeps its previous value.
            GlobalListHappyHour = new HappyHourProvider().GetAll();
        }

        /// <summary>
        /// Carrega as campanhas para as variáveis globais
        /// </summary>
        public static void LoadListPromos()
        {
            CampaignProvider campPro    = new CampaignProvider();
            GlobalListCampaign          = campPro.GetAll();

            // ConvertAll builds a separate list of the items cast to SalesPromoBE. FillAll
            // receives that list, while GlobalListCampaign itself stays the list GetAll returned.
            new ExtendableObjectDataProvider<SalesPromoBE>().FillAll(GlobalListCampaign.ConvertAll(c => (SalesPromoBE)c));
        }

        /// <summary>
        /// Carrega os Negocios para as variáveis globais
        /// </summary>
        public static void LoadListBusinessAccount()
        {
            BusinessAccountProvider busPro  = new BusinessAccountProvider();
            // The read is unguarded, so an exception leaves the previous list in place and skips
            // FillAll.
            GlobalListBusinessAccount       = busPro.GetAll();

            new ExtendableObjectDataProvider<BusinessAccount>().FillAll(GlobalListBusinessAccount);
        }

        /// <summary>
        /// Carrega os Cabeçalhos para as variáveis globais
        /// </summary>
        public static void LoadListAccountHeading()
        {
            AccountHeadingProvider headPro  = new AccountHeadingProvider();
            try
            {
                // Any failure stores an empty list, so FillAll below still runs, on no headings,
                // when reading fails.
                GlobalListAccountHeading    = headPro.GetAll();
            }
            catch
            {
                GlobalListAccountHeading    = new List<AccountHeadingBE>();
            }

            new ExtendableObjectDataProvider<AccountHeadingBE>().FillAll(GlobalListAccountHeading);
        }

        /// <summary>
        /// Carrega as Categorias para as variáveis globais
        /// </summary>
        public static void LoadListAccountCategories()
        {
            AccountCategoryProvider catPro  = new AccountCategoryProvider();
            // No fallback and no FillAll: an exception leaves the previous categories in place.
            GlobalListAccountCategories     = catPro.GetAll();
        }

        /// <summary>
        /// Carrega os Tipos para as variáveis globais
        /// </summary>
        public static void LoadListAccountType()
        {
            AccountTypeProvider typePro     = new AccountTypeProvider();
            try
            {
                GlobalListAccountType       = typePro.GetAll();
                // FillAll sits inside the try, so an exception from FillAll also discards the
                // loaded types and leaves an empty list. LoadListAccountHeading, by contrast,
                // calls FillAll after the catch.
                new ExtendableObjectDataProvider<AccountTypeBE>().FillAll(GlobalListAccountType);
            }
            catch
            {
                GlobalListAccountType       = new List<AccountTypeBE>();
            }
        }

        /// <summary>
        /// Carrega os Despesas e Receitas fixas para as variáveis globais
        /// </summary>
        public static void LoadListFixedExpensesAndRevenues()
        {
            FixedExpensesAndRevenuesProvider typePro    = new FixedExpensesAndRevenuesProvider();
            try
            {
                GlobalListFixedExpensesAndRevenues      = typePro.GetAll();
                // As in LoadListAccountType, a failure in either GetAll or FillAll ends with an
                // empty list.
                new ExtendableObjectDataProvider<FixedExpensesAndRevenues>().FillAll(GlobalListFixedExpensesAndRevenues);
            }
            catch
            {
                GlobalListFixedExpensesAndRevenues      = new List<FixedExpensesAndRevenues>();
            }
        }

        /// <summary>
        /// Carrega os caráters para as variáveis globais
        /// </summary>
        public static void LoadListBalanceType()
        {
            BalanceTypeProvider balancePro  = new BalanceTypeProvider();
            try
            {
                // Any failure leaves an empty list; no FillAll step follows for this type.
                GlobalListBalanceType       = balancePro.GetAll();
            }
            catch
            {
                GlobalListBalanceType       = new List<BalanceTypeBE>();
            }
        }

        /// <summary>
        /// Carrega as ofertas do sistema para as variáveis globais
        /// </summary>
        public static void LoadListOfferSystem()
        {
            try
            {
                // Any exception gives an empty offer list, so the global is replaced on every call
                // whether or not the read succeeds.
                GlobalListOfferBE           = new OfferSystemProvider().GetAll();
            }
            catch
            {
                GlobalListOfferBE           = new List<OfferBE>();
            }

           
        }

        /// <summary>
        /// Carrega a lista de colaboradores para a variável global
        /// </summary>
        public static void LoadListEmployees()
        {
            UserProvider uPro       = new UserProvider();
            try
            {
                // This method and LoadListEmployeesForLogin write the same global, so the list
                // holds whatever the one that ran last stored.
                GlobalListEmployee  = uPro.GetAll();
            }
            catch
            {
                GlobalListEmployee  = new List<UserBE>();
            }
        }


        /// <summary>
        /// Carrega a lista de colaboradores para a variável global
        /// </summary>
        public static void LoadListEmployeesForLogin()
        {
            UserProvider uPro = new UserProvider();
            try
            {
                // Uses GetAllForLogin instead of GetAll. On any error it stores an empty list,
                // replacing whatever an earlier call left.
                GlobalListEmployee = uPro.GetAllForLogin();
            }
            catch
            {
                GlobalListEmployee = new List<UserBE>();
            }
        }

        /// <summary>
        /// Carrega a lista de grupos de colaboradores para a variável global
        /// </summary>
        public static void LoadListEmployeeGroup()
        {
            UserGroupProvider groupPro      = new UserGroupProvider();
            try
            {
                GlobalListEmployeeGroup     = groupPro.GetAll();
            }
            catch
            {
                GlobalListEmployeeGroup     = new List<UserGroupBE>();
            }

            // Runs after the catch, so the empty fallback list also passes through FillAll.
            new ExtendableObjectDataProvider<UserGroupBE>().FillAll(GlobalListEmployeeGroup);
        }

        /// <summary>
        /// Carrega a lista de moradas de carga e descarga
        /// </summary>
        public static void LoadListLoadUnloadPlace()
        {
            var addrPro                     = new LoadUnloadAddressProvider();
            try
            {
                GlobalListLoadUnloadPlace   = addrPro.GetAll();
            }
            catch
            {
                GlobalListLoadUnloadPlace   = new List<LoadUnloadPlaceBE>();
            }

            // As in LoadListEmployeeGroup, FillAll follows the catch and also sees an empty
            // fallback list.
            new ExtendableObjectDataProvider<LoadUnloadPlaceBE>().FillAll(GlobalListLoadUnloadPlace);
        }

        /// <summary>
        /// Carrega a lista de impostos para a variável global
        /// </summary>
        public static void LoadTaxes()
        {
            var taxCodeProvider             = new TaxCodeProvider();
            var taxProvider                 = new TaxProvider();
            var taxGroupProvider            = new TaxGroupProvider();
            var taxTypeProvider             = new TaxTypeProvider();
            
            // Tax types are read outside any try. If this read throws, the method stops before
            // codes, groups and taxes are read or filled, and those globals keep their earlier
            // values.
            GlobalListTaxesTypes            = taxTypeProvider.GetAll();
            
            try
            {
                // The next three reads are each guarded on their own, so one failure empties only
                // its own list. For example, a failed group read still loads codes and taxes.
                GlobalListTaxesCodes        = taxCodeProvider.GetAll();
            }
            catch
            {
                GlobalListTaxesCodes        = new List<XConfigTaxCodeBE>();
            }
            
            try
            {
                GlobalListTaxesGroups       = taxGroupProvider.GetAll();
            }
            catch
            {
                GlobalListTaxesGroups       = new List<XConfigTaxGroupBE>();
            }
            
            try
            {
                GlobalListTaxes             = taxProvider.GetAll();
            }
            catch
            {
                GlobalListTaxes             = new List<XConfigTaxesBE>();
            }

            // FillAll is applied to taxes, codes and groups, in that order, but not to the tax
            // types list.
            new ExtendableObjectDataProvider<XConfigTaxesBE>().FillAll(GlobalListTaxes);
            new ExtendableObjectDataProvider<XConfigTaxCodeBE>().FillAll(GlobalListTaxesCodes);
            new ExtendableObjectDataProvider<XConfigTaxGroupBE>().FillAll(GlobalListTaxesGroups);
        }

        /// <summary>
        /// Carrega a lista de zonas de venda para a variavel global
        /// </summary>
        public static void LoadSaleZones()
        {
            var salesZoneProvider           = new SalesZoneProvider();

            try
            {
                GlobalListSalesZones        = salesZoneProvider.GetAll();
            }
            catch
            {
                GlobalListSalesZones         = new List<SalesZone>();
            }

            // The Id 0 entry is inserted after the fallback, so a failed read still gives a
            // one-item list. A provider returning three zones yields four items, with Id 0 at
            // index 0. Its name and description use the same translated text.
            GlobalListSalesZones.Insert(0,
                                        new SalesZone 
                                        { 
                                            Id = 0,
                                            Description = Language.Translate(14053), 
                                            Name = Language.Translate(14053) 
                                        });
        }

        /// <summary>
        /// Carrega a lista de armazens para a variavel global
        /// </summary>
        public static void LoadWarehouses()
        {
            var warehouseProvider           = new WarehouseProvider();

            // Unguarded read: an exception reaches the caller, leaves the previous list and skips
            // FillAll.
            GlobalListWarehouses            = warehouseProvider.GetAll();

            new ExtendableObjectDataProvider<WarehouseBE>().FillAll(GlobalListWarehouses);
        }

        /// <summary>
        /// Carrega a lista de descontos por serie para a variavel global
        /// </summary>
        public static void LoadListSeriesDiscounts()
        {
            // Reads with no fallback and no FillAll, so a failure reaches the caller.
            GlobalListSeriesDiscount        = new SeriesDiscountProvider().GetAll();
        }

        /// <summary>
        /// Carrega o valor em Kgs do peso no TPV em caso de venda por KG
        /// </summary>
        public static void LoadListKitchenWeight()
        {
            // No provider is read. Each call only resets the list to empty, discarding any weights
            // held before.
            GlobalListKitchenWeight         = new List<KitchenWeightBE>();
        }

        /// <summary>
        /// Carrega a lista de unidades para as variáveis globais
        /// </summary>
        public static void LoadListItemsUnits()
        {
            ItemUnitProvider unitPro        = new ItemUnitProvider();
            // Unguarded read with no FillAll step.
            GlobalListItemUnit              = unitPro.GetAll();
        }

        /// <summary>
        /// Carrega a lista dos tipos de pagamento para as variáveis globais
        /// </summary>
        public static void LoadListPaymentTypes()
        {
            PaymentTypeProvider typePro      = new PaymentTypeProvider();
            try
            {
                GlobalListPaymentType       = typePro.GetAll();
            }
            catch
            {
                GlobalListPaymentType       = new List<PaymentTypeBE>();
            }

            // Runs after the catch, so it applies to the empty fallback list as well.
            new ExtendableObjectDataProvider<PaymentTypeBE>().FillAll(GlobalListPaymentType);
        }

        /// <summary>
        /// Carrega a lista das formas de pagamento para as variáveis globais
        /// </summary>
        public static void LoadListPaymentModes()
        {
            PaymentModeProvider modePro     = new PaymentModeProvider();
            // Unguarded: an exception leaves the previous payment modes and skips FillAll.
            GlobalListPaymentMode           = modePro.GetAll();

            new ExtendableObjectDataProvider<PaymentModeBE>().FillAll(GlobalListPaymentMode);
        }

        /// <summary>
        /// Carrega a lista dos paises para as variáveis globais
        /// </summary>
        public static void LoadListCountries()
        {
            TaxCountryProvider taxCoPro     = new TaxCountryProvider();
            // Unguarded: an exception leaves the previous countries and skips FillAll.
            GlobalListCountries             = taxCoPro.GetAll();

            new ExtendableObjectDataProvider<XConfigCountryBE>().FillAll(GlobalListCountries);
        }

        /// <summary>
        /// Carrega a lista das regiões para as variáveis globais
        /// </summary>
        public static void LoadListRegions()
        {
            TaxRegionProvider taxRePro      = new TaxRegionProvider();
            try
            {
                GlobalListRegions           = taxRePro.GetAll();
            }
            catch
            {
                GlobalListRegions           = new List<XConfigRegionBE>();
            }
            // FillAll follows the catch, so an empty fallback list is passed too.
            new ExtendableObjectDataProvider<XConfigRegionBE>().FillAll(GlobalListRegions);
        }

        /// <summary>
        /// Carrega a lista das séries dos documentos para as variáveis globais
        /// </summary>
        public static void LoadListXConfigDocumentsSeries()
        {
            DocumentSeriesProvider serPro   = new DocumentSeriesProvider();
            try
            {
                GlobalListXConfigDocumentsSeries = serPro.GetAll();
            }
            catch
            {
                GlobalListXConfigDocumentsSeries = new List<XConfigDocumentsSeriesBE>();
            }

            // Runs after the catch and covers the empty fallback list as well.
            new ExtendableObjectDataProvider<XConfigDocumentsSeriesBE>().FillAll(GlobalListXConfigDocumentsSeries);
        }

        /// <summary>
        /// Carrega a lista dos tipos de documentos para as variáveis globais
        /// </summary>
        public static void LoadListXConfigDocumentsTypes()
        {
            DocumentTypeProvider typePro    = new DocumentTypeProvider();
            try
            {
                GlobalListXConfigDocumentsTypes = typePro.GetAll();
            }
            catch
            {
                GlobalListXConfigDocumentsTypes = new List<XConfigDocumentsTypesBE>();
            }
            
            // Called after the try/catch, so it runs even when the read failed and the types list
            // is empty. No FillAll is applied to this list here.
            LoadListDocumentTypes2();
        }

        #endregion

    }
}
