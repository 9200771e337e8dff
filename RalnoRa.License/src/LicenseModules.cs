namespace RalnoRa.License
{
    /// <summary>
    /// Numbered from 1 with no 0 member, so default(LicenseModules) names no module and ToText
    /// gives an empty string for it. Values run from 1 to 107 without gaps, in declaration order;
    /// the aliases and the members from 1001 on follow them.
    /// Members are matched by these numbers, so renumbering changes which module a stored value
    /// means.
    /// </summary>
    public enum LicenseModules
    {
        XDOrders = 1,
        Invoicing = 2, // Faturação
        Purchasing = 3, // Compras
        ShippingNotes = 4, // Guias de Transporte
        Treasury = 5, // Tesouraria
        CustomerLedger = 6, // Conta Corrente Clientes
        SupplierLedger = 7, // Conta Corrente Fornecedores
        SalesmanLedger = 8, // Conta Corrente Utilizadores
        CustomerCovenantAgreements = 9, // Avenças
        X64 = 10, // x64
        AirMenu = 11, // AirMenu
        StockManagement = 12, // Controlo de Stock
        BusinessInteligence = 13, // Business Inteligence
        Crm = 14, // CRM
        Excel = 15, // Excel
        DynamicReporting = 16, // Relatórios Dinâmicos
        Scripting = 17, // Scripting
        ExtraFields = 18, // Campos Extra
        FreeTables = 19, // Tabelas Libres
        KitchenDisplay = 20, // Monitor de Cozinha
        PublicityDisplay = 21, // Monitor de Publicidade
        VideoSurveillance = 22, // Vídeo Vigilância
        ExpenseAndRevenueManagement = 23, // Gestão de Despesas e Lucros
        CloudDatabase = 24, // Base de dados na Cloud
        Warehouse = 25, // Armazém - Multiplas Localizações 
        Supplier = 26, // Fornecedor
        DragAndDrop = 27, // Drag & Drop
        CommunicationShippingNotes = 28, // Comunicação de Guias de Transporte
        LabelsUnlimited = 29, // Etiquetas ilimitadas
        Share = 30, // Smart Connect
        ChecksRegistration = 31, // Gestão de cheques
        Orders = 32, // Pedidos
        Budgets = 33, // Orçamentos
        InternalDocuments = 34, // Documentos internos
        CashTaxRegime = 35, // Regime de IVA de caixa
        DocumentConversionInLot = 36, // Conversão de documentos em Lote
        DocumentPrintingInLot = 37, // Impressão de documento em lote
        PassiveSubjectInversion = 38, // Sujeitos Passivos (Inversão)
        AutoInvoice = 39, // Autofaturação
        SaleZones = 40, // Zonas de venda
        ExportToAccounting = 41, //Exportação para contabilidade
        NetworkMap = 42, //Mapa de rede
        GeographicMapCustomer = 43, //Mapa Geográfico de Clientes
        DocumentsLayoutEdition = 44, //Edição de documentos
        ModuleOffice = 45, // Modulo Office
        BarCodes = 46, // Leitura de códigos de barras
        AlternativeBarCodes = 47, // Códigos de barras alternativos
        OperatingNetwork = 48, // Rede Operativa
        MultiCurrency = 49, //Multi-Moeda
        PizzaModule = 50, // Modulo de Pizzas
        TakeAway = 51, // Take-Away / Delivery
        MenuCombo = 52, // Menus Combo
        Cloakroom = 53, // Bengaleiro
        DocumentsConfiguration = 54, // Configuração de Documentos
        SeriesDocuments = 55, //Series de Documento
        Inventories = 56, // Inventario
        XDItems = 57, // Gestão de artigos 
        // Descontinuado
        PointsDiscount = 58, // PointsDiscount - Descontinuado
        ModePOS = 59, // Modo POS
        CommunicationShippingNotesAuto = 60, // Comunicação das Guias de Transporte Automático
        PrintDocumentsA4 = 61, // Impressão de documentos de tamanho A4
        Delivery = 62, // Delivery
        InventoryCommunication = 63, // Comunicação de Inventários
        ScalesSupport = 64, // Balanças
        FullCheckingAcount = 65, // Conta Corrente Completa
        CashDro = 66, // CashDro
        Commissions = 67, // Comissões
        XD360 = 68, // XD 360
        SectionScales = 69, // Balanças secção grande porte
        PowerON = 70, // PowerON
        XDDashMobile = 71, // XDDashMobile
        ItemAttributes = 72, // Atributos
        Batches = 73, // Lotes
        SerialNumber = 74, // Números de série
        Composite = 75, // Artigos Compostos
        ItemPriceTables = 76, // Tabelas de Preço
        AdvancedDiscount = 77, // Descontos avançados
        PACKPREMIUM = 78, // PACK Premium
        ItemContracts = 79, // Contratos
        CitizenCardReader = 80, //Leitor de Cartão de Cidadão
        FunctionLog = 81, // Function Log
        OperationLog = 82, // Operation Log
        GDPR1 = 83, // GDPR 1 - Módulo para mascarar dados de clientes.
        GDPR2 = 84, // GDPR 2 - Módulo para exportar log de clientes.
        ExportLog = 85, // Função para exportar log de certas entidades.
        TaxFree = 86, // Módulo para Tax Free
        ElectronicPaymentIntegration = 87, // Módulo para integração com pagamento eletrónicos
        ElectronicInvoice = 88, // Módulo de faturação eletrónica
        DistributeCosts = 89, // Módulo de Distribuição de Custos
        TPA = 90, // Módulo TPA
        QeroLoyaltySystem = 91, // Módulo de fidelização QERO
        OnlineShop = 92, // Lojas Online
        Ambrosio = 93, // AMBROSIO 
        FuelTaxDescriptors = 94, // Módulo para Gestão de taxas de Combustiveis
        ExcelDocumentGeneration = 95, // Módulo para Geração de documentos por Excel (utiliza a API)
        MssIntegration = 96, // Modulo para interligar com o MSS
        PublicEntitiesInvoicing = 97, // Módulo para Faturação a Entidade Publica - Utiliza a API
        B2B = 98, // B2B
        TaskScheduling = 99, // XDTaskScheduler
        XDOrdersPrinting = 100, // Impressão XDOrders - XDWebAPI XDOrders Printing
        ItemIssue = 101, //Módulo para gerir edições de um artigo
        VaspIntegration = 102, // Módulo para integração VASP
        MbWayIntegration = 103, // Módulo para integração mbway
        GuitaIntegration = 104, // Módulo para integração com Gita
        IAQueryGenerator = 105, // Módulo para geração de Queries AI
        InvoiceImporter = 106, //Módulo para Importação de Faturas AI
        /// <summary>
        /// This is the highest licence value. ToText's cases cover exactly 1 to 107.
        /// </summary>
        LoyaltySystem = 107, // Módulo de fidelização

        // Names other callers use for the modules above.
        GDPR = GDPR1,
        StockControl = StockManagement,
        eCommerce = OnlineShop,
        MBWayPayment = MbWayIntegration,
        GuitaPayment = GuitaIntegration,

        // Modules callers check that no number above stands for. They are numbered apart from the
        // licence's own so that no licence module number is read as one of them.
        Payments = 1001, // Pagamentos
        MBReference = 1002, // Referências MB
        MBReferenceService = 1003, // Serviço de Referências MB
        RemoteConnection = 1004, // Ligação Remota
    }
}
