using RalnoRa.Entities.AddressFormat;
using System;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters.Binary;
using RalnoRa.Utils;
using System.Xml.Serialization;
using System.Windows;
using System.ComponentModel.Composition;
using RalnoRa.Business;

namespace RalnoRa.Entities.AirMenu
{
    [Flags]
    public enum AirMenuSchedule
    {
        AllWeek = 127,
        Sunday = 1,
        Monday = 2,
        Tuesady = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }
    public enum AirMenuMode
    {
        AirMenu,
        Ambrosio
    }

    public delegate void ExportToPDFCompletedEventHandler(Order order, string filepath);
    public interface IAirMenuOperationUI
    {
        event ExportToPDFCompletedEventHandler ExportToPDFCompleted;
        Boolean ProcessOrder(IDeliveryOrder order);
        DocumentHeaderBE IssueBillingDocument(IDeliveryOrder order, Entity currentEntity, PaymentTypeBE paymentType);
    }
    public enum RestaurantMode
    {
        Test,
        Real
    }
}

namespace RalnoRa.Entities.DeviceAuth
{
    public enum MobilePrintingModule
    {
        [EnumDisplayName(46743)] Formatted,
        [EnumDisplayName(46740)] UnformattedPrinting
    }

    public enum PrintJobSetup
    {
        [EnumDisplayName(46131)] PrintOnServer,
        [EnumDisplayName(46132)] PrintOnTerminal,
        [EnumDisplayName(46133)] PrintOnTerminalAndServer
    }

    public enum PrintJobDocumentType
    {
        [EnumDisplayName(4090)]Invoice,
        [EnumDisplayName(4089)]SubTotal,
        [EnumDisplayName(5078)] ItemLabel
    }
}

namespace RalnoRa.Entities.B2B
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum B2BSubscriptionState
    {
        None,
        [EnumDisplayName(46602)]Pendding,
        [EnumDisplayName(46603)]Active
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum B2BBusinessAccessType
    {
        [EnumDisplayName("")]None,
        [EnumDisplayName(46598)]Public,
        [EnumDisplayName(46599)]SharedCode
    }
}

namespace RalnoRa.Entities.SAFT
{
    public enum SaftVersion
    {
        SAFTPT_1_01_01 = 1,
        SAFTPT_1_02_01 = 2,
        SAFTPT_1_03_01 = 3,
        SAFTPT_1_04_01 = 4
    }
}

namespace RalnoRa.Entities.SAFT.SAFTPT103_01
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum TransactionType {
        
        /// <remarks/>
        N,
        
        /// <remarks/>
        R,
        
        /// <remarks/>
        A,
        
        /// <remarks/>
        J,
    }
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum GroupingCategory {
        
        /// <remarks/>
        GR,
        
        /// <remarks/>
        GA,
        
        /// <remarks/>
        GM,
        
        /// <remarks/>
        AR,
        
        /// <remarks/>
        AA,
        
        /// <remarks/>
        AM,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum InvoiceStatus {
        
        /// <remarks/>
        N,
        
        /// <remarks/>
        S,
        
        /// <remarks/>
        A,
        
        /// <remarks/>
        R,
        
        /// <remarks/>
        F,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum InvoiceType {
        
        /// <remarks/>
        FT,
        
        /// <remarks/>
        FS,
        
        /// <remarks/>
        FR,
        
        /// <remarks/>
        ND,
        
        /// <remarks/>
        NC,
        
        /// <remarks/>
        VD,
        
        /// <remarks/>
        TV,
        
        /// <remarks/>
        TD,
        
        /// <remarks/>
        AA,
        
        /// <remarks/>
        DA,
        
        /// <remarks/>
        RP,
        
        /// <remarks/>
        RE,
        
        /// <remarks/>
        CS,

        /// <remarks/>
        LD,

        /// <remarks/>
        RA,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum MovementType {
        
        /// <remarks/>
        GR,
        
        /// <remarks/>
        GT,
        
        /// <remarks/>
        GA,
        
        /// <remarks/>
        GC,
        
        /// <remarks/>
        GD,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum MovementStatus {
        
        /// <remarks/>
        N,
        
        /// <remarks/>
        T,
        
        /// <remarks/>
        A,
        
        /// <remarks/>
        F,
        
        /// <remarks/>
        R,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum PaymentStatus {
        
        /// <remarks/>
        N,
        
        /// <remarks/>
        A,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum PaymentMechanism {
        
        /// <remarks/>
        CC,
        
        /// <remarks/>
        CD,
        
        /// <remarks/>
        CH,
        
        /// <remarks/>
        CO,
        
        /// <remarks/>
        CS,
        
        /// <remarks/>
        DE,
        
        /// <remarks/>
        LC,
        
        /// <remarks/>
        MB,
        
        /// <remarks/>
        NU,
        
        /// <remarks/>
        OU,
        
        /// <remarks/>
        PR,
        
        /// <remarks/>
        TB,
        
        /// <remarks/>
        TR,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum TaxAccountingBasis {
        
        /// <remarks/>
        C,
        
        /// <remarks/>
        E,
        
        /// <remarks/>
        F,
        
        /// <remarks/>
        I,
        
        /// <remarks/>
        P,
        
        /// <remarks/>
        R,
        
        /// <remarks/>
        S,
        
        /// <remarks/>
        T,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum TaxType {
        
        /// <remarks/>
        IVA,
        
        /// <remarks/>
        IS,
        
        /// <remarks/>
        NS,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum ProductType {
        
        /// <remarks/>
        P,
        
        /// <remarks/>
        S,
        
        /// <remarks/>
        O,
        
        /// <remarks/>
        I,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum WithholdingTaxType {
        
        /// <remarks/>
        IRS,
        
        /// <remarks/>
        IRC,
        
        /// <remarks/>
        IS,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public enum WorkStatus {
        
        /// <remarks/>
        N,
        
        /// <remarks/>
        A,
        
        /// <remarks/>
        F,
    }
}
