using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace UBL_jallaNor
{
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContainedInTransportEquipment", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContainedInTransportEquipment : TransportEquipmentType {}
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContainedPackage", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContainedPackage : PackageType {}
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContainingPackage", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContainingPackage : PackageType {}
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContainingTransportEquipment", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContainingTransportEquipment : TransportEquipmentType {}
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContractDocumentReference", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContractDocumentReference : DocumentReferenceType {}
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlType("ContractExecutionRequirementType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContractExecutionRequirement", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContractExecutionRequirementType {

        private List<TextType> _name;

        private List<TextType> _description;
        
        [XmlElement("Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        [XmlIgnore]
        public System.Boolean NameSpecified {
            get { return Name.Count != 0; }
        }

        [XmlElement("ExecutionRequirementCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType ExecutionRequirementCode { get; set; }

        [XmlElement("Description", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Description
        {
            get { return _description; }
            private set { _description = value; }
        }

        [XmlIgnore]
        public System.Boolean DescriptionSpecified {
            get { return Description.Count != 0; }
        }
        
        public ContractExecutionRequirementType()
        {
            this._name = new List<TextType>();
            this._description = new List<TextType>();
        }
    }

    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlType("ContractExtensionType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContractExtension", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContractExtensionType {

        private List<TextType> _optionsDescription;

        private List<RenewalType> _renewal;
        
        [XmlElement("OptionsDescription", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> OptionsDescription
        {
            get { return _optionsDescription; }
            private set { _optionsDescription = value; }
        }

        [XmlIgnore]
        public System.Boolean OptionsDescriptionSpecified {
            get { return OptionsDescription.Count != 0; }
        }
        
        [XmlElement("MinimumNumberNumeric", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public NumericType MinimumNumberNumeric { get; set; }
        
        [XmlElement("MaximumNumberNumeric", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public NumericType MaximumNumberNumeric { get; set; }
        
        [XmlElement("OptionValidityPeriod")]
        public PeriodType OptionValidityPeriod { get; set; }
        
        [XmlElement("Renewal")]
        public List<RenewalType> Renewal
        {
            get { return _renewal; }
            private set { _renewal = value; }
        }

        [XmlIgnore]
        public System.Boolean RenewalSpecified {
            get { return Renewal.Count != 0; }
        }
        
        public ContractExtensionType()
        {
            this._optionsDescription = new List<TextType>();
            this._renewal = new List<RenewalType>();
        }
    }

    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlType("ContractingActivityType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContractingActivity", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContractingActivityType {
        [XmlElement("ActivityTypeCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType ActivityTypeCode { get; set; }
        
        [XmlElement("ActivityType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType ActivityType { get; set; }
    }
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlType("ContractingPartyType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContractingParty", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContractingPartyType {

        private List<ContractingPartyTypeType> _contractingPartyTypeProperty;

        private List<ContractingActivityType> _contractingActivity;
        
        [XmlElement("BuyerProfileURI", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType BuyerProfileURI { get; set; }
        
        [XmlElement("ContractingPartyType")]
        public List<ContractingPartyTypeType> ContractingPartyTypeProperty
        {
            get { return _contractingPartyTypeProperty; }
            private set { _contractingPartyTypeProperty = value; }
        }

        [XmlIgnore]
        public System.Boolean ContractingPartyTypePropertySpecified {
            get { return ContractingPartyTypeProperty.Count != 0; }
        }
        
        [XmlElement("ContractingActivity")]
        public List<ContractingActivityType> ContractingActivity
        {
            get { return _contractingActivity; }
            private set { _contractingActivity = value; }
        }

        [XmlIgnore]
        public System.Boolean ContractingActivitySpecified {
            get { return ContractingActivity.Count != 0; }
        }
        
        [XmlElement("Party")]
        [Required]
        public PartyType Party { get; set; }
        
        public ContractingPartyType()
        {
            this._contractingPartyTypeProperty = new List<ContractingPartyTypeType>();
            this._contractingActivity = new List<ContractingActivityType>();
        }
    }
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlType("ContractingPartyTypeType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContractingPartyType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContractingPartyTypeType {
        [XmlElement("PartyTypeCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType PartyTypeCode { get; set; }
        
        [XmlElement("PartyType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType PartyType { get; set; }
    }
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContractorCustomerParty", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContractorCustomerParty : CustomerPartyType {}
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("ContractualDocumentReference", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContractualDocumentReference : DocumentReferenceType {}
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlType("CorporateRegistrationSchemeType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("CorporateRegistrationScheme", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class CorporateRegistrationSchemeType {

        private List<AddressType> _jurisdictionRegionAddress;
        
        [XmlElement("ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }
        
        [XmlElement("Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }
        
        [XmlElement("CorporateRegistrationTypeCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType CorporateRegistrationTypeCode { get; set; }
        
        [XmlElement("JurisdictionRegionAddress")]
        public List<AddressType> JurisdictionRegionAddress
        {
            get { return _jurisdictionRegionAddress; }
            private set { _jurisdictionRegionAddress = value; }
        }

        [XmlIgnore]
        public System.Boolean JurisdictionRegionAddressSpecified {
            get { return JurisdictionRegionAddress.Count != 0; }
        }
        
        public CorporateRegistrationSchemeType()
        {
            this._jurisdictionRegionAddress = new List<AddressType>();
        }
    }

    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlType("CounterSignatureType", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("CounterSignature", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    public class CounterSignatureType {
        
        [XmlElement("Signature", Namespace="http://www.w3.org/2000/09/xmldsig#")]
        [Required]
        public SignatureType Signature { get; set; }
    }

    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlType("CountryType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("Country", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(DestinationCountry))]
    [XmlInclude(typeof(ExportCountry))]
    [XmlInclude(typeof(FinalDestinationCountry))]
    [XmlInclude(typeof(IssuingCountry))]
    [XmlInclude(typeof(OriginalDepartureCountry))]
    [XmlInclude(typeof(OriginCountry))]
    [XmlInclude(typeof(TransitCountry))]
    public class CountryType {
        [XmlElement("IdentificationCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType IdentificationCode { get; set; }
        
        [XmlElement("Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }
    }

    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlType("CountryType", Namespace="urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("Country", Namespace="urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class CountryType_2 {
        [XmlElement("IdentificationCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        [Required]
        public CodeType IdentificationCode { get; set; }
    }
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlType("CreditAccountType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("CreditAccount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class CreditAccountType {
        [XmlElement("AccountID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        [Required]
        public IdentifierType AccountID { get; set; }
    }
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("CreditNoteDocumentReference", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class CreditNoteDocumentReference : DocumentReferenceType {}
    
    [Serializable]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlRoot("CreditNoteDocumentReference", Namespace="urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class CreditNoteDocumentReference_2 : DocumentReferenceType_2 {}
}

#pragma warning restore 1591
