/*
 * Declares shared enums, interfaces and string constants used across the entities, with almost no
 * behaviour of their own. Several enums (StockFlow, StockBehaviour, EDocumentType,
 * DetailStateType) give one numeric value many alias names, so code that compares values treats
 * the aliases as the same member. Most interfaces are contracts with no implementation here:
 * configuration objects that turn themselves into strings and back, network messages that format
 * and parse themselves, and hooks into entity save, delete and validation. The network constants
 * are compile-time strings.
 */
#region References

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using RalnoRa.Utils;
using System.ComponentModel;
using RalnoRa.Entities.SAFT;
using RalnoRa.Entities.SAFT.SAFTPT103_01;
using RalnoRa.Entities.AddressFormat;
using System.Resources;

#endregion

namespace RalnoRa.Entities
{
    /// <summary>
    /// EnumTypeConverter is attached through the component model, so designers and property grids
    /// convert these values through it rather than through the default enum converter.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum StockFlow
    {
        /// <summary>
        /// Only these six names carry display-name attributes and their own values (0 to 5); every
        /// name below reuses one of them.
        /// </summary>
        [EnumDisplayName(32201)] none,
        [EnumDisplayName(32202)] ingoing,
        [EnumDisplayName(32203)] outgoing,
        [EnumDisplayName(20320)] transfer,
        [EnumDisplayName(20321)] count,
        [EnumDisplayName(20322)] inventory,
        /// <summary>
        /// Other names used by the report and dashboard libraries.
        /// </summary>
        None = none,
        /// <summary>
        /// Aliases share a value with a base member, so StockFlow.IN == StockFlow.ingoing is true,
        /// and ToString on an aliased value may return any of the names with that value.
        /// </summary>
        UNDEFINED = none,
        nottospecified = none,
        withoutData = none,
        other = none,
        Entry = ingoing,
        IN = ingoing,
        Input = ingoing,
        OUT = outgoing,
        Output = outgoing,
        QT_OUT = outgoing,
        TRANSFER_CORRECT = transfer,
        Counting = count,
        INVENTORY = inventory,
        Null = none,
        Do_Nothing = none,
        TRANSFER = transfer
    }
    public enum NotifyOptions
    {
        AlwaysNotify = 0,
        OnlyFailures = 1,
        OnlySuccess = 2
    }
    public enum RecoveryOptions
    {
        Ignore = 0,
        ExecuteTheLast = 1
    }

    /// <summary>
    /// Values are explicit and not in sequence (206 sits among 20000-range numbers), so code must
    /// not loop over a numeric range or rely on declaration order to list the blocks.
    /// </summary>
    public enum DayCloseBlocks
    {
        DocumentCounters = 4003,
        TerminalTotalSales = 5018,
        TotalByPaymentTypeAndTerminal = 20083,
        TotalByPaymentTypes = 206,
        TotalByPaymentTypesDistinctFlow = 46064,
        TotalByDocumentTypeAndSeries = 20084,
        CashMovements = 20085,
        CashierOut = 20047,
        CashierMovements = 20086,
        CashierMovementsGrouped = 39890,
        CashierCheck = 10162,
        ZoneTotal = 10349,
        TotalUserInvoices = 20127,
        TotalUserOrders = 20128,
        Discounts = 20088,
        CancelledMovements = 10343,
        OpenTables = 30206,
        CancelledInvoices = 20089,
        CheckingAccountDebit = 40602,
        CheckingAccountCredit = 40603,

        SalesTaxReport = 20097,
        OfferTotal = 5044,
        SalesTotal = 14202,
        CustomerAverageConsumption = 10320,
        DrawerOpeningReport = 39370,
        FamilyTotals = 10350,
        ItemTotals = 5056,
        MenuItemTotals = 38912

    }
    /// <summary>
    /// InheritedExport makes every class that implements this interface a MEF export under this
    /// contract, even without an Export attribute of its own.
    /// </summary>
    [InheritedExport(typeof(IDiscountObjectTemplate))]
    public interface IDiscountObjectTemplate
    {
        AdvancedDiscountMatchingGroup CanBeMatchedOn { get; }

        DiscountTemplateOfferType Type { get; }

        /// <summary>
        /// Returns the discounts to apply for the given document and the lines passed with it.
        /// </summary>
        List<AdvancedDiscountSettings> ApplyDiscount(DocumentHeaderBE document, List<DocumentBodyBE> lines);
    }
    /// <summary>
    /// GetExpression and GetParams form a pair: the parameter array is meant to go with the
    /// expression string returned alongside it.
    /// </summary>
    public interface IPointsCriteria
    {
        string GetExpression();
        object[] GetParams();
    }

    public enum OperationTypes
    {
        create,
        update,
        delete,
        close,
        reopen
    }
    public enum SchedulerViewType
    {
        Day,
        Week,
        Month,
        WorkWeek,
        TimeLine,
        Gantt
    }
    public enum SchedulerGroupType
    {
        None,
        Date,
        Resource
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum StockBehaviour
    {
        /// <summary>
        /// Only 0, 1 and 2 carry display names; the aliases below map onto them, and the kinds that
        /// match none of them take 10, 11 and 12.
        /// </summary>
        [EnumDisplayName(37144)] Available = 0,
        [EnumDisplayName(37145)] Order = 1,
        [EnumDisplayName(37146)] Consignment = 2,
        /// <summary>
        /// Other names used by the report and dashboard libraries; the movement kinds that match none of the three take numbers of their own.
        /// </summary>
        Real = Available,
        PHYSICAL_STOCK = Available,
        None = Available,
        Neutral = Available,
        CustomerOrder_or_SupplierOrder = Order,
        EXPECTED_INCOMMING = Order,
        EXPECTED_OUTGOING = Order,
        Open = Order,
        CustomerConsignment_or_SupplierConsignment = Consignment,
        /// <summary>
        /// Add is 10, and Aditive, Increment, Includes and inAndSell equal it; Decrement is 11 and
        /// Subtract equals it.
        /// </summary>
        Add = 10,
        Aditive = Add,
        Increment = Add,
        Includes = Add,
        inAndSell = Add,
        Decrement = 11,
        Subtract = Decrement,
        Revaluation = 12,
    }

    public enum ItemAttributePriceMode
    {
        [EnumDisplayName(39547)] Undefined = 0,
        [EnumDisplayName(39548)] PriceRules = 1,
        [EnumDisplayName(39549)] PriceMatrix = 2,
        /// <summary>
        /// None equals Undefined (0), so default(ItemAttributePriceMode) is both.
        /// </summary>
        None = Undefined,
    }

    public enum PriceTableType
    {
        [EnumDisplayName(44978)] Absolute = 0,
        [EnumDisplayName(44979)] Relative = 1,
    }

    public enum PriceTableItemType
    {
        [EnumDisplayName(39403)] Item = 0,
        [EnumDisplayName(72)] ItemGroup = 1,
    }

    /// <summary>
    /// Id and SecondaryId are read-only, so an implementation fixes them itself; Deserialize
    /// reports success as a Boolean instead of returning a new object.
    /// </summary>
    public interface IConfig
    {
        String Id { get; }
        String SecondaryId { get; }

        String Serialize();
        Boolean Deserialize(String objectString);

    }
    /// <summary>
    /// Adds editable description, permission and owning user to a serializable configuration.
    /// </summary>
    public interface IConfigExtended : IConfig
    {
        String Description { get; set; }
        PermissionTypes PermissionType { get; set; }
        int UserId { get; set; }
    }
    public interface IExtraConfigData
    {
        String Id { get; set; }

        /// <summary>
        /// ObjectType is read-only, so each implementation states the type its string stands for.
        /// </summary>
        Type ObjectType { get; }
        String Serialize();
        Boolean Deserialize(String objectString);
    }
    /// <summary>
    /// Contract for entity scripts: Initialize and Finalize take the view model, while OnValidating
    /// can return a response for a save or, with forDelete true, a delete.
    /// </summary>
    public interface IEntityScript
    {
        void Initialize(object viewModel);
        FunctionResponse OnValidating(object entity, bool forDelete);
        void OnSaved(object entity, bool isNew);
        void OnCreate(object entity);
        void OnDelete(object entity);
        void Finalize(object viewModel);
    }
    public interface IExtendableScriptEnabled
    {
        /// <summary>
        /// Gives the interface type that scripts for the implementing object must implement.
        /// </summary>
        Type ScriptInterfaceType { get; }
    }
    public interface IBankReceiptListener
    {
        void OnBankResponseProcessed(BankReceipt bankReceipt);
    }
    public interface IDocumentIdentifierGenerator
    {
        /// <summary>
        /// Two overloads build a document identifier from a document key string or from a
        /// document-type object, together with series, number and suspended flag.
        /// </summary>
        string GenerateIdentifier(string documentKeyId, int serieId, int number, bool isSuspended);
        string GenerateIdentifier(XConfigDocumentsTypesBE documentType, int serieId, int number, bool isSuspended);
    }
    public interface IMapPushpinLocation
    {
        double Latitude { get; set; }
        double Longitude { get; set; }
        object Qualifier { get; set; }
        object ToolTipData { get; set; }
    }
    /// <summary>
    /// Contact fields are read-only and come from the holder; consent state, responses and reason
    /// are settable.
    /// </summary>
    public interface IPersonalDataHolder
    {
        string EntityId { get; }
        string DigitalArchiveId { get; }
        EntityConsentmentState EntityConsentmentStatus { get; set; }
        List<GDPREntityConsentmentResponse> Responses { get; set; }
        string ContactName { get; }
        string ContactEmail { get; }
        string ContactMobilePhoneNumber { get; }
        string ContactVat { get; }
        string ForgetfulnessReason { get; set; }
    }
    public interface ITPAPayment
    {
        TPAPaymentDetail TPAPaymentDetail { get; set; }
        decimal Total { get; set; }
        Guid ChildGuid { get; set; }
    }
    public interface IVehicleLocator
    {
        bool FillVehicleInfo(Vehicle vehicle);
    }

    public enum DeathType
    {
        Default,
        InstaGib,
        Respawn
    }
    public enum SmartConnectionType
    {
        XDOrders = 1,
        XDItems = 2,
        KitchenDisplay = 3,
        XDService = 4,
        XDSAT = 5,
        XDMobilePOS = 6,
        XDB2B = 7,
        XDSMS = 8,
        TaltaNex = 9,
        Qero = 10,
        SIBS = 11,
        SerialPort = 12,
        TCP = 13,
        UDP = 14,
        ZKTeco = 15,
        /// <summary>
        /// Values start at 1, so default(SmartConnectionType) is 0 and matches no member.
        /// </summary>
        ZKTecoNet = 16
    }

    /// <summary>
    /// These are const fields, so their values are compiled into every assembly that uses them;
    /// changing one means rebuilding those assemblies as well.
    /// </summary>
    public static class NetworkLanguage
    {
        #region NEW MESSAGE

        /// <summary>
        /// The three bracketed markers are separate strings for a parameter key, a key-to-value
        /// separator and the end of a message.
        /// </summary>
        public const string NEW_MESSAGE_PARAMETER_KEY = "[NP]";
        public const string NEW_MESSAGE_PARAMETER_VALUE = "[EQ]";
        public const string NEW_MESSAGE_END_OF_MESSAGE = "[EOM]";

        public const string KEY_SERVER_IDENTIFIER = "SERVERIDENTIFIER";
        public const string KEY_SERVER_DISCONNECTED = "SERVERDISCONNECTED";
        public const string KEY_MESSAGE_TYPE = "MESSAGETYPE";
        public const string KEY_MESSAGE_ID = "MESSAGEID";
        public const string KEY_MESSAGE_OK = "MESSAGEOK";
        public const string KEY_MESSAGE_GENERIC_ERROR = "MESSAGEERROR";
        public const string KEY_MESSAGE_SERVER_NOT_AUTHORIZED = "NOTAUTHORIZED";
        public const string KEY_MESSAGE_TERMINAL_NUMBER = "TERMINALID";
        public const string KEY_APPLICATION_VERSION = "APPVERSION";
        public const string KEY_ERROR_ID = "ERRORID";
        public const string KEY_ERROR_DESCRIPTION = "ERRORDESCRIPTION";
        public const string KEY_MORE_INFO = "MOREINFO";
        public const string KEY_LICENSE = "LICENSE";
        public const string KEY_TOKEN = "TOKEN";
        public const string KEY_USER_ID = "USERID";
        public const string KEY_SYNC_VERSION_IDENTIFIER = "SYNCVERSION";
        public const string KEY_PENDING_MESSAGES = "MESSAGES"; //message array for server request with pending additions
        public const string KEY_PROTOCOL_VERSION_IDENTIFIER = "PROTOCOLVERSION";
        public const string KEY_SR = "SMARTRECON";
        #endregion
    }
    /// <summary>
    /// A message can turn itself into a string (ToMessageString), build a deliverable form, parse a
    /// string into a message, and run its own work given the sender.
    /// </summary>
    public interface INetworkMessage
    {
        String ToMessageString();

        DeliverableMessage MakeDeliverable();

        INetworkMessage ParseMessage(String messageToParse);

        void DoWork(Object sender);
    }
    public interface INetworkMessageResponse : INetworkMessage
    {
        Guid MessageIdentifier { get; set; }
        ServerIdentifier ServerIdentity { get; set; }
    }

    public interface INetworkMessageMobile : INetworkMessage
    {
        MobileServerIdentifier Identifier { get; set; }
    }
    /// <summary>
    /// A message that can wait for replies: AddResponse collects INetworkMessageResponse objects,
    /// RaiseResponse fires ResponseReceived with a status, and ContinueProcessing is read-only for
    /// callers.
    /// </summary>
    public interface ISynchronousNetworkMessage
    {
        Guid Identifier { get; set; }
        ServerIdentifier ServerIdentity { get; set; }
        bool RequiresResponse { get; set; }
        void RaiseResponse(bool Status);
        event EventHandler<ResponseReceivedEventArgs> ResponseReceived;
        void AddResponse(INetworkMessageResponse response);
        bool ContinueProcessing { get; }
    }
    /// <summary>
    /// Implicit values run New 0, Edit 1, Changed 2, Merged 3, Deleted 4.
    /// </summary>
    public enum DetailStateType
    {
        New,
        Edit,
        Changed,
        Merged,
        Deleted,
        /// <summary>
        /// The name the report library uses.
        /// </summary>
        Removed = Deleted,
        /// <summary>
        /// A document line stored with its document.
        /// </summary>
        Saved = 5
    }
    public enum RequestType
    {
        ONLY_CONTENT,
        WITH_SUBTOTAL,
        WITH_STATUS
    }
    public enum ExtraDocumentIdentifierTypes
    {
        ServiceOrder = -2,
        ProductionOrder = -3
    }

    /// <summary>
    /// NotDefined (-1) has no display name, nor does ManualCheckingAccount (5).
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum EDocumentType
    {
        NotDefined = -1,
        [EnumDisplayName(13032)] Sales = 0,
        [EnumDisplayName(13033)] Purchase = 1,
        [EnumDisplayName(13034)] CheckingAccount = 2,
        [EnumDisplayName(13035)] Stock = 3,
        [EnumDisplayName(35782)] BankRemittance = 4,

        ManualCheckingAccount = 5,
        /// <summary>
        /// Other names used by the report and dashboard libraries.
        /// </summary>
        Sale = Sales,
        SalesDocument = Sales,
        SalesInvoice = Sales,
        Invoice = Sales,
        Invoicing = Sales,
        IssuedInvoice = Sales,
        DocSaleInvoice = Sales,
        SalesOrder = Sales,
        SalesPos = Sales,
        Customer = Sales,
        Outbound = Sales,
        ECF = Sales,
        BackOffice = Sales,
        Purchases = Purchase,
        PurchaseDocument = Purchase,
        PurchaseOrder = Purchase,
        DocPurchaseInvoice = Purchase,
        Supplier = Purchase,
        Inbound = Purchase,
        QuotesToSuppliers = Purchase,
        GoodsReceivingNote = Purchase,
        Byrdocuments = Purchase,
        COD = Purchase,
        StockDocument = Stock,
        DocMovementStock = Stock,
        Internal = Stock,
        Production = Stock,
        NONE = NotDefined,
        Undefined = NotDefined,
        /// <summary>
        /// All equals NotDefined (-1); it is not a combination of the other types.
        /// </summary>
        All = NotDefined,
        Document = NotDefined,
        DocMstr = NotDefined,
        Invoices = Sales,
        Stockbreeding = Stock,
    }
    /// <summary>
    /// Inside this namespace this MovementType hides the SAFT MovementType imported above, because
    /// names in the enclosing namespace are looked up before using directives.
    /// </summary>
    public enum MovementType
    {
        GR = 0,
        GT = 1,
        GA = 2,
        GC = 3,
        GD = 4
    }

    /// <summary>
    /// N, T and A hold the same numbers (0, 1, 2) as in the SAFT MovementStatus, which adds F and R
    /// after them, so a cast between the two keeps these three.
    /// </summary>
    public enum MovementStatus
    {
        N = 0,
        T = 1,
        A = 2
    }

    public delegate void SaveEventHandler(bool result);
    public interface IAppTaskScheduler
    {
        Type TaskType { get; }
        void SaveTaskData(BaseAppTask appTask);
        event SaveEventHandler OnTaskSaved;
    }

    public enum ItemChoiceType
    {
        CustomerTaxID,
        SupplierTaxID
    }

    /// <summary>
    /// Both is 1 | 2 = 3. Without a Flags attribute, ToString of 3 still gives "Both" because a
    /// member has that value, and HasFlag(XDPOS) works bitwise anyway.
    /// </summary>
    public enum SmartConnectionServer
    {
        None = 0,
        XDPOS = 1,
        XDGC = 2,
        Both = XDPOS | XDGC
    }
    public enum MobileKitchenPrintingConfiguration
    {
        Individual,
        AllProductsInOneSlip
    }
    /// <summary>
    /// None is -1 and Pending is 0, so an unset field of this type (default 0) reads as Pending,
    /// not None.
    /// </summary>
    public enum MobileKitchenStatus
    {
        None = -1,
        Pending,
        Completed
    }
    /// <summary>
    /// Same numbering as MobileKitchenStatus: the default value 0 is Pending.
    /// </summary>
    public enum OrderStatus
    {
        None = -1,
        Pending,
        Completed
    }
    public enum RequestControlTypes
    {
        Entry,
        ComboBox,
        DateCalendar,
        TimePicker
    }
    /// <summary>
    /// Values start at 1, so the default 0 is not a named frequency.
    /// </summary>
    public enum Frequency
    {
        Recurrent = 1,
        Weekly = 2,
        Monthly = 3
    }
    /// <summary>
    /// Starts at 1; a default 0 status is none of these.
    /// </summary>
    public enum StatusQrCodePaymentTransaction
    {
        Created = 1,
        Paid = 2,
        Canceled = 3,
        Failed = 4,
        Expired = 5
    }
    public enum MobileDocumentType
    {
        Count,
        Sale,
        Purchase,
        WarehouseTransfer
    }
    /// <summary>
    /// Values are implicit (Unknown 0 to OutgoingConfirmation 24), so adding a member anywhere but
    /// the end shifts the numbers of every member after it.
    /// </summary>
    public enum DocumentRelationType
    {
        Unknown,
        ReferenceOrigin,
        Conversion,
        MobileItemReference,
        ServiceOrder,
        ServiceOrderIntervention,
        ScaleTicket,
        TemporaryTicket,
        ServiceOrderInterventionKms,
        ServiceOrderInterventionHours,
        Intervention,
        InterventionHours,
        InterventionKms,
        Advancement,
        ProductionOrder,
        CovenantsAgreement,
        ItemContract,
        CostDistribution,
        CardBalanceTransfer,
        OnlinePlatform,
        QeroOrigin,
        AdvancementUsed,
        IntegrationB2B,
        IncomingConfirmation,
        OutgoingConfirmation,
    }
    /// <summary>
    /// The any-direction case is 0, so it is the default.
    /// </summary>
    public enum DocumentRelationDirection
    {
        DocumentRelationAnyDiretion = 0,
        DocumentRelationAsOrigin = 1,
        DocumentRelationAsDestination = 2
    }
    public enum FamixNavigation
    {
        Simple,
        Tree,
        MultiLevel,
        Extended
    }
    public enum UserVarType
    {
        Static = 0,
        SqlQuery = 1,
        License = 2,
        Variable = 3,
        Integrated = 4
    }
}
namespace RalnoRa.Entities.AddressFormat
{
    /// <summary>
    /// Starts at 1, and UserExpression (7) is the one choice that is not a fixed order of the three
    /// parts.
    /// </summary>
    public enum EnumAddressOrder
    {
        AddressDoorNrComplement = 1,
        AddressComplementDoorNr = 2,
        DoorNrAddressComplement = 3,
        DoorNrComplementAddress = 4,
        ComplementAddressDoorNr = 5,
        ComplementDoorNrAddress = 6,
        UserExpression = 7
    }
}
namespace RalnoRa.Data
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// A record tied to one table: TableName, FieldList and PrimaryKeys describe it, Fill loads it
    /// from a DataRow and GetValue reads one field by name.
    /// </summary>
    public interface ISimpleObject
    {
        /// <summary>
        /// Browsable(false) hides these metadata properties from property grids and designers.
        /// </summary>
        [Browsable(false)]
        string TableName { get; }
        [Browsable(false)]
        string[] FieldList { get; }
        [Browsable(false)]
        string[] PrimaryKeys { get; }
        void Fill(System.Data.DataRow dr);
        Object GetValue(string field);
    }
}
