/*
 * Declares the shared enums, delegate signatures and small interfaces that the rest of the program
 * uses to describe entities, documents, reports and UI settings. Most enums give each member an
 * explicit number, and many attach an EnumDisplayName label and the EnumTypeConverter. Several
 * enums add extra names that share an existing value, so different spellings parse to the same
 * number. ExportDelegates is a static set of delegate fields that a host assigns and other code
 * then calls to load or save layouts, reports, charts and document-field settings. The interfaces
 * only declare members and carry no shared state.
 */
using MessagePack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Hooks that ExportDelegates exposes so layouts and reports can be loaded without this library
    /// depending on where they are stored.
    /// </summary>
    public delegate List<LayoutBase> GetLayoutsDelegate();
    /// <summary>
    /// Looks up one layout by its Guid; what comes back for an unknown Guid is decided by the
    /// assigned method.
    /// </summary>
    public delegate LayoutBase GetLayoutDelegate(Guid layoutGuid);
    /// <summary>
    /// Returns every dynamic report; ExportDelegates uses this same signature for both reports and
    /// charts.
    /// </summary>
    public delegate List<DynamicReportBase> GetReportsDelegate();
    /// <summary>
    /// Looks up one report or chart by Guid, depending on which ExportDelegates field the method is
    /// assigned to.
    /// </summary>
    public delegate DynamicReportBase GetReportDelegate(Guid guid);
    /// <summary>
    /// Returns Guid and string pairs for the report with the given Guid, so callers get several
    /// references from one call.
    /// </summary>
    public delegate List<KeyValuePair<Guid, string>> GetReportReferenceDelegate(Guid guid);
    /// <summary>
    /// Settings travel as a single string keyed by a document type's KeyId string, so the caller
    /// handles their format.
    /// </summary>
    public delegate string GetDocFieldSettingsDelegate(string docTypeKeyId);

    /// <summary>
    /// The numbers are explicit and not in sequence, so each member keeps its value when members
    /// are reordered or added. Unknown is 0, so an unset field, default(CertificationApplication),
    /// reads as Unknown.
    /// </summary>
    public enum CertificationApplication
    {
        /// <summary>
        /// The label matches the member name, and it is plain text without the "$" prefix.
        /// </summary>
        [EnumDisplayName("XDGC")]
        XDGC = 2123,

        /// <summary>
        /// The backslash is escaped in the C# literal, so the label holds one backslash:
        /// XDRest\Disco.
        /// </summary>
        [EnumDisplayName("XDRest\\Disco")]
        XDRest_Disco = 1522,

        [EnumDisplayName("XDPos")]
        XDPos = 1523,

        [EnumDisplayName("Desconhecido")]
        Unknown = 0,
    }

    /// <summary>
    /// EnumTypeConverter is attached so designers and property grids can show the EnumDisplayName
    /// text. Labels that start with "$" are keys for lookup, not text to show as written.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CheckingAccountType
    {
        /// <summary>
        /// Debit is 0, so an unset CheckingAccountType reads as Debit.
        /// </summary>
        [EnumDisplayName("$CheckingAccountType.Debit")]
        Debit = 0,

        [EnumDisplayName("$CheckingAccountType.Credit")]
        Credit = 1,
    }

    /// <summary>
    /// Default is 4, not 0, so default(ColumnHorizontalContentAlignment) gives Left rather than
    /// Default.
    /// </summary>
    public enum ColumnHorizontalContentAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Stretch = 3,
        Default = 4,
    }

    /// <summary>
    /// Normal is 0 and is the value of an unset ComplementType.
    /// </summary>
    public enum ComplementType
    {
        Normal = 0,
        Ration = 1,
        Dosage = 2,
        Alternative = 3,
        EcoTax = 4,
    }

    /// <summary>
    /// This enum has labels but no TypeConverter attribute, unlike CheckingAccountType.
    /// </summary>
    public enum CompositeDetailQuantityType
    {
        [EnumDisplayName("$CompositeDetailQuantityType.Fixed")]
        Fixed = 0,

        [EnumDisplayName("$CompositeDetailQuantityType.Ranged")]
        Ranged = 1,

        [EnumDisplayName("$CompositeDetailQuantityType.Unlimited")]
        Unlimited = 2,
    }

    /// <summary>
    /// The label keys use their own words (Artigo, AgrupPreco, Categoria), so renaming a member
    /// leaves its label unchanged. The numbers 0 to 2 are the same as in ItemContractDetailType.
    /// </summary>
    public enum CompositeDetailType
    {
        [EnumDisplayName("$CompositeDetailType.Artigo")]
        Item = 0,

        [EnumDisplayName("$CompositeDetailType.AgrupPreco")]
        ItemGroup = 1,

        [EnumDisplayName("$CompositeDetailType.Categoria")]
        ItemCategory = 2
    }

    /// <summary>
    /// RetailPrice1 to RetailPrice5 carry the values 1 to 5, so the value equals the price number;
    /// None is 0 and is the unset value.
    /// </summary>
    public enum CompositeDetailsPriceType
    {
        [EnumDisplayName("$CompositeDetailsPriceType.NonePrice")]
        None = 0,

        [EnumDisplayName("$CompositeDetailsPriceType.RetailPrice1")]
        RetailPrice1 = 1,

        [EnumDisplayName("$CompositeDetailsPriceType.RetailPrice2")]
        RetailPrice2 = 2,

        [EnumDisplayName("$CompositeDetailsPriceType.RetailPrice3")]
        RetailPrice3 = 3,

        [EnumDisplayName("$CompositeDetailsPriceType.RetailPrice4")]
        RetailPrice4 = 4,

        [EnumDisplayName("$CompositeDetailsPriceType.RetailPrice5")]
        RetailPrice5 = 5
    }

    /// <summary>
    /// FixedFullPrice is 0, so an unset composite price type is FixedFullPrice.
    /// </summary>
    public enum CompositePriceType
    {
        [EnumDisplayName("$CompositePriceType.FixedFullPrice")]
        FixedFullPrice = 0,

        [EnumDisplayName("$CompositePriceType.FixedDetailPrice")]
        FixedDetailPrice = 1
    }

    /// <summary>
    /// Because Composition shares the value 1, ToString on that value may return either name;
    /// parsing "Composition" gives 1.
    /// </summary>
    public enum CompositeType
    {
        [EnumDisplayName("$CompositeType.Composite")]
        Composite = 0,

        [EnumDisplayName("$CompositeType.ProductionComposite")]
        ProductionComposite = 1,

        [EnumDisplayName("$CompositeType.ProductionDeComposite")]
        ProductionDeComposite = 2,

        // Another name for ProductionComposite: the reports pick composite items of type 1 with it.
        Composition = ProductionComposite
    }

    /// <summary>
    /// The label keys sit under TileConditionChange rather than Conditions, so renaming the enum
    /// does not move them.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum Conditions
    {
        [EnumDisplayName("$TileConditionChange.Equal")]
        Equal = 0,

        [EnumDisplayName("$TileConditionChange.GreaterThan")]
        GreaterThan = 1,

        [EnumDisplayName("$TileConditionChange.SmallerThan")]
        SmallerThan = 2,

        [EnumDisplayName("$TileConditionChange.GreaterOrEqualThan")]
        GreaterOrEqualThan = 3,

        [EnumDisplayName("$TileConditionChange.SmallerOrEqualThan")]
        SmallerOrEqualThan = 4,

        [EnumDisplayName("$TileConditionChange.DifferentThan")]
        DifferentThan = 5,
    }

    /// <summary>
    /// Holds the value 0 or 1; TableEmployeeTerminal is 0 and is the unset value.
    /// </summary>
    public enum ConfigPriorities
    {
        TableEmployeeTerminal = 0,
        EmployeeTableTerminal = 1,
    }

    /// <summary>
    /// There is no member with value 0, so default(ContractServiceType) is an unnamed value for
    /// which Enum.IsDefined returns false.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ContractServiceType
    {
        [EnumDisplayName("$ContractServiceType.PerService")]
        PerService = 1,

        [EnumDisplayName("$ContractServiceType.PerTime")]
        PerTime = 2
    }

    /// <summary>
    /// InvoiceCounter is 0 and is the unset counter type.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CounterType
    {
        [EnumDisplayName("$CounterType.InvoiceCounter")]
        InvoiceCounter = 0,

        [EnumDisplayName("$CounterType.SubTotalCounter")]
        SubTotalCounter = 1,

        [EnumDisplayName("$CounterType.ManualInvoiceCounter")]
        ManualInvoiceCounter = 2,

        [EnumDisplayName("$CounterType.OrderCounter")]
        OrderCounter = 3,
    }

    /// <summary>
    /// Each value matches the country's international telephone calling code, for example Portugal
    /// 351 and ReinoUnido 44. No member is 0, so an unset CountryCode names no country.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CountryCode
    {
        [EnumDisplayName("$CountryCode.Portugal")]
        Portugal = 351,

        [EnumDisplayName("$CountryCode.Brasil")]
        Brasil = 55,

        [EnumDisplayName("$CountryCode.ReinoUnido")]
        ReinoUnido = 44,

        [EnumDisplayName("$CountryCode.Mocambique")]
        Mocambique = 258,

        [EnumDisplayName("$CountryCode.Espanha")]
        Espanha = 34,

        [EnumDisplayName("$CountryCode.Angola")]
        Angola = 244,

        /// <summary>
        /// Members from here down have no EnumDisplayName, so they get whatever label the converter
        /// falls back to.
        /// </summary>
        Italia = 39,

        France = 33,

        CaboVerde = 238,

        Luxemburgo = 352,

        /// <summary>
        /// Its value 1 is the smallest in the enum and still not 0, so it does not act as the unset
        /// value.
        /// </summary>
        RepublicaDominicana = 1,
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CovenantAgreementPrices
    {
        /// <summary>
        /// Manual is -1, below all the price lines. Indifferent is 0, so an unset value means
        /// "Indifferent", not "Manual".
        /// </summary>
        [EnumDisplayName("$CovenantAgreementPrices.Manual")]
        Manual = -1,

        [EnumDisplayName("$CovenantAgreementPrices.Indiferente")]
        Indifferent = 0,

        /// <summary>
        /// PLine1 to PLine5 have the values 1 to 5, so the value is the price line number.
        /// </summary>
        [EnumDisplayName("$CovenantAgreementPrices.PLinha1")]
        PLine1 = 1,

        /// <summary>
        /// PLine2 and the lines below it follow the same scheme, with the value equal to the line
        /// number.
        /// </summary>
        [EnumDisplayName("$CovenantAgreementPrices.PLinha2")]
        PLine2 = 2,

        [EnumDisplayName("$CovenantAgreementPrices.PLinha3")]
        PLine3 = 3,

        [EnumDisplayName("$CovenantAgreementPrices.PLinha4")]
        PLine4 = 4,

        [EnumDisplayName("$CovenantAgreementPrices.PLinha5")]
        PLine5 = 5
    }

    /// <summary>
    /// And is 0, so criteria combine with And when no operator is set.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CriteriaOperatorType
    {
        [EnumDisplayName("$CriteriaOperatorType.BooleanAnd")]
        And = 0,

        [EnumDisplayName("$CriteriaOperatorType.BooleanOr")]
        Or = 1
    }

    /// <summary>
    /// Value 2 is skipped, so casting 2 to CurrencyType gives an unnamed value.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CurrencyType
    {
        [EnumDisplayName("$CurrencyType.Euro")]
        Euro = 0,

        [EnumDisplayName("$CurrencyType.Real")]
        Real = 1,

        [EnumDisplayName("$CurrencyType.Dolar")]
        Dolar = 3,

        [EnumDisplayName("$CurrencyType.Kwanza")]
        Kwanza = 4
    }

    /// <summary>
    /// SendToTable is 0 and is the unset action.
    /// </summary>
    public enum CustomerItemWeightActions
    {
        SendToTable = 0,
        CloseAccount = 1,
        Manual = 2
    }

    /// <summary>
    /// The values are powers of two, so days can be combined bitwise: Monday | Wednesday = 2 | 8 =
    /// 10. The enum has no [Flags] attribute, so ToString of 10 prints "10" rather than the names.
    /// 1 &lt;&lt; (int)DayOfWeek gives the matching member, for example Wednesday 3 → 8.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DailyType
    {
        [EnumDisplayName("$DailyType.Sunday")]
        Sunday = 1,

        [EnumDisplayName("$DailyType.Monday")]
        Monday = 2,

        [EnumDisplayName("$DailyType.Tuesday")]
        Tuesday = 4,

        [EnumDisplayName("$DailyType.Wednesday")]
        Wednesday = 8,

        [EnumDisplayName("$DailyType.Thursday")]
        Thursday = 16,

        [EnumDisplayName("$DailyType.Friday")]
        Friday = 32,

        [EnumDisplayName("$DailyType.Saturday")]
        Saturday = 64,
    }

    /// <summary>
    /// SendToTable is 0, so an unset action sends to table rather than NoAction.
    /// </summary>
    public enum DallasKeyRemovalAction
    {
        SendToTable = 0,
        SuspendOrder = 1,
        NoAction = 2
    }

    /// <summary>
    /// System and User are marked Browsable(false), so lists that honour BrowsableAttribute show
    /// only Hidden and Universal. No member is 0.
    /// </summary>
    public enum DashboardOption
    {
        [EnumDisplayName("$DashboardOption.System")]
        [Browsable(false)]
        System = 1,

        [EnumDisplayName("$DashboardOption.Hidden")]
        Hidden = 2,

        [EnumDisplayName("$DashboardOption.User")]
        [Browsable(false)]
        User = 3,

        [EnumDisplayName("$DashboardOption.Universal")]
        Universal = 4
    }

    /// <summary>
    /// XL shares the value 3 with ExtraLarge, so ToString on 3 may give either name. No member is
    /// 0.
    /// </summary>
    public enum DataRequestItemHeight
    {
        Normal = 1,
        Large = 2,
        ExtraLarge = 3,
        Dynamic = 4,
        XL = ExtraLarge,
    }

    /// <summary>
    /// The values run from 1 to 22 with none at 0, so an unset value names no function.
    /// </summary>
    public enum DateTimeFunctions
    {
        [EnumDisplayName("$DateTimeFunctions.Yesterday")]
        Yesterday = 1,

        [EnumDisplayName("$DateTimeFunctions.Today")]
        Today = 2,

        [EnumDisplayName("$DateTimeFunctions.Tomorrow")]
        Tomorrow = 3,

        [EnumDisplayName("$DateTimeFunctions.StartOfLastWeek")]
        StartOfLastWeek = 4,

        [EnumDisplayName("$DateTimeFunctions.EndOfLastWeek")]
        EndOfLastWeek = 5,

        [EnumDisplayName("$DateTimeFunctions.StartOfWeek")]
        StartOfWeek = 6,

        [EnumDisplayName("$DateTimeFunctions.EndOfWeek")]
        EndOfWeek = 7,

        [EnumDisplayName("$DateTimeFunctions.StartOfNextWeek")]
        StartOfNextWeek = 8,

        [EnumDisplayName("$DateTimeFunctions.EndOfNextWeek")]
        EndOfNextWeek = 9,

        [EnumDisplayName("$DateTimeFunctions.StartOfLastMonth")]
        StartOfLastMonth = 10,

        [EnumDisplayName("$DateTimeFunctions.EndOfLastMonth")]
        EndOfLastMonth = 11,

        [EnumDisplayName("$DateTimeFunctions.StartOfMonth")]
        StartOfMonth = 12,

        [EnumDisplayName("$DateTimeFunctions.EndOfMonth")]
        EndOfMonth = 13,

        [EnumDisplayName("$DateTimeFunctions.StartOfNextMonth")]
        StartOfNextMonth = 14,

        [EnumDisplayName("$DateTimeFunctions.EndOfNextMonth")]
        EndOfNextMonth = 15,

        [EnumDisplayName("$DateTimeFunctions.StartOfYear")]
        StartOfYear = 16,

        [EnumDisplayName("$DateTimeFunctions.EndOfYear")]
        EndOfYear = 17,

        [EnumDisplayName("$DateTimeFunctions.StartOfCurrentQuarter")]
        StartOfCurrentQuarter = 18,

        [EnumDisplayName("$DateTimeFunctions.EndOfCurrentQuarter")]
        EndOfCurrentQuarter = 19,

        [EnumDisplayName("$DateTimeFunctions.StartOfLastQuarter")]
        StartOfLastQuarter = 20,

        [EnumDisplayName("$DateTimeFunctions.EndOfLastQuarter")]
        EndOfLastQuarter = 21,

        [EnumDisplayName("$DateTimeFunctions.NextYear")]
        NextYear = 22
    }

    /// <summary>
    /// The values are 1 and 2; an unset value of 0 names neither account type.
    /// </summary>
    public enum DefaultBusinessAccountType
    {
        CashierAccount = 1,
        BankAccount = 2
    }

    /// <summary>
    /// Nothing is 0 and is the unset status. DeliveryOrderStatus.Closed is 5 while
    /// DeliveryStatus.Closed is 2, so casting between the two enums by number does not keep the
    /// meaning.
    /// </summary>
    public enum DeliveryOrderStatus
    {
        Nothing = 0,
        OnProduction = 1,
        ProductionFinished = 2,
        OnDelivery = 3,
        ReadyToClose = 4,
        Closed = 5,
        Canceled = 6,
        TakeAway = 7,
        DeliveryMan = 8,
    }

    /// <summary>
    /// Member names differ from their label keys (Closed uses Cobrada, Canceled uses Anulada), and
    /// the numbers 0 to 3 differ from DeliveryOrderStatus.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DeliveryStatus
    {
        [EnumDisplayName("$DeliveryOrderInfo.Expedicao")]
        Expedition = 0,

        [EnumDisplayName("$DeliveryOrderInfo.Entrega")]
        Delivery = 1,

        [EnumDisplayName("$DeliveryOrderInfo.Cobrada")]
        Closed = 2,

        [EnumDisplayName("$DeliveryOrderInfo.Anulada")]
        Canceled = 3
    }

    /// <summary>
    /// The labels reuse keys from several other groups (Global, ToolBox, PosProduction, Document)
    /// rather than a key group of their own.
    /// </summary>
    public enum DetailFieldsEnum
    {
        [EnumDisplayName("$Global.Quantity")]
        Quantity = 0,

        [EnumDisplayName("$ToolBox.Input_XD.UnitPrice")]
        TaxIncludedPrice = 1,

        [EnumDisplayName("$PosProduction.UnitPrice")]
        TaxIncludedAmount = 2,

        [EnumDisplayName("$Document.NetPrice")]
        NetPrice = 3,

        [EnumDisplayName("$Document.NetAmount")]
        NetAmount = 4
    }

    /// <summary>
    /// Active is 0, so an unset direct debit reads as Active.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DirectDebitStatus
    {
        [EnumDisplayName("$DirectDebitStatus.Active")]
        Active = 0,

        [EnumDisplayName("$DirectDebitStatus.Inactive")]
        Inactive = 1,

        [EnumDisplayName("$DirectDebitStatus.Canceled")]
        Canceled = 2,

        [EnumDisplayName("$DirectDebitStatus.Finalized")]
        Finalized = 3
    }

    /// <summary>
    /// The labels are plain text without the "$" prefix.
    /// </summary>
    public enum DiscountTemplateOfferType
    {
        [EnumDisplayName("Desconto")]
        Discount = 0,

        [EnumDisplayName("Campanha")]
        Campaign = 1,

        [EnumDisplayName("Pontos")]
        Points = 2,
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DiscountType
    {
        [EnumDisplayName("$DiscountType.GlobalDiscount")]
        GlobalDiscount = 0,

        [EnumDisplayName("$DiscountType.LineDiscount")]
        LineDiscount = 1,
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DisplayState
    {
        [EnumDisplayName("$DisplayState.Price")]
        Price = 0,

        [EnumDisplayName("$DisplayState.Total")]
        Total = 1,

        [EnumDisplayName("$DisplayState.Paid")]
        Paid = 2,

        [EnumDisplayName("$DisplayState.Change")]
        Change = 3,

        [EnumDisplayName("$DisplayState.Message")]
        Message = 4
    }

    /// <summary>
    /// Plain-text labels; Value is 0 and is the unset option.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DistributeCostsOption
    {
        [EnumDisplayName("Peso Valor")]
        Value = 0,

        [EnumDisplayName("Peso Quantidade")]
        Quantity = 1
    }

    /// <summary>
    /// The converter is attached, but no member has an EnumDisplayName label.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DistributeCostsWizardOption
    {
        Choose = 0,
        ShipmentCosts = 1,
        OtherCosts = 2,
    }

    /// <summary>
    /// No member is 0, so an unset value is neither ByValue nor ByQuantity.
    /// </summary>
    public enum DivAccountOption
    {
        ByValue = 1,
        ByQuantity = 2
    }

    /// <summary>
    /// No explicit values are given, so New is 0, Edit 1, Delete 2 and View 3 by declaration order;
    /// reordering the members changes every stored number.
    /// </summary>
    public enum DocAction
    {
        New,
        Edit,
        Delete,
        View
    }

    /// <summary>
    /// Cashier is labelled with the key CashIn, so the label and the name differ.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DocMoveSetting
    {
        [EnumDisplayName("$DocMoveSetting.Both")]
        Both = 0,

        [EnumDisplayName("$DocMoveSetting.CheckingAccount")]
        CheckingAccount = 1,

        [EnumDisplayName("$DocMoveSetting.CashIn")]
        Cashier = 2
    }

    /// <summary>
    /// Only four numbers exist here: KeyId 1, Id 2, Guid 3 and Description 4. Every alias below
    /// parses to one of them, so Enum.Parse("Serie") gives 1, the same as KeyId.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DocTypeField
    {
        [EnumDisplayName("$DocTypeField.KeyId")]
        KeyId = 1,

        [EnumDisplayName("$DocTypeField.UID")]
        Id = 2,

        [EnumDisplayName("$DocTypeField.Guid")]
        Guid = 3,
        /// <summary>
        /// Other names used by the report library; Description is a field of its own.
        /// </summary>
        Code = KeyId,
        Abbreviation = KeyId,
        Acronym = KeyId,
        DocType = KeyId,
        DocumentType = KeyId,
        DocumentTypes = KeyId,
        Type = KeyId,
        Document = KeyId,
        String = KeyId,
        Ref = KeyId,
        Value = KeyId,
        EntityIdentifier = KeyId,
        Serie = KeyId,
        SerieNumber = KeyId,
        /// <summary>
        /// From here on, the aliases map to Id (2) rather than KeyId.
        /// </summary>
        UID = Id,
        XConfigDocumentTypesId = Id,
        DocumentTypeId = Id,
        SerieId = Id,
        No = Id,
        /// <summary>
        /// Description is placed after the aliases but has its own explicit value, 4. The next line
        /// makes an alias of it.
        /// </summary>
        Description = 4,
        DescriptionInternalCode = Description,
    }

    /// <summary>
    /// ANULADOC is 0, so an unset edit kind reads as ANULADOC.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DocumentEdit
    {
        [EnumDisplayName("$DocumentEdit.ANULADOC")]
        ANULADOC = 0,

        [EnumDisplayName("$DocumentEdit.ALTERDOC")]
        ALTERDOC = 1,

        [EnumDisplayName("$DocumentEdit.ALTERDOCPAYMENT")]
        ALTERDOCPAYMENT = 2,
    }

    /// <summary>
    /// TotalAmount is 0 and is the unset field. DetailFieldsEnum.NetAmount is 4 but here it is 1,
    /// so the two enums are not interchangeable by number.
    /// </summary>
    public enum DocumentFieldsEnum
    {
        [EnumDisplayName("$Document.TotalAmount")]
        TotalAmount = 0,

        [EnumDisplayName("$Document.NetAmount")]
        NetAmount = 1,

        [EnumDisplayName("$Document.TaxAmount")]
        TaxAmount = 2,

        [EnumDisplayName("$Document.PaidAmount")]
        PaidAmount = 3
    }

    /// <summary>
    /// The label keys sit under PContaSortMode rather than DocumentSortMode.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DocumentSortMode
    {
        [EnumDisplayName("$PContaSortMode.Alphabet")]
        Alphabet = 0,

        [EnumDisplayName("$PContaSortMode.Order")]
        Order = 1,
    }

    /// <summary>
    /// There is no TypeConverter attribute; CalculateByQuantity is 0 and is the unset mode.
    /// </summary>
    public enum EcoTaxCalculationType
    {
        [EnumDisplayName("$EcoTaxCalculationType.CalculateByQuantity")]
        CalculateByQuantity = 0,

        [EnumDisplayName("$EcoTaxCalculationType.CalculateByVolumes")]
        CalculateByVolumes = 1,
    }

    /// <summary>
    /// Only NotConfigured has a label; the other two members have none.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum EmailClientType
    {
        [EnumDisplayName("$FormEmailConfiguration__SMTPClient.NotConfigured")]
        NotConfigured = 0,

        Outlook = 1,

        XD = 2
    }

    /// <summary>
    /// NULL is -1, so the unset value 0 is FCONTA, not NULL. The values 0 to 4 line up by number
    /// with the first five FunctionsMailling members, and FunctionsMailling 5 and 6 have no member
    /// here.
    /// </summary>
    public enum EmailConfigurationId
    {
        NULL = -1,
        FCONTA = 0,
        FDIA = 1,
        MAILING = 2,
        SAFT = 3,
        SERVICE_ORDER = 4
    }

    /// <summary>
    /// General is 0 and is the unset entity type.
    /// </summary>
    public enum EmailEntityType
    {
        [EnumDisplayName("$EmailEntityType.General")]
        General = 0,

        [EnumDisplayName("$EmailEntityType.Terminal")]
        Terminal = 1,

        [EnumDisplayName("$EmailEntityType.User")]
        User = 2
    }

    /// <summary>
    /// The converter is attached but there are no labels; NotMovement is 0.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum EmployeMovementType
    {
        NotMovement = 0,
        InMovement = 1,
        OutMovement = 2,
    }

    /// <summary>
    /// Full is 0, so default(EntityAccessResult) means Full rather than None.
    /// </summary>
    public enum EntityAccessResult
    {
        Full = 0,
        Partial = 1,
        None = 2
    }

    /// <summary>
    /// Customer 0 and Supplier 1 use the same numbers and label keys as EntityContactType. With all
    /// the aliases, ToString on 0 or 1 may return any of the names that share that value.
    /// </summary>
    public enum EntityBaseType
    {
        [EnumDisplayName("$EntityContactType.Customer")]
        Customer = 0,

        [EnumDisplayName("$EntityContactType.Supplier")]
        Supplier = 1,
        /// <summary>
        /// Other names used by the report library.
        /// </summary>
        CUSTOMER = Customer,
        Client = Customer,
        CP = Customer,
        Sale = Customer,
        EntitySales = Customer,
        DOCUMENTS_SALE = Customer,
        Document = Customer,
        Suplier = Supplier,
        FC = Supplier,
        Purchase = Supplier,
        EntityPurchase = Supplier,
        DOCUMENTS_PURCHASE = Supplier,
        DocumentPurchase = Supplier,
    }

    /// <summary>
    /// Email is 0 and is the unset type.
    /// </summary>
    public enum EntityComunicationType
    {
        Email = 0,
        TextMessage = 1
    }

    /// <summary>
    /// NotSended is 0, so a value that was never set reads as not sent.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum EntityConsentmentState
    {
        [EnumDisplayName("$EntityConsentmentState.NotSended")]
        NotSended = 0,

        [EnumDisplayName("$EntityConsentmentState.NaoRespondeu")]
        NoAnswer = 1,

        [EnumDisplayName("$EntityConsentmentState.ProcessoNOTAllowed")]
        ProcessNOTAllowed = 2,

        [EnumDisplayName("$EntityConsentmentState.ProcessoAllowed")]
        ProcessAllowed = 3,

        [EnumDisplayName("$EntityConsentmentState.Forgotten")]
        Forgotten = 4
    }

    /// <summary>
    /// It has the same values and label keys as EntityBaseType but without the aliases.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum EntityContactType
    {
        [EnumDisplayName("$EntityContactType.Customer")]
        Customer = 0,

        [EnumDisplayName("$EntityContactType.Supplier")]
        Supplier = 1
    }

    /// <summary>
    /// No member is 0, so an unset behaviour names neither option.
    /// </summary>
    public enum EntitySaveBehavior
    {
        [EnumDisplayName("$EntitySaveBehavior.KeepCurrent")]
        KeepCurrent = 1,

        [EnumDisplayName("$EntitySaveBehavior.CreateNew")]
        CreateNew = 2,
    }

    /// <summary>
    /// Every field is a public static delegate with no initializer, so each one is null until some
    /// code assigns it. Calling an unassigned field throws NullReferenceException, so callers can
    /// check for null or use ?.Invoke.
    /// </summary>
    public static class ExportDelegates
    {
        /// <summary>
        /// Returns every layout; one assignment serves all code in the process, and a later
        /// assignment replaces an earlier one.
        /// </summary>
        public static GetLayoutsDelegate GetLayouts;
        /// <summary>
        /// Takes the layout Guid and returns a single LayoutBase.
        /// </summary>
        public static GetLayoutDelegate GetLayout;
        public static GetReportsDelegate GetDynamicReports;
        /// <summary>
        /// Charts and reports share a delegate type but use separate fields, so each must be wired
        /// up on its own.
        /// </summary>
        public static GetReportsDelegate GetDynamicCharts;
        /// <summary>
        /// Single-report lookup by Guid; it shares GetReportDelegate with GetDynamicChart, which
        /// must be assigned separately.
        /// </summary>
        public static GetReportDelegate GetDynamicReport;
        public static GetReportDelegate GetDynamicChart;
        /// <summary>
        /// Returns the Guid and string pairs for a report Guid, using GetReportReferenceDelegate.
        /// </summary>
        public static GetReportReferenceDelegate GetReportReference;
        /// <summary>
        /// Takes a document type's KeyId string and returns its field settings as a string.
        /// </summary>
        public static GetDocFieldSettingsDelegate GetDocFieldSettings;
        /// <summary>
        /// The save fields mirror the get fields above and are likewise null until assigned.
        /// </summary>
        public static SaveLayoutsDelegate SaveLayouts;
        public static SaveReportsDelegate SaveDynamicReports;
        /// <summary>
        /// Uses the same delegate type as SaveDynamicReports but is a separate field, so assigning
        /// one does not set the other.
        /// </summary>
        public static SaveReportsDelegate SaveDynamicCharts;
        public static SaveDocFieldSettingsDelegate SaveDocFieldSettings;
        public static SaveReportReferenceDelegate SaveReportReference;
    }

    /// <summary>
    /// Disabled is 0, so export is off when no mode is set.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ExportModes
    {
        [EnumDisplayName("$ExportModes.Disabled")]
        Disabled = 0,

        [EnumDisplayName("$ExportModes.Manual")]
        Manual = 1,

        [EnumDisplayName("$ExportModes.Automatic")]
        Automatic = 2
    }

    /// <summary>
    /// The names are lowercase, so ToString gives "xml" and "csv".
    /// </summary>
    public enum ExportStockFileType
    {
        xml,
        csv
    }

    /// <summary>
    /// ToString gives the names with underscores, for example "PT_2_01"; PT_1_02 is 0 by
    /// declaration order.
    /// </summary>
    public enum ExportStockFileVersion
    {
        PT_1_02,
        PT_2_01
    }

    /// <summary>
    /// The values start at 1, so 0 names no connection type.
    /// </summary>
    public enum ExtConnType
    {
        MySQL = 1,
        SQLServer = 2,
        Access = 3,
    }

    /// <summary>
    /// Item is 0; the label keys use their own words, for example NArtigos and Familia.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ExtraDescriptionType
    {
        [EnumDisplayName("$ExtraDescriptionType.NArtigos")]
        Item = 0,

        [EnumDisplayName("$ExtraDescriptionType.Familia")]
        Family = 1,

        [EnumDisplayName("$ExtraDescriptionType.Country")]
        Country = 2,

        [EnumDisplayName("$ExtraDescriptionType.Organic")]
        Organic = 3
    }

    /// <summary>
    /// None is 0, so a field without a format type has no special format.
    /// </summary>
    public enum ExtraFieldFormatType
    {
        None = 0,
        Email = 1,
        Url = 2
    }

    /// <summary>
    /// No member is 0, so an unset source is neither Default nor DynamicReport.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ExtraFieldsDataSource
    {
        [EnumDisplayName("$ExtraFieldsDataSource.Default")]
        Default = 1,

        [EnumDisplayName("$ExtraFieldsDataSource.DynamicReport")]
        DynamicReport = 2
    }

    /// <summary>
    /// None is -1 and hidden with Browsable(false). An unset value is therefore 0, which is
    /// Document, not None.
    /// </summary>
    public enum ExtraInfoRequestType
    {
        [Browsable(false)]
        None = -1,

        [EnumDisplayName("$ExtraInfoRequest.Document")]
        Document = 0,

        [EnumDisplayName("$ExtraInfoRequest.Detail")]
        Detail = 1,
    }

    /// <summary>
    /// None is 0; the other members carry plain-text labels rather than "$" keys.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum FEAPBrokerTypes
    {
        [EnumDisplayName("")]
        None = 0,

        [EnumDisplayName("Genérico CIUS-PT")]
        Default_CIUSPT = 1,

        [EnumDisplayName("iLink")]
        iLink = 2,

        [EnumDisplayName("Saphety")]
        Saphety = 3,

        [EnumDisplayName("Generix")]
        Generix = 4,

        [EnumDisplayName("eSPapa")]
        eSPapa = 5

    }

    /// <summary>
    /// ORIGINAL is 0 and is the unset document kind.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum FacDocumentType
    {
        [EnumDisplayName("$FacDocumentType.ORIGINAL")]
        ORIGINAL = 0,

        [EnumDisplayName("$FacDocumentType.DUPLICADO")]
        DUPLICADO = 1,

        [EnumDisplayName("$FacDocumentType.SEGUNDAVIA")]
        SEGUNDAVIA = 2,

        [EnumDisplayName("$FacDocumentType.CANCELED")]
        CANCELED = 3,

        [EnumDisplayName("$FacDocumentType.COPY")]
        COPY = 4
    }

    /// <summary>
    /// The values are 1 and 3; 2 and 0 are unnamed.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum FilterCondition
    {
        [EnumDisplayName("$FilterCondition.StartsWith")]
        StartsWith = 1,

        [EnumDisplayName("$FilterCondition.Default")]
        Default = 3
    }

    /// <summary>
    /// XTimes is 0, so an unset formula base is XTimes.
    /// </summary>
    public enum FormulaBaseEnum
    {
        [EnumDisplayName("$ItemFormula.XTimes")]
        XTimes = 0,

        [EnumDisplayName("$ItemFormula.XForY")]
        XForY = 1,

        /// <summary>
        /// Points counted on the lines' values times the base: XTimes, as the points criteria name it.
        /// </summary>
        Value = XTimes,
    }

    /// <summary>
    /// The labels come from several key groups (MailingModel, FContaSortMode, Mailing, Emaill), not
    /// from one group.
    /// </summary>
    public enum FunctionsMailling
    {
        [EnumDisplayName("$MailingModel.Documents")]
        Documents = 0,

        [EnumDisplayName("$FContaSortMode.DayClose")]
        DayClose = 1,

        [EnumDisplayName("$MailingModel.Mailling")]
        Mailing = 2,

        [EnumDisplayName("$MailingModel.Saft")]
        Saft = 3,

        [EnumDisplayName("$Mailing.ServiceOrder")]
        ServiceOrder = 4,

        [EnumDisplayName("$Emaill.ShiftClose")]
        ShiftClose = 5,

        [EnumDisplayName("$Mailing.MailCustomer")]
        MailCustomer = 6
    }

    /// <summary>
    /// The values are implicit, so Undefined is 0 and ExtraTablesDynamicReport is 6. Inserting a
    /// member above the aliases shifts every later number; for example DynamicPivotReport, now 5,
    /// would become 6.
    /// </summary>
    public enum GCReportType
    {
        Undefined,
        DefaultReport,
        DynamicReport,
        DefaultChart,
        DynamicChart,
        DynamicPivotReport,
        ExtraTablesDynamicReport,
        /// <summary>
        /// Other names used by the report library.
        /// </summary>
        Classic = DefaultReport,
        Report = DynamicReport,
        DynamicData = DynamicReport,
        Pivot = DynamicPivotReport,
    }

    /// <summary>
    /// Plain-text labels; the values start at 1, so 0 names no path.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum GDPRConsentPaths
    {
        [EnumDisplayName("Texto SMS")]
        SMS = 1,

        [EnumDisplayName("Site Generico")]
        OnDemandSite = 2,

        [EnumDisplayName("Assinatura Digital")]
        DigitalSignature = 3,

        [EnumDisplayName("Arquivo Digital")]
        DigitalArchiveDocument = 4
    }

    /// <summary>
    /// The values are implicit: Unicast 0, Multicast 1.
    /// </summary>
    public enum Gateway
    {
        Unicast, Multicast
    }

    /// <summary>
    /// Unknown is 0, so an unset holding tax type reads as Unknown.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum HoldingTaxTypes
    {
        [EnumDisplayName("$HoldingTaxTypes.Unknown")]
        Unknown = 0,

        [EnumDisplayName("$HoldingTaxTypes.Consumidor")]
        FinalConsumer = 1,

        [EnumDisplayName("$HoldingTaxTypes.Tributavel")]
        TaxableIva = 2,

        [EnumDisplayName("$HoldingTaxTypes.Publica")]
        PublicEntity = 3,
    }

    #region Interfaces

    /// <summary>
    /// A single settable flag; the interface does not say who sets or clears it.
    /// </summary>
    public interface ICachedViewModel
    {
        bool Cached { get; set; }
    }

    /// <summary>
    /// HasError is read-only while Error and Warning are settable, so each implementation decides
    /// how HasError follows from them.
    /// </summary>
    public interface IDataError
    {
        bool HasError { get; }

        string Error { get; set; }

        string Warning { get; set; }
    }

    /// <summary>
    /// SendMessage returns a MessageResponse so the caller can branch on the reply.
    /// </summary>
    public interface IDataEvents
    {
        MessageResponse SendMessage(string title, string description, MessageType type);
        /// <summary>
        /// ProgressStart and ProgressFinish take no token, so callers must pair the two calls
        /// themselves.
        /// </summary>
        void ProgressStart();
        void ProgressFinish();
    }

    /// <summary>
    /// GetKeyId maps an entity object to its key string; OperationFlags is a plain int rather than
    /// an enum.
    /// </summary>
    public interface IDataOperationLog
    {
        Type EntityType { get; }

        int OperationFlags { get; set; }

        bool FullOperationLog { get; set; }

        Func<object, string> GetKeyId { get; }
    }

    /// <summary>
    /// A string Id with no setter.
    /// </summary>
    public interface IGenericService
    {
        string Id { get; }
    }

    /// <summary>
    /// One method that returns a DemoDataBE.
    /// </summary>
    public interface ILogicUI
    {
        DemoDataBE GetDemoData();
    }

    /// <summary>
    /// Each Send returns a bool; GetLog gives the entries as a list of strings.
    /// </summary>
    public interface IMailingEngine
    {
        bool Send(MessageEntity message);
        bool Send(EngineLayout layout, string[] recipients, string[] fileAttachments = null, string[] ccRecipients = null, string[] bccRecipients = null);
        /// <summary>
        /// Differs from the overload above only by startDate. The optional arrays default to null,
        /// so implementations must treat null the same as "no attachments" or "no copies".
        /// </summary>
        bool Send(EngineLayout layout, string[] recipients, DateTime startDate, string[] fileAttachments = null, string[] ccRecipients = null, string[] bccRecipients = null);
        List<string> GetLog();
    }

    public interface INotificationClient
    {
        Guid Id { get; }
        /// <summary>
        /// Called once per notification when it is added or dismissed. Implementations keep their
        /// own copy in step with these calls.
        /// </summary>
        void OnNewNotification(BaseNotification notification); // This notification is added. Client should update itself
        void OnDismissNotification(BaseNotification notification); // This notification is dismissed. Client should remove it from itself
    }

    public interface ISimpleView
    {
        /// <summary>
        /// Show view.
        /// </summary>
        void Show();

        /// <summary>
        /// Hide view.
        /// </summary>
        void Hide();

        /// <summary>
        /// Close view.
        /// </summary>
        void Close();
    }

    /// <summary>
    /// Because result is an out parameter, implementations must assign it on every path before
    /// returning.
    /// </summary>
    public interface IStandAloneControl
    {
        /// <summary>
        /// Returns bool?, so there are three outcomes: true, false, and null when the dialog gives
        /// no answer. The result is set through out on every return, whatever the outcome.
        /// </summary>
        bool? ShowDialog(object info, out object result);
    }

    /// <summary>
    /// KeyFieldName and ParentFieldName are plain strings, so the compiler does not check them
    /// against any type.
    /// </summary>
    public interface ITreeView
    {
        bool AllowTreeViewSearch { get; }

        string KeyFieldName { get; }

        string ParentFieldName { get; }

        TreeDerivationMode DerivationMode { get; }
    }

    /// <summary>
    /// Both checks take a service name and return a bool.
    /// </summary>
    public interface IWindowsService
    {
        bool CheckServiceIsInstalled(string serviceName);

        bool CheckServiceIsRunning(string serviceName);
    }

    #endregion Interfaces

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum InvoiceStatus
    {
        /// <summary>
        /// The single-letter names are the text form of each value. Renaming one changes what the
        /// converter produces and accepts.
        /// </summary>
        N = 0,
        T = 1,
        A = 2,
        F = 3,
        R = 4
    }

    /// <summary>
    /// The values 1, 2 and 4 are powers of two but there is no [Flags] attribute; no member is 0.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ItemContractDetailState
    {
        [EnumDisplayName("$ItemContractDetailState.Valid")]
        Valid = 1,

        [EnumDisplayName("$ItemContractDetailState.ExpiredAmount")]
        ExpiredAmount = 2,

        [EnumDisplayName("$ItemContractDetailState.ExpiredQuantity")]
        ExpiredQuantity = 4,

        // Other names: a line with room left is Valid, one whose quantity or amount limit is
        // reached has that limit expired.
        Available = Valid,
        Full = ExpiredQuantity,
        FullValue = ExpiredAmount
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ItemContractDetailType
    {
        [EnumDisplayName("$ItemContractDetailType.Item")]
        Item = 0,

        [EnumDisplayName("$ItemContractDetailType.ItemGroup")]
        ItemGroup = 1,

        [EnumDisplayName("$ItemContractDetailType.ItemCategory")]
        ItemCategory = 2
    }

    /// <summary>
    /// The values are powers of two from 1 to 64, so states can be combined: ExpiredDate |
    /// ExpiredAmount = 1 | 2 = 3. Without [Flags], ToString of 3 prints "3", and no member is 0.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ItemContractState
    {
        [EnumDisplayName("$ItemContractState.ExpiredDate")]
        ExpiredDate = 1,

        [EnumDisplayName("$ItemContractState.ExpiredAmount")]
        ExpiredAmount = 2,

        [EnumDisplayName("$ItemContractState.ExpiredQuantity")]
        ExpiredQuantity = 4,

        [EnumDisplayName("$ItemContractState.Valid")]
        Valid = 8,

        [EnumDisplayName("$ItemContractState.TemporaryValid")]
        TemporaryValid = 16,

        [EnumDisplayName("$ItemContractState.Inactive")]
        Inactive = 32,

        [EnumDisplayName("$ItemContractState.ExpiredDetails")]
        ExpiredDetails = 64,
    }

    /// <summary>
    /// Horizontal is 0 and is the unset orientation.
    /// </summary>
    public enum ItemGroupOrientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    /// <summary>
    /// The values are implicit, from FAMIX 0 to DIGITAL_MENU 4, so reordering changes them.
    /// </summary>
    public enum ItemGroupVisibilityType
    {
        FAMIX,
        AUTOPLU,
        DELIVERY,
        ONLINE_PLATFORM,
        DIGITAL_MENU
    }

    /// <summary>
    /// EntryAndExit is 3, which equals Entry | Exit (1 | 2); no member is 0.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ItemMovementType
    {
        [EnumDisplayName("$ItemMovementType.Entry")]
        Entry = 1,

        [EnumDisplayName("$ItemMovementType.Exit")]
        Exit = 2,

        [EnumDisplayName("$ItemMovementType.EntryAndExit")]
        EntryAndExit = 3
    }

    /// <summary>
    /// Default is 0. FixedWeightByVolume uses the label key WeightByVolume, so the name and the key
    /// differ.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ItemQuantityCalcMode
    {
        [EnumDisplayName("$ItemQuantityCalculationMode.Default")]
        Default = 0,

        [EnumDisplayName("$ItemQuantityCalculationMode.KerbWeight")]
        KerbWeight = 1,

        [EnumDisplayName("$ItemQuantityCalculationMode.WeightByVolume")]
        FixedWeightByVolume = 2
    }

    /// <summary>
    /// Default is 0; the other members run 1 to 9 in declaration order.
    /// </summary>
    public enum ItemTemplate
    {
        Default = 0,
        FileChooserCombo = 1,
        DirectoryChooserCombo = 2,
        Entity = 3,
        UIEditorWithAction = 4,
        Password = 5,
        FileSaveDialog = 6,
        Label = 7,
        Button = 8,
        ButtonAndExit = 9,
    }

    /// <summary>
    /// Normal is 0 and is the unset item type; the labels come from several key groups.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ItemType
    {
        [EnumDisplayName("$Item.Normal")]
        Normal = 0,

        [EnumDisplayName("$Item.Weight")]
        Weight = 1,

        [EnumDisplayName("$Item.Time")]
        Time = 2,

        [EnumDisplayName("$Item.Complement")]
        Complement = 3,

        [EnumDisplayName("$Item.Menu")]
        Menu = 4,

        [EnumDisplayName("$Item.Service")]
        Service = 5,

        [EnumDisplayName("$Item.Pizza")]
        Pizza = 6,

        [EnumDisplayName("$Item.PizzaSubtitle")]
        PizzaSubtitle = 7,

        [EnumDisplayName("$Item.ComplementScreen")]
        ComplementScreen = 8,

        [EnumDisplayName("$Item.Advance")]
        Advance = 9,

        [EnumDisplayName("$Item.ShipmentCosts")]
        ShipmentCosts = 10,

        [EnumDisplayName("$Item.Fraccionado")]
        Fractionated = 11,

        /// <summary>
        /// The name is lowercase "comment", so ToString and Enum.Parse without ignoreCase use that
        /// exact spelling.
        /// </summary>
        [EnumDisplayName("$ItemType.Comment")]
        comment = 12,

        [EnumDisplayName("$ConsignmentStockItemType.ReturnablePackage")]
        ReturnablePackage = 13,

        [EnumDisplayName("$ConsignmentStockItemType.InsuranceDeductible")]
        InsuranceDeductible = 14,

        [EnumDisplayName("$ConsignmentStockItemType.EcoTax")]
        EcoTax = 15,

        [EnumDisplayName("$ItemMovementType.CashIn")]
        CashIn = 16,

        [EnumDisplayName("$ItemMovementType.CashOut")]
        CashOut = 17,

        [EnumDisplayName("$Global.Composite")]
        Composite = 18,

        [EnumDisplayName("$ItemType.Contract")]
        Contract = 19,

        [EnumDisplayName("$ItemType.TaxFreeSurety")]
        TaxFreeSurety = 20,

        [EnumDisplayName("$Global.Issue")]
        Issue = 21,

        /// <summary>
        /// Kinds the purchase and stock code of another version names; no item of this version
        /// has them yet. ProductsComposition is the composite item.
        /// </summary>
        Other = 22,
        PackItem = 23,
        ConsumableItem = 24,
        OwnWork = 25,
        Ingredients = 26,
        /// <summary>
        /// ProductsComposition shares 18 with Composite, so ToString on 18 may give either name.
        /// </summary>
        ProductsComposition = Composite
    }

    /// <summary>
    /// FamilyDefined is 0, so an item with no visibility set follows its family.
    /// </summary>
    public enum ItemVisibility
    {
        [EnumDisplayName("$ItemVisibility.DefinedByFamily")]
        FamilyDefined = 0,

        [EnumDisplayName("$ItemVisibility.Yes")]
        Yes = 1,

        [EnumDisplayName("$ItemVisibility.No")]
        No = 2
    }

    /// <summary>
    /// The converter is attached but there are no labels; the values start at 1, so 0 names no
    /// orientation.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum KeyOrientation
    {
        Horizontal = 1,
        HorizontalBottomToTop = 2,
        Vertical = 3,
        VerticalBottomToTop = 4
    }
}
