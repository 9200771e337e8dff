/*
 * Declares named values for permissions, periodicities, price lines, payment mechanisms, report
 * kinds, stock and label options, status bits and keyboard modifiers, plus four save delegates.
 * Many enums carry TypeConverter(typeof(EnumTypeConverter)), so TypeDescriptor.GetConverter
 * returns that converter for them. Most members carry EnumDisplayName with either a number or
 * literal text. Where numbers are implicit, a member takes the previous member's number plus one,
 * counting from 0, so inserting or reordering members changes the numbers of all that follow.
 */
using System;
using RalnoRa.Data;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using RalnoRa.License;
using System.Resources;
using Dapper;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Numbered from 1, so default(Permission), the 0 of a new field, matches no member. The :int
    /// base is the default underlying type anyway.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum Permission:int{
        [EnumDisplayName(30158)]RegisterChange=1,
        [EnumDisplayName(30159)]RegisterCancel=2,
        [EnumDisplayName(30160)]Transfers=3,
        [EnumDisplayName(30161)]Supervisor=4,
        [EnumDisplayName(30162)]OpenDrawer=5,
        [EnumDisplayName(30163)]Discount=6,
        [EnumDisplayName(30164)]CloseAccount=7,
        [EnumDisplayName(30165)]PartialPayments=8,
        [EnumDisplayName(30166)]Navigate=9,
        [EnumDisplayName(30167)]Manager=10
    }

    /// <summary>
    /// The numbers differ from PeriodicityType even where the display names match: Monthly is 1
    /// here and 3 there. A cast by number would turn Monthly into PeriodicityType.Daily, so convert
    /// between the two by member name.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SimplePeriodicityType
    {
        [EnumDisplayName(31864)]//Mensalmente
        Monthly = 1,
        [EnumDisplayName(31865)]//Anualmente
        Yearly = 2
    }

    /// <summary>
    /// Daily to Yearly run 1 to 4, with no 0 member; PeriodicityTypes below takes its numbers from
    /// here.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PeriodicityType
    {
        [EnumDisplayName(31862)]//Diariamente
        Daily = 1,
        [EnumDisplayName(31863)]//Semanalmente
        Weekly = 2,
        [EnumDisplayName(31864)]//Mensalmente
        Monthly = 3,
        [EnumDisplayName(31865)]//Anualmente
        Yearly = 4
    }

    /// <summary>
    /// The periodicity numbers under the name the covenant agreements use (the same numbers as
    /// PeriodicityType; Annual is Yearly).
    /// </summary>
    public enum PeriodicityTypes
    {
        /// <summary>
        /// Each number is cast from PeriodicityType rather than written out, so renumbering that
        /// enum carries over here at compile time.
        /// </summary>
        Daily = (int)PeriodicityType.Daily,
        Weekly = (int)PeriodicityType.Weekly,
        Monthly = (int)PeriodicityType.Monthly,
        Annual = (int)PeriodicityType.Yearly
    }

    /// <summary>
    /// Which document types a list takes, by XConfigDocumentsTypes.DocumentType: the issued
    /// ones are the sales documents.
    /// </summary>
    public enum XConfigDocumentsCreation
    {
        /// <summary>
        /// The constant is evaluated at compile time from EDocumentType.Sales, so the two always
        /// stay equal whatever that number is.
        /// </summary>
        Issued = (int)EDocumentType.Sales
    }

    /// <summary>
    /// The priority of a user task (UserTask.Priority, 0 when not set), shown by its display name.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum UserTasksPriorityType
    {
    }

    /// <summary>
    /// Starts at 1, leaving 0 unnamed.
    /// </summary>
    public enum NotificationTarget
    {
        General = 1,
        Terminal = 2,
        User = 3
    }

    /// <summary>
    /// Numbered 1 to 3 with no 0 member, so an unset value is none of the three.
    /// </summary>
    public enum ReportCreationMode
    {
       View=1 , 
       Menu=2 ,
       NewView=3
    }

    /// <summary>
    /// DocumentType is 1 and Detail is 2; 0 has no member.
    /// </summary>
    public enum StockCalculusDefinition
    {
        [EnumDisplayName(39021)]//Tipo de Documento
        DocumentType=1,
        [EnumDisplayName(39022)]//Detalhe
        Detail=2
    }

    /// <summary>
    /// Implicit numbers run from Blank 0 to VeryStrong 5 in rising strength, so scores compare with
    /// &lt; and &gt;: Medium (3) &gt;= Weak (2). Adding a level in the middle shifts the numbers
    /// after it. No TypeConverter attribute is applied here.
    /// </summary>
    public enum PasswordScore
    {
        [EnumDisplayName(39900)]//Blank
        Blank,
        [EnumDisplayName(39901)]//VeryWeak
        VeryWeak,
        [EnumDisplayName(39902)]//Weak
        Weak,
        [EnumDisplayName(39903)]//Medium
        Medium,
        [EnumDisplayName(39904)]//Strong
        Strong,
        [EnumDisplayName(39905)]//VeryStrong
        VeryStrong
    }

    /// <summary>
    /// NewInput is 0, the default. CheckSelection and Match share Verify's 1, so they compare equal
    /// to Verify, and ToString on 1 may return any of the three names. A switch can list only one
    /// of them, since the others would be duplicate case labels.
    /// </summary>
    public enum PasswordSelectionMode
    {
        NewInput = 0,
        Verify = 1,
        Change = 2,
        // Other names for Verify: the typed password is checked against the given ones.
        CheckSelection = Verify,
        Match = Verify
    }

    /// <summary>
    /// Numbered 1 to 4; 0 is unnamed.
    /// </summary>
    public enum SchedulerRefresh
    {
        Appointments=1,
        Users=2,
        Clients=3,
        Items=4
    }

    /// <summary>
    /// Default is 0, so an unset value means Default; DefinedByUser is 1.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum QuantityDecimalsType
    {
        [EnumDisplayName(32093)]
        Default,
        [EnumDisplayName(32094)]
        DefinedByUser
    }

    /// <summary>
    /// Undefined is 0 and Line1 to Line5 take 1 to 5 implicitly, so a line's number equals its enum
    /// value: Line3 is 3.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PriceLines
    {
        [EnumDisplayName(12333)]
        Undefined = 0,
        [EnumDisplayName(30487)]
        Line1,
        [EnumDisplayName(30488)]
        Line2,
        [EnumDisplayName(30489)]
        Line3,
        [EnumDisplayName(30490)]
        Line4,
        [EnumDisplayName(30491)]
        Line5
    }


    /// <summary>
    /// Uses the same numbering as PriceLines, 0 and then Line1 to Line5 as 1 to 5, so a cast
    /// between the two keeps the line number. The 0 member is named Default here and has its own
    /// display number.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PricePriceLines
    {
        [EnumDisplayName(36757)]
        Default = 0,
        [EnumDisplayName(36758)]
        Line1,
        [EnumDisplayName(36759)]
        Line2,
        [EnumDisplayName(36760)]
        Line3,
        [EnumDisplayName(36761)]
        Line4,
        [EnumDisplayName(36762)]
        Line5
    }

    /// <summary>
    /// The letters take 0 to 5 in written order, M 0 through B 5. Unlike its neighbours it has no
    /// TypeConverter attribute. The spaces inside some attribute arguments change nothing.
    /// </summary>
    public enum ProductCategory
    {
        [EnumDisplayName(32008)]
        M,
        [EnumDisplayName( 32009)]
        P,
        [EnumDisplayName( 32010)]
        A,
        [EnumDisplayName(32011)]
        S,
        [EnumDisplayName(32012)]
        T,
        [EnumDisplayName(40755)]
        B
    }

    /// <summary>
    /// Numbered 1 to 4 with no 0 member.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum MoveDirection
    {
        [EnumDisplayName(30131)]
        Left = 1,
        [EnumDisplayName( 30132)]
        Right = 2,
        [EnumDisplayName( 30133)]
        Up = 3,
        [EnumDisplayName( 30134)]
        Down = 4
    }

    /// <summary>
    /// Implicit numbers are Cash 0, Card 1 and Other 2, so Cash is the default of an unset field.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PaymentTypeGroup
    {
        [EnumDisplayName(30135)]
        Cash,
        [EnumDisplayName(30136)]
        Card,
        [EnumDisplayName(30137)]
        Other
    }

    /// <summary>
    /// Numbered 1 to 4; no 0 member.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ResizeButton
    {
        [EnumDisplayName(30138)]//Aumentar Largura
        IncreaseWidth = 1,
        [EnumDisplayName(30139)]//Diminuir Largura
        DecreaseWidth=2,
        [EnumDisplayName(30140)]//Aumentar Altura
        IncreaseHeight=3,
        [EnumDisplayName(30141)]//Diminuir Altura
        DecreaseHeight=4
    }

    /// <summary>
    /// Every number here is implicit, NA 0 through TA 19 in written order, so a new member belongs
    /// at the end; inserting one earlier renumbers every member after it. RB, PX, MW, GA and TA
    /// carry LicenseCountryVisibility with country codes, and MW and GA also carry ModuleActive
    /// with a license module. PX, MW and GA use literal display text instead of a number.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PaymentMechanism
    {
        [EnumDisplayName(30762)]
        NA,
        [EnumDisplayName(30763)]
        CC,
        [EnumDisplayName(30764)]
        CD,
        [EnumDisplayName(30765)]
        CH,
        [EnumDisplayName( 30766)]
        CS,
        [EnumDisplayName(30767)]
        LC,
        [EnumDisplayName(30768)]
        MB,
        [EnumDisplayName(30769)]
        NU,
        [EnumDisplayName(30770)]
        PR,
        [EnumDisplayName(30771)]
        TB,
        [EnumDisplayName(30772)]
        TR,
        [EnumDisplayName(30773)]
        CO,
        [EnumDisplayName(30774)]
        DE,
        [EnumDisplayName(30775)]
        OU,
        [EnumDisplayName(32926)]
        [LicenseCountryVisibility(CountryCode.Portugal, CountryCode.Espanha)]
        RB,
        [EnumDisplayName(39248)]
        CI,
        [EnumDisplayName("Pix")]
        [LicenseCountryVisibility(CountryCode.Brasil)]
        PX,
        [EnumDisplayName("MB Way")]
        [LicenseCountryVisibility(CountryCode.Portugal)]
        [ModuleActive(LicenseModules.MBWayPayment)]
        MW,

        [EnumDisplayName("Guita")]
        [LicenseCountryVisibility(CountryCode.Angola)]
        [ModuleActive(LicenseModules.GuitaPayment)]
        GA,
        [EnumDisplayName(46677)]
        [LicenseCountryVisibility(CountryCode.Brasil)]
        TA,
    }

    /// <summary>
    /// DaysAfterDate is 0, DayOfTheWeek 1 and DayOfTheMonthAfter 2. Days is the same 0, so it
    /// compares equal to DaysAfterDate, and a switch cannot list both.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PaymentModeType
    {
        [EnumDisplayName(39868)]
        DaysAfterDate=0,
        [EnumDisplayName(39869)]
        DayOfTheWeek=1,
        [EnumDisplayName(39870)]
        DayOfTheMonthAfter=2,
        /// <summary>
        /// The name the payment mode code gives DaysAfterDate (due a number of days after the date).
        /// </summary>
        Days=DaysAfterDate
    }

    /// <summary>
    /// Sunday 0 to Saturday 6 are the same numbers System.DayOfWeek uses, so
    /// (PaymentModeDayOfTheWeek)date.DayOfWeek gives the matching day; Wednesday is 3 in both.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PaymentModeDayOfTheWeek
    {
        [EnumDisplayName(31848)]
        Sunday=0,
        [EnumDisplayName(31849)]
        Monday=1,
        [EnumDisplayName(31850)]
        Tuesday=2,
        [EnumDisplayName(31851)]
        Wednesday=3,
        [EnumDisplayName(31852)]
        Thursday=4,
        [EnumDisplayName(31853)]
        Friday=5,
        [EnumDisplayName(31854)]
        Saturday=6
    }

    /// <summary>
    /// Daily is 1, Monthly 2 and Yearly 3. This is not the numbering of PeriodicityType, where
    /// Monthly is 3, so convert between them by name.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PeriodicityUnity
    {
        [EnumDisplayName(10338)]
        Daily=1,
        [EnumDisplayName(31604)]
        Monthly=2,
        [EnumDisplayName(35989)]
        Yearly=3
    }

    /// <summary>
    /// Request is 0 and Payload is 1.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum QeroErrorSource
    {
        [EnumDisplayName(30278)]
        Request = 0,
        [EnumDisplayName(45041)]
        Payload = 1
    }

    #region QERO

    /// <summary>
    /// Add is 0, Remove 1 and Set 2; Add is the default of an unset value.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum QeroPointMovementType
    {
        Add = 0,
        Remove = 1,
        Set = 2
    }

    /// <summary>
    /// Numbered 1 to 3; 0 has no member.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum QeroGetSubscriberEnum
    {
        SecondaryId = 1, //Telefone
        Email = 2, //Email
        TerciaryId = 3 //NIF
    }

    /// <summary>
    /// Numbered 1 to 4 with no 0 member. Qero shows literal text, while the others use numbers.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PointsDiscountType
    {
        [EnumDisplayName(37079)]//Imediato
        Immediate = 1,
        [EnumDisplayName(37080)]//Voucher
        Voucher = 2,
        [EnumDisplayName(37107)]//CheckingAccount
        CheckingAccount = 3,
        [EnumDisplayName("Qero")]
        Qero = 4
    }

    /// <summary>
    /// Header is 0, so an unset value means Header.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PointsConfigCriteriaType
    {
        [EnumDisplayName(36923)]//Cabeçalho
        Header = 0,
        [EnumDisplayName(36924)]//DefaultDetailsWithItemSearchCriteria
        DefaultDetailsWithItemSearchCriteria = 1,
        [EnumDisplayName(36925)]//DefaultDetailsWithFamilySearchCriteria
        DefaultDetailsWithFamilySearchCriteria = 2
    }

    /// <summary>
    /// Runs from User 0 to Voucher 3 in written order.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum QeroManualPointMovementReason
    {
        User = 0,
        Integration = 1,
        Campaign = 2,
        Voucher = 3,
    }

    /// <summary>
    /// None 0 is the default; Buy 1 to Manual 4 follow.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum QeroMovementType
    {
        [EnumDisplayName(45042)]
        None = 0,
        [EnumDisplayName(45043)]
        Buy = 1,
        [EnumDisplayName(45044)]
        Return = 2,
        [EnumDisplayName(45045)]
        Hold = 3,
        [EnumDisplayName(45046)]
        Manual = 4,
    }

    #endregion

    /// <summary>
    /// UseWarehouseSettings is 0, so a new or unset value defers to the warehouse. It shares
    /// display number 32003 with NegativeStockPermissionFlag.UseWarehouseSettings. Notify 1 and
    /// DontNotity 2 follow implicitly.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum MinimumStockWarningFlag
    {
        [EnumDisplayName(32003)]
        UseWarehouseSettings = 0,
        [EnumDisplayName(32004)]
        Notify,
        [EnumDisplayName(32005)]
        DontNotity
    }

    /// <summary>
    /// Follows the same layout as MinimumStockWarningFlag: 0 defers to the warehouse, then Allowed
    /// is 1 and NotAllowed is 2.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum NegativeStockPermissionFlag
    {
        [EnumDisplayName(32003)]
        UseWarehouseSettings = 0,
        [EnumDisplayName(32006)]
        Allowed,
        [EnumDisplayName(32007)]
        NotAllowed
    }

    /// <summary>
    /// Left is 0, Right 1, Top 2, Bottom 3 and Center 4.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum Position
    {
        [EnumDisplayName(30279)]//Esquerda
        Left = 0,
        [EnumDisplayName(30280)]//Direita
        Right = 1,
        [EnumDisplayName(30281)]//Topo
        Top = 2,
        [EnumDisplayName(30282)]//Fundo
        Bottom = 3,
        [EnumDisplayName(30283)]//Centro
        Center =4
    }

    /// <summary>
    /// Only three distinct numbers exist. Document, ByDocument and SalesDocument are 1;
    /// GroupedDocument, GroupedDocs and ByGuidList are 2; Account is 3. Names sharing a number
    /// compare equal, and ToString on 1 or 2 may return any name of its group.
    /// </summary>
    public enum MBDocReferenceRelationType
    {
        Document = 1,
        GroupedDocument = 2,
        /// <summary>
        /// Other names used by the report library; Account takes a number of its own.
        /// </summary>
        ByDocument = Document,
        SalesDocument = Document,
        GroupedDocs = GroupedDocument,
        ByGuidList = GroupedDocument,
        Account = 3,
    }

    /// <summary>
    /// Male is 0 and Female 1, so Male is the default of an unset field.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum Sex
    {
        [EnumDisplayName(30241)]
        Male=0,
        [EnumDisplayName(30242)]
        Female=1
    }

    /// <summary>
    /// Item is 0 and Family 1.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PromoType
    {
        [EnumDisplayName(30129)]
        Item,
        [EnumDisplayName(30130)]
        Family
    }

    /// <summary>
    /// Null is 0, Regist 1 and Item 2. Null is only a member name; its value is the number 0, not a
    /// null reference.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum OfferType
    {
        [EnumDisplayName(30258)]
        Null=0,
        [EnumDisplayName(30259)]
        Regist=1,
        [EnumDisplayName(30260)]
        Item=2
    }

    /// <summary>
    /// None 0 is the default; Manual is 1 and Automatic 2.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum OfferMethod
    {
        [EnumDisplayName(30255)]
        None=0,
        [EnumDisplayName(30256)]
        Manual=1,
        [EnumDisplayName(30257)]
        Automatic=2
    }

    /// <summary>
    /// Self is CurrenUser's 1, so the two compare equal; AllUsers 0 is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PermissionTypes
    {
        AllUsers = 0,
        CurrenUser=1,
        UserGroups=2,
        Self = CurrenUser
    }

    /// <summary>
    /// Numbered 0 to 5. PrepaidCardSimplified comes last at 5 rather than next to PrepaidCard at 3.
    /// </summary>
    public enum SeriesDiscountType
    {
        NormalCard=0,
        InternalConsumptionCard=1,
        VIPCard=2,
        PrepaidCard=3,
        Table=4,
        PrepaidCardSimplified = 5
    }

    /// <summary>
    /// The nonzero values are separate bits, 1, 2 and Email2 = 2 &lt;&lt; 1 = 4, so combined
    /// choices stay distinct: ContactEmail | Email2 is 5, and 5 &amp; Email1 is 0. With no Flags
    /// attribute, ToString on 5 gives "5", not the names.
    /// </summary>
    public enum SendEmailContacts
    {
        None = 0,
        ContactEmail = 1,
        Email1 = 2,
        Email2 = Email1 << 1
    }

    /// <summary>
    /// Recipients is 0, CC_Recipients 1 and BCC_Recipients 2.
    /// </summary>
    public enum RecipientType
    {
        Recipients = 0,
        CC_Recipients = 1,
        BCC_Recipients = 2
    }

    /// <summary>
    /// Every member has an explicit number, 0 to 67 with no gaps, so new reports go at 68 and up.
    /// The members from InternalConsumptionByEmp (47) on have no EnumDisplayName, unlike those
    /// before them.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ReportType
    {
        [EnumDisplayName(30188)]//Total por Dia
        TotalPerDay=0,
        [EnumDisplayName(30189)]//Top Mesas
        TopTable=1,
        [EnumDisplayName(30190)]//Top Caixas por Horas abertura
        TopRegistryOpenHours=2,
        [EnumDisplayName(30191)]//Top Caixas por Horas Fecho
        TopRegistryClosingHours=3,
        [EnumDisplayName(30192)]//Top Empregados Abertura
        TopEmployeeOpening=4,
        [EnumDisplayName(30193)]//Top Empregado Fecho
        TopEmployeeClosing=5,
        [EnumDisplayName(30194)]//Tabela Média Capacidade
        AverageCapacityTable=6,
        [EnumDisplayName(30195)]//Reumo de Documentos
        InvoiceResume=7,
        [EnumDisplayName(30196)]//Média de consumo por Pessoa
        AverageConsumptionByHead=8,
        [EnumDisplayName(30197)]// PLUTotalByYear
        PLUTotalByYear=9,
        [EnumDisplayName(30198)]//PLUTotalByMonth
        PLUTotalByMonth=10,
        [EnumDisplayName(30199)]//TotalPerSone
        TotalPerSone=11,
        [EnumDisplayName(30200)]//TotalPerBar
        TotalPerBar=12,
        [EnumDisplayName(30201)]//TotalByGroup
        TotalByGroup=13,
        [EnumDisplayName(30202)]//Total PLU por Termianl
        PLUTotalByBar=14,
        [EnumDisplayName(30203)]//Total Facturacao
        TotalInvoices=15,
        [EnumDisplayName(30204)]//Total de Movimentos
        TotalMoviments=16,
        [EnumDisplayName(30205)]//Total De Caixa Por Terminal
        TotalByTerminal=17,
        [EnumDisplayName(30206)]//Total De Mesas Abertas
        OpenTables=18,
        [EnumDisplayName(30207)]//Total de Ofertas
        TotalOffer=19,
        [EnumDisplayName(30208)]//Relatorio lucros
        ProfitReport=20,
        [EnumDisplayName(30209)]//Relatorio IVA
        ServiceTaxReport=21,
        [EnumDisplayName(30210)]//Total por PLU
        TotalPLU=22,
        [EnumDisplayName(30211)]//Total Moviemnt por Salesman
        TotalBySalesman=23,
        [EnumDisplayName(30212)]//Vendas por Salesman
        SalesBySalesman=24,
        [EnumDisplayName(30213)]//Balancete dos Clientes
        CustomerBalance=25,
        [EnumDisplayName(30214)]//Vendas por Cliente
        CustomerSales=26,
        [EnumDisplayName(30215)]//CHeckingByEmp
        EmployeeChecking=27,
        [EnumDisplayName(30216)]//TotalCustomerHoldingTaxes
        TotalCustomerHoldingTaxes=28,
        [EnumDisplayName(30217)]//Total Assinado
        TotalSigned=29,
        [EnumDisplayName(30218)]//Avisos de Liquidação
        LiquidationWarning=30,
        [EnumDisplayName(30219)]//Antiguidade de Saldos
        AgeBalances=31,
        [EnumDisplayName(30220)]//Balanço Final
        BalanceSheet=32,
        [EnumDisplayName(30221)]//Entregas por Matriculas
        DeliveryByDeliveryMan=33,
        [EnumDisplayName(30222)]//Resumo dos movimentos por cliente
        CustomerTotalSummary=34,
        [EnumDisplayName(30223)]//Extrato de Conta
        CardExtract=35,
        [EnumDisplayName(30224)]//Resumo Vendas por Vendedores
        SalesmanResume=36,
        [EnumDisplayName(30225)]//ATDocCodes
        AtDocCodes=37,
        [EnumDisplayName(30226)]//ItemComposition
        ItemComposition=38,
        [EnumDisplayName(30227)]//Movimentos anulados por utilizador
        AnnulledMovementsByUser=39,
        [EnumDisplayName(30228)]//Total por formas de pagamento e terminal
        TotalCashierByPaymentType=40,
        [EnumDisplayName(30229)]//Descontos Por Utilizador
        DescountByUser=41,
        [EnumDisplayName(30230)]//Mesas Reabertas
        ReopenTable=42,
        [EnumDisplayName(30231)]//Stock Atual
        CurrentStock=43,
        [EnumDisplayName(30232)]//Total Por Forma de Pagamento
        TotalByPaymentType=44,
        [EnumDisplayName(30233)]//Balancete Detalhado de Clientes
        CustomerDetailedBalance=45,
        [EnumDisplayName(30234)]//Total de oferta Por terminal
        TotalOfferByBar=46,
        InternalConsumptionByEmp=47,
        InternalConsumptionDetail=48,
        CheckingByEmployee=49,
        TotDia=50,
        MovDia=51,
        MovAnul=52,
        TotalItemsByItemGroup=53,
        DeliveryReport=54,
        TotalUserCommission=55,
        CheckingByEmployeeGrouped=56,
        TotalByRP=57,
        DetailsByRP=58,
        BRSalesSat=59,
        ItemList=60,
        GDPRConsentment=61,
        FuctionLogReport=62,
        OperationLogReport=63,
        ExportationLogReport=64,
        ItemContractSalesReport = 65,
        ItemContractSalesDetailsReport=66,
        CashierMovements=67
    }
    /// <summary>
    /// Implicit numbers run from Sales 0 to Others 8. Others sits last, so a group inserted before
    /// it changes its number.
    /// </summary>
    public enum ReportGroups
    {
        Sales,
        Purchase,
        Stock,
        CheckingAccount,
        Accountancy,
        Treasury,
        UserTasks,
        SAT,
        Others
    }

    /// <summary>
    /// Events is 0 and Time 1.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum AnimationRunType
    {
        [EnumDisplayName(30274)]//Eventos
        Events,
        [EnumDisplayName(30275)]//Tempo
        Time
    }

    /// <summary>
    /// NotSpecified 0 is the default; the rest follow as 1 to 7 in written order, with no display
    /// names.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum MaskTypes
    {
        NotSpecified,
        Item,
        Table,
        User,
        Customer,
        Suplier,
        Function,
        Attribute
    }

    /// <summary>
    /// All is 0, so an unset value means all types; Entity is 1, User 2 and Item 3.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ResourcesTypes
    {
        [EnumDisplayName(14412)]
        All,
        [EnumDisplayName(37204)]//Entidade
        Entity,
        [EnumDisplayName(31122)]//Utilizador
        User,
        [EnumDisplayName(1054)]//Artigos
        Item
    }

    /// <summary>
    /// Each value is a char constant widened to int, so (int)Active is 65 and (char)state gives the
    /// letter back. A one-letter code converts with (SeriesCommunicationState)code[0]; for example,
    /// 'F' gives Finished.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SeriesCommunicationState
    {
        [EnumDisplayName("Sem Estado")]
        Undefined = 'U',
        [EnumDisplayName("Ativo")]
        Active = 'A',
        [EnumDisplayName("Anulado")]
        Canceled = 'N',
        [EnumDisplayName("Finalizado")]
        Finished = 'F'
    } 

    /// <summary>
    /// Register is 1, Cancel 2 and Finish 3; there is no 0 member.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SeriesCommunicationOperation
    {
        Register = 1,
        Cancel = 2,
        Finish = 3
    }
    
    /// <summary>
    /// Numbered 1 to 5, with no 0.
    /// </summary>
    public enum OptionRecalcStock
    {
        RecalculationIntegrate = 1,
        RecalculationAccumulated = 2,
        RecalculationLastAndAverageCostPrice = 3,
        RecalculationBatches = 4,
        RecalculationItemIssues = 5
    }

    /// <summary>
    /// None 0 is the default, followed by 1 to 4 in written order.
    /// </summary>
    public enum OptionRepeatItemStock
    {
        None,
        ReplaceOldItem,
        AddQuantityToOldItem,
        AddQuantityToNewItem,
        UseMostRecent
    }

    /// <summary>
    /// AllItems 0 is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum StockActivateOption
    {
        AllItems=0,
        ItemsWithoutFactsheet=1,
        ItemsWithFactsheet=2
    }
    /// <summary>
    /// NoneCriteria is listed last but is 0, so it is the default. Written order does not set
    /// numbers when they are explicit.
    /// </summary>
    public enum PrintLabelsCriteria
    {
        DocumentsDetails = 1,	//pre-lab
        ItemsCreatedIntervalDates = 2, //pre-int
        ItemsTempPrices = 3,	//pre-tmp
        ItemsPromoPrices = 4,	//pre-prom
        ItemsTaxChange = 5, //pre-taxs
        NoneCriteria = 0 //Separador
    }

    /// <summary>
    /// NoResponse 0 is the default of an unset response; the others take 1 to 5 in written order.
    /// </summary>
    public enum MessageResponse
    {
        NoResponse,
        Ok,
        Yes,
        No,
        Retry,
        Cancel
    }

    /// <summary>
    /// Error is 0, so an unset type reads as Error.
    /// </summary>
    public enum MessageType
    {
        Error,
        Question,
        Information,
        Exclamation,
        Success
    }

    /// <summary>
    /// FixedNumber is 0 and BasedOn is 1.
    /// </summary>
    public enum PrintLabelsNumberPrint
    {
        FixedNumber = 0,
        BasedOn = 1
    }

    /// <summary>
    /// Sales is 0, Purchase 1 and Stock 3. Because 2 has no member, a cast from 2 gives an unnamed
    /// value that ToString prints as "2". Stock has no display name.
    /// </summary>
    public enum PrintLabelsEDocumentType
    {
        [EnumDisplayName(32253)]//Vendas
        Sales=0,
        [EnumDisplayName(32254)]//Compras
        Purchase =1,
        Stock =3
    }

    /// <summary>
    /// None 0 is the default; MultipleOf is 1 and EndingWith 2.
    /// </summary>
    public enum RoundingTypeEnum
    {
        [EnumDisplayName(32258)]
        None = 0,
        [EnumDisplayName(32259)]
        MultipleOf = 1,
        [EnumDisplayName(32260)]
        EndingWith = 2
    }

    /// <summary>
    /// Receives the DbUniversal context to save through, the document-type key id, and the settings
    /// already serialized to a string. Any method with this signature can be passed.
    /// </summary>
    public delegate void SaveDocFieldSettingsDelegate(DbUniversal context, string docTypeKeyId, string serializedSettings);

    /// <summary>
    /// Takes the context and the LayoutBase list to save.
    /// </summary>
    public delegate void SaveLayoutsDelegate(DbUniversal context, List<LayoutBase> data);

    /// <summary>
    /// Takes the context and the DynamicReportBase list to save.
    /// </summary>
    public delegate void SaveReportsDelegate(DbUniversal context, List<DynamicReportBase> data);

    /// <summary>
    /// Takes the context and Guid-to-string pairs as a list, which, unlike a dictionary, may hold
    /// the same Guid more than once.
    /// </summary>
    public delegate void SaveReportReferenceDelegate(DbUniversal context, List<KeyValuePair<Guid, string>> references);

    /// <summary>
    /// Forms two groups of three, 1 to 3 and 10 to 12, with 4 to 9 unnamed; within each group the
    /// numbers rise by one.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum LicensesType
    {
        XDRestEasy = 1,
        XDRestMedium = 2,
        XDRestPremium = 3,
        XDPosEasy = 10,
        XDPosMedium = 11,
        XDPosPremium = 12
    }

    /// <summary>
    /// Implicit numbers run 0 to 3 in written order, so Version_1_01 is 0 and is the default. The
    /// numbers are not the version digits.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SaftPTVersion
    {
        Version_1_01,
        Version_1_02,
        Version_1_03,
        Version_1_04
    }

    /// <summary>
    /// WeakMargin is 0 and StrongMargin 1.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum MarginType
    {
        [EnumDisplayName(31903)]//Margem Fraca
        WeakMargin = 0,
        [EnumDisplayName(31904)]//Margem Forte
        StrongMargin = 1
    }

    /// <summary>
    /// Each member other than None is its own bit, 1 &lt;&lt; 0 to 1 &lt;&lt; 9, so one value holds
    /// several statuses. Warning | Paid is 2 + 64 = 66, and with Flags ToString gives "Warning,
    /// Paid". Test a status with (status &amp; ObjectStatus.Paid) != 0 or HasFlag; HasFlag(None) is
    /// always true.
    /// </summary>
    [Flags]
    public enum ObjectStatus
    {
        None = 0,
        Info = 1 << 0,
        Warning = 1 << 1,
        Error = 1 << 2,
        ContractConsumption = 1 << 3,
        ItemOfferOrDiscount = 1 << 4,
        PaymentOverdue = 1 << 5,
        Paid = 1 << 6,
        NewItem = 1 << 7,
        SalePriceChanged = 1 << 8,
        CostPriceChanged = 1 << 9

    }

    /// <summary>
    /// NotFixed 0 is the default; 1 to 6 follow.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DCBankAccountConefigFixedFileData
    {
        NotFixed = 0,
        Name = 1,
        Address = 2,
        Postal = 3,
        City = 4,
        VAT = 5,
        Finantial = 6
    }

    /// <summary>
    /// The letter members take 0 to 5 in written order, P 0 through EI 5.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SourceBilling
    {
        [EnumDisplayName(30962)]
        P,
        [EnumDisplayName(30963)]
        I,
        [EnumDisplayName(30964)]
        M,
        [EnumDisplayName(30965)]
        D,
        [EnumDisplayName(38869)]
        Z,
        [EnumDisplayName(40097)]
        EI
    }


    /// <summary>
    /// FRST is 1 and RCUR 3, with 2 unnamed. The member names are the SEPA sequence type codes, so
    /// ToString yields the code text.
    /// </summary>
    public enum SepaSequenceType
    {
        /// Automatic direct debit
        FRST = 1,
        /// Recurrent direct debit
        RCUR = 3
    }


    /// <summary>
    /// All is 1 and FiscalOnly 2; 0 has no member.
    /// </summary>
    public enum PDFSigningOption
    {
        /// Signing all documents
        All = 1,
        /// Signing fiscal documents only 
        FiscalOnly = 2
    }

    /// <summary>
    /// List 0 is the default and Individual is 1. There is no TypeConverter attribute.
    /// </summary>
    public enum SearchTypeEnum
    {
        [EnumDisplayName(36931)]//Listagem
        List,
        [EnumDisplayName(36932)]//Individual
        Individual
    }
    /// <summary>
    /// Undefined 0 is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum RMAType
    {
        [EnumDisplayName(37458)]//Indefinido
        Undefined,
        [EnumDisplayName(37456)]//Equipamento
        Equipment,
        [EnumDisplayName(37457)]//Peça
        Component
    }

    /// <summary>
    /// Numbered 1 and 2, with no 0 member.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SalesmanDocConverterOption
    {
        [EnumDisplayName(39887)] //Documento Atual
        SalesmanCurrentDoc = 1,
        [EnumDisplayName(39888)] //Documento de Origem
        SalesmanOriginDoc = 2
    }

    /// <summary>
    /// Standby is 0, Processing 1 and Finalized 2. InProduction equals 1 and Closed equals 2, so
    /// they compare equal to those members and cannot appear as separate switch cases.
    /// </summary>
    public enum ProductionState
    {
        [EnumDisplayName(39762)]//Parado
        Standby,
        [EnumDisplayName(39763)]//Em Processamento
        Processing,
        [EnumDisplayName(39764)]//Terminada
        Finalized,
        // Other names: an order in production is being processed, a closed one is finished.
        InProduction = Processing,
        Closed = Finalized
    }

    /// <summary>
    /// Implicit numbers run 0 to 3 in written order; SelectedDocDetails is the default.
    /// </summary>
    public enum CreateWorkOrderAutomation
    {
        SelectedDocDetails,
        SelectedDocDetailsByUniqueItem,
        SelectedDoc,
        ItemDetail
        
    }

    /// <summary>
    /// None is -1, so the default 0 of an unset field is Pending, not None. Numbers 6 to 8 are
    /// unnamed, and Unknown is 9.
    /// </summary>
    public enum NFCeStatus
    {
        None = -1,
        Pending = 0, //Pendente de Envio (por pôr no maanager centralizado para o Armazenaar)
        Contingency = 1, //Gerado Offline => Enviar e verificar na SEFAZ RS
        Sent = 2, //Gerado pela Internet => Tem Numero e Protocolo Válido
        Canceled = 3, //Cancelada
        Archived = 4, //Arquivada, gerou files de NFCe de qualquer um dos estados anteriores
        ArchivedError = 5, //Erro ao Arquivar
        Unknown = 9 //Estado Desconhecido => Tem Numero e NSU mas o código não é válido.
    }

    /// <summary>
    /// V007 is 0 and V008 is 1.
    /// </summary>
    public enum SatBrVersion
    {
        V007,
        V008
    }

    /// <summary>
    /// Numbers are explicit and not in written order: the member numbered 6 sits between 2 and 3,
    /// 11 is unnamed, and the last is 14. Only SatClient has a display name.
    /// </summary>
    public enum SatDllEnum
    {
        Outros = 0,
        Dimep = 1,
        Nitere = 2,
        Bematech = 6,
        Tanca = 3,
        Gertec = 4,
        Epson = 5,
        Elgin = 7,
        Sweda = 8,
        Daruma = 9,
        ElginII = 10,
        ControlId = 12,
        EasySat = 13,
        [EnumDisplayName("SAT de Rede")]
        SatClient = 14
    }

    /// <summary>
    /// PLine1 to PLine5 are 1 to 5, the same numbers as PriceLines.Line1 to Line5, with no 0
    /// member.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SclalePLUsPrices
    {
        [EnumDisplayName(31857)]
        PLine1 = 1,
        [EnumDisplayName(31858)]
        PLine2 = 2,
        [EnumDisplayName(31859)]
        PLine3 = 3,
        [EnumDisplayName(31860)]
        PLine4 = 4,
        [EnumDisplayName(31861)]
        PLine5 = 5
    }

    /// <summary>
    /// Matches SclalePLUsPrices plus None 0, with the same display numbers for each line, so a line
    /// value casts between the two unchanged.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SclalePLUsPricesOffer
    {
        [EnumDisplayName(37278)]
        None = 0,
        [EnumDisplayName(31857)]
        PLine1 = 1,
        [EnumDisplayName(31858)]
        PLine2 = 2,
        [EnumDisplayName(31859)]
        PLine3 = 3,
        [EnumDisplayName(31860)]
        PLine4 = 4,
        [EnumDisplayName(31861)]
        PLine5 = 5
    }

    /// <summary>
    /// Each named modifier is a bit: bits 0 to 12 are Shift to Button5, then come 26 to 28 and 30,
    /// while bits 13 to 25 and 29 are unnamed. There is no Flags attribute, so ToString of a
    /// combination prints a number.
    /// </summary>
    public enum KeyboardModifier : int
    {
        None = 0,
        [EnumDisplayName("Shift")]
        ShiftMask = 1 << 0,
        [EnumDisplayName("Lock")]
        LockMask = 1 << 1,
        [EnumDisplayName("Ctrl")]
        ControlMask = 1 << 2,
        [EnumDisplayName("Alt")]
        Mod1Mask = 1 << 3,
        [EnumDisplayName("Mod2")]
        Mod2Mask = 1 << 4,
        [EnumDisplayName("Mod3")]
        Mod3Mask = 1 << 5,
        [EnumDisplayName("Mod4")]
        Mod4Mask = 1 << 6,
        [EnumDisplayName("AltGr")]
        Mod5Mask = 1 << 7,
        [EnumDisplayName("Button1")]
        Button1Mask = 1 << 8,
        [EnumDisplayName("Button2")]
        Button2Mask = 1 << 9,
        [EnumDisplayName("Button3")]
        Button3Mask = 1 << 10,
        [EnumDisplayName("Button4")]
        Button4Mask = 1 << 11,
        [EnumDisplayName("Button5")]
        Button5Mask = 1 << 12,
        [EnumDisplayName("Win")]
        SuperMask = 1 << 26,
        [EnumDisplayName("Hyper")]
        HyperMask = 1 << 27,
        [EnumDisplayName("Meta")]
        MetaMask = 1 << 28,
        [EnumDisplayName("Release")]
        ReleaseMask = 1 << 30,
        /// <summary>
        /// Joins bits 0 to 12 and 30, 0x1FFF | 0x40000000 = 1073750015, and leaves out Super, Hyper
        /// and Meta. For example, (ControlMask | SuperMask) &amp; ModifierMask is ControlMask, 4.
        /// </summary>
        [EnumDisplayName("Modifier")]
        ModifierMask = ShiftMask | LockMask | ControlMask | Mod1Mask |
              Mod2Mask | Mod3Mask | Mod4Mask | Mod5Mask | Button1Mask | Button2Mask |
              Button3Mask | Button4Mask | Button5Mask | ReleaseMask
    }

    /// <summary>
    /// Explicit numbers run 0 to 14 in order; TestConnection is 0 and so is the default.
    /// </summary>
    public enum ScaleFunctionId
    {
        TestConnection = 0,
        LoadPLUs = 1,
        ReadTickets = 2,
        LoadHeaders = 3,
        SaveHeaders = 4,
        LoadAdvertising = 5,
        SaveAdvertising = 6,
        SavePLU = 7,
        SavePLUKey = 8,
        SaveFamilies = 9,
        SaveTaxGroup = 10,
        SaveBarcode = 11,
        SaveSalesman = 12,
        Reset = 13,
        ReadFromDisplay = 14
    }

    /// <summary>
    /// Left is 0 and Top is 1.
    /// </summary>
    public enum LabelPosition
    {
        Left,
        Top
    }

    /// <summary>
    /// X equals Horizontal (0) and Y equals Vertical (1), so either name works in comparisons, but
    /// not both in one switch.
    /// </summary>
    public enum MeasureDirection
    {
        Horizontal,
        Vertical,
        X = Horizontal,
        Y = Vertical
    }

    /// <summary>
    /// Network is 0 and Database is 1.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SyncType
    {
        [EnumDisplayName(31953)]
        Network,
        [EnumDisplayName(4038)]
        Database
    }

    /// <summary>
    /// CORE is 0 and B2B is 1. The names match the SEPA direct debit local instrument codes, so
    /// ToString yields the code text.
    /// </summary>
    public enum LocalInstrumentCode
    {
        CORE,
        B2B
    }

    /// <summary>
    /// NotDefined 0 is the default; HTML is 1 and SMS is 2.
    /// </summary>
    public enum MailingType
    {
        /// not defined
        NotDefined = 0,
        /// HTML email
        HTML = 1,
        /// SMS
        SMS = 2
    }
}
