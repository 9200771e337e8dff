using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Serialization;

namespace UBL_jallaNor
{
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("SupplierPartyType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("AccountingSupplierParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class SupplierPartyType {
        [XmlIgnore]
        private List<IdentifierType> _additionalAccountID;

        public SupplierPartyType()
        {
            _additionalAccountID = new List<IdentifierType>();
        }

        [XmlElement("CustomerAssignedAccountID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType CustomerAssignedAccountID { get; set; }

        [XmlElement("AdditionalAccountID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<IdentifierType> AdditionalAccountID
        {
            get
            {
                return _additionalAccountID;
            }
            private set
            {
                _additionalAccountID = value;
            }
        }

        [XmlIgnore]
        public bool AdditionalAccountIDSpecified
        {
            get { return AdditionalAccountID.Count != 0; }
        }

        [XmlElement("DataSendingCapability", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType DataSendingCapability { get; set; }

        [XmlElement("Party")]
        public PartyType Party { get; set; }

        [XmlElement("DespatchContact")]
        public ContactType DespatchContact { get; set; }

        [XmlElement("AccountingContact")]
        public ContactType AccountingContact { get; set; }

        [XmlElement("SellerContact")]
        public ContactType SellerContact { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("CustomerPartyType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(BuyerCustomerParty))]
    [XmlInclude(typeof(ContractorCustomerParty))]
    [XmlInclude(typeof(OriginatorCustomerParty))]
    [XmlRoot("AccountingCustomerParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class CustomerPartyType {
        [XmlIgnore]
        private List<IdentifierType> _additionalAccountID;

        public CustomerPartyType()
        {
            _additionalAccountID = new List<IdentifierType>();
        }

        [XmlElement("CustomerAssignedAccountID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType CustomerAssignedAccountID { get; set; }

        [XmlElement("SupplierAssignedAccountID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType SupplierAssignedAccountID { get; set; }

        [XmlElement("AdditionalAccountID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<IdentifierType> AdditionalAccountID
        {
            get
            {
                return _additionalAccountID;
            }
            private set
            {
                _additionalAccountID = value;
            }
        }

        [XmlIgnore]
        public bool AdditionalAccountIDSpecified
        {
            get { return AdditionalAccountID.Count != 0; }
        }

        [XmlElement("Party")]
        public PartyType Party { get; set; }

        [XmlElement("DeliveryContact")]
        public ContactType DeliveryContact { get; set; }

        [XmlElement("AccountingContact")]
        public ContactType AccountingContact { get; set; }

        [XmlElement("BuyerContact")]
        public ContactType BuyerContact { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PartyType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("AgentParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class PartyType {
        [XmlIgnore]
        private List<PartyIdentificationType> _partyIdentification;

        [XmlIgnore]
        private List<PartyNameType> _partyName;

        [XmlIgnore]
        private List<PartyTaxSchemeType> _partyTaxScheme;

        [XmlIgnore]
        private List<PartyLegalEntityType> _partyLegalEntity;

        [XmlIgnore]
        private List<PersonType> _person;

        public PartyType()
        {
            _partyIdentification = new List<PartyIdentificationType>();
            _partyName = new List<PartyNameType>();
            _partyTaxScheme = new List<PartyTaxSchemeType>();
            _partyLegalEntity = new List<PartyLegalEntityType>();
            _person = new List<PersonType>();
        }

        [XmlElement("MarkCareIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType MarkCareIndicator { get; set; }

        [XmlElement("MarkAttentionIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType MarkAttentionIndicator { get; set; }

        [XmlElement("WebsiteURI", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType WebsiteURI { get; set; }

        [XmlElement("LogoReferenceID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType LogoReferenceID { get; set; }

        [XmlElement("EndpointID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType EndpointID { get; set; }

        [XmlElement("IndustryClassificationCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType IndustryClassificationCode { get; set; }

        [XmlElement("PartyIdentification")]
        public List<PartyIdentificationType> PartyIdentification
        {
            get
            {
                return _partyIdentification;
            }
            private set
            {
                _partyIdentification = value;
            }
        }

        [XmlIgnore]
        public bool PartyIdentificationSpecified
        {
            get { return PartyIdentification.Count != 0; }
        }

        [XmlElement("PartyName")]
        public List<PartyNameType> PartyName
        {
            get
            {
                return _partyName;
            }
            private set
            {
                _partyName = value;
            }
        }

        [XmlIgnore]
        public bool PartyNameSpecified
        {
            get { return PartyName.Count != 0; }
        }

        [XmlElement("Language")]
        public LanguageType Language { get; set; }

        [XmlElement("PostalAddress")]
        public AddressType PostalAddress { get; set; }

        [XmlElement("PhysicalLocation")]
        public LocationType PhysicalLocation { get; set; }

        [XmlElement("PartyTaxScheme")]
        public List<PartyTaxSchemeType> PartyTaxScheme
        {
            get
            {
                return _partyTaxScheme;
            }
            private set
            {
                _partyTaxScheme = value;
            }
        }

        [XmlIgnore]
        public bool PartyTaxSchemeSpecified
        {
            get { return PartyTaxScheme.Count != 0; }
        }

        [XmlElement("PartyLegalEntity")]
        public List<PartyLegalEntityType> PartyLegalEntity
        {
            get
            {
                return _partyLegalEntity;
            }
            private set
            {
                _partyLegalEntity = value;
            }
        }

        [XmlIgnore]
        public bool PartyLegalEntitySpecified
        {
            get { return PartyLegalEntity.Count != 0; }
        }

        [XmlElement("Contact")]
        public ContactType Contact { get; set; }

        [XmlElement("Person")]
        public List<PersonType> Person
        {
            get
            {
                return _person;
            }
            private set
            {
                _person = value;
            }
        }

        [XmlIgnore]
        public bool PersonSpecified
        {
            get { return Person.Count != 0; }
        }

        [XmlElement("AgentParty")]
        public PartyType AgentParty { get; set; }

        [XmlElement("FinancialAccount")]
        public FinancialAccountType FinancialAccount { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PartyTaxSchemeType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("PartyTaxScheme", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class PartyTaxSchemeType {
        [XmlIgnore]
        private List<TextType> _exemptionReason;

        public PartyTaxSchemeType()
        {
            _exemptionReason = new List<TextType>();
        }

        [XmlElement("RegistrationName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType RegistrationName { get; set; }

        [XmlElement("CompanyID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType CompanyID { get; set; }

        [XmlElement("TaxLevelCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType TaxLevelCode { get; set; }

        [XmlElement("ExemptionReasonCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType ExemptionReasonCode { get; set; }

        [XmlElement("ExemptionReason", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> ExemptionReason
        {
            get
            {
                return _exemptionReason;
            }
            private set
            {
                _exemptionReason = value;
            }
        }

        [XmlIgnore]
        public bool ExemptionReasonSpecified
        {
            get { return ExemptionReason.Count != 0; }
        }

        [XmlElement("RegistrationAddress")]
        public AddressType RegistrationAddress { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ShareholderPartyType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("ShareholderParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ShareholderPartyType {
        [XmlElement("PartecipationPercent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PercentType PartecipationPercent { get; set; }

        [XmlElement("Party")]
        public PartyType Party { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("AddressType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("Address", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class AddressType {
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("AddressTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType AddressTypeCode { get; set; }

        [XmlElement("AddressFormatCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType AddressFormatCode { get; set; }

        [XmlElement("Postbox", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Postbox { get; set; }

        [XmlElement("Floor", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Floor { get; set; }

        [XmlElement("Room", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Room { get; set; }

        [XmlElement("StreetName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType StreetName { get; set; }

        [XmlElement("AdditionalStreetName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType AdditionalStreetName { get; set; }

        [XmlElement("BlockName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType BlockName { get; set; }

        [XmlElement("BuildingName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType BuildingName { get; set; }

        [XmlElement("BuildingNumber", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType BuildingNumber { get; set; }

        [XmlElement("InhouseMail", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType InhouseMail { get; set; }

        [XmlElement("Department", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Department { get; set; }

        [XmlElement("MarkAttention", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType MarkAttention { get; set; }

        [XmlElement("MarkCare", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType MarkCare { get; set; }

        [XmlElement("PlotIdentification", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType PlotIdentification { get; set; }

        [XmlElement("CitySubdivisionName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType CitySubdivisionName { get; set; }

        [XmlElement("CityName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType CityName { get; set; }

        [XmlElement("PostalZone", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType PostalZone { get; set; }

        [XmlElement("CountrySubentity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType CountrySubentity { get; set; }

        [XmlElement("CountrySubentityCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType CountrySubentityCode { get; set; }

        [XmlElement("Region", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Region { get; set; }

        [XmlElement("District", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType District { get; set; }

        [XmlElement("TimezoneOffset", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType TimezoneOffset { get; set; }

        [XmlElement("Country")]
        public CountryType Country { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("LocationType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(LastExitPortLocation))]
    [XmlInclude(typeof(NotificationLocation))]
    [XmlInclude(typeof(OccurenceLocation))]
    [XmlInclude(typeof(ParticipatingLocationsLocation))]
    [XmlInclude(typeof(ToLocation))]
    [XmlInclude(typeof(TransshipPortLocation))]
    [XmlInclude(typeof(UnloadingLocation))]
    [XmlInclude(typeof(UnloadingPortLocation))]
    [XmlRoot("AlternativeDeliveryLocation", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class LocationType {
        [XmlIgnore]
        private List<TextType> _description;

        [XmlIgnore]
        private List<TextType> _conditions;

        [XmlIgnore]
        private List<PeriodType> _validityPeriod;

        [XmlIgnore]
        private List<LocationType> _subsidiaryLocation;

        public LocationType()
        {
            _description = new List<TextType>();
            _conditions = new List<TextType>();
            _validityPeriod = new List<PeriodType>();
            _subsidiaryLocation = new List<LocationType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("Description", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Description
        {
            get
            {
                return _description;
            }
            private set
            {
                _description = value;
            }
        }

        [XmlIgnore]
        public bool DescriptionSpecified
        {
            get { return Description.Count != 0; }
        }

        [XmlElement("Conditions", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Conditions
        {
            get
            {
                return _conditions;
            }
            private set
            {
                _conditions = value;
            }
        }

        [XmlIgnore]
        public bool ConditionsSpecified
        {
            get { return Conditions.Count != 0; }
        }

        [XmlElement("CountrySubentity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType CountrySubentity { get; set; }

        [XmlElement("CountrySubentityCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType CountrySubentityCode { get; set; }

        [XmlElement("LocationTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType LocationTypeCode { get; set; }

        [XmlElement("InformationURI", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType InformationURI { get; set; }

        [XmlElement("Name", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }

        [XmlElement("ValidityPeriod")]
        public List<PeriodType> ValidityPeriod
        {
            get
            {
                return _validityPeriod;
            }
            private set
            {
                _validityPeriod = value;
            }
        }

        [XmlIgnore]
        public bool ValidityPeriodSpecified
        {
            get { return ValidityPeriod.Count != 0; }
        }

        [XmlElement("Address")]
        public AddressType Address { get; set; }

        [XmlElement("SubsidiaryLocation")]
        public List<LocationType> SubsidiaryLocation
        {
            get
            {
                return _subsidiaryLocation;
            }
            private set
            {
                _subsidiaryLocation = value;
            }
        }

        [XmlIgnore]
        public bool SubsidiaryLocationSpecified
        {
            get { return SubsidiaryLocation.Count != 0; }
        }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ContactType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(BuyerContact))]
    [XmlRoot("AccountingContact", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContactType {
        [XmlIgnore]
        private List<TextType> _note;

        [XmlIgnore]
        private List<CommunicationType> _otherCommunication;

        public ContactType()
        {
            _note = new List<TextType>();
            _otherCommunication = new List<CommunicationType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("Name", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }

        [XmlElement("Telephone", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Telephone { get; set; }

        [XmlElement("Telefax", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Telefax { get; set; }

        [XmlElement("ElectronicMail", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType ElectronicMail { get; set; }

        [XmlElement("Note", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Note
        {
            get
            {
                return _note;
            }
            private set
            {
                _note = value;
            }
        }

        [XmlIgnore]
        public bool NoteSpecified
        {
            get { return Note.Count != 0; }
        }

        [XmlElement("OtherCommunication")]
        public List<CommunicationType> OtherCommunication
        {
            get
            {
                return _otherCommunication;
            }
            private set
            {
                _otherCommunication = value;
            }
        }

        [XmlIgnore]
        public bool OtherCommunicationSpecified
        {
            get { return OtherCommunication.Count != 0; }
        }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("CommunicationType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(OtherCommunication))]
    public class CommunicationType {
        [XmlElement("ChannelCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType ChannelCode { get; set; }

        [XmlElement("Channel", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Channel { get; set; }

        [XmlElement("Value", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Value { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PersonType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(TechnicalCommitteePerson))]
    [XmlRoot("Person", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class PersonType {
        [XmlIgnore]
        private List<DocumentReferenceType> _identityDocumentReference;

        public PersonType()
        {
            _identityDocumentReference = new List<DocumentReferenceType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("FirstName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType FirstName { get; set; }

        [XmlElement("FamilyName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType FamilyName { get; set; }

        [XmlElement("Title", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Title { get; set; }

        [XmlElement("MiddleName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType MiddleName { get; set; }

        [XmlElement("OtherName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType OtherName { get; set; }

        [XmlElement("NameSuffix", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType NameSuffix { get; set; }

        [XmlElement("JobTitle", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType JobTitle { get; set; }

        [XmlElement("NationalityID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType NationalityID { get; set; }

        [XmlElement("GenderCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType GenderCode { get; set; }

        [XmlElement("BirthDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType BirthDate { get; set; }

        [XmlElement("BirthplaceName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType BirthplaceName { get; set; }

        [XmlElement("OrganizationDepartment", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType OrganizationDepartment { get; set; }

        [XmlElement("Contact")]
        public ContactType Contact { get; set; }

        [XmlElement("FinancialAccount")]
        public FinancialAccountType FinancialAccount { get; set; }

        [XmlElement("IdentityDocumentReference")]
        public List<DocumentReferenceType> IdentityDocumentReference
        {
            get
            {
                return _identityDocumentReference;
            }
            private set
            {
                _identityDocumentReference = value;
            }
        }

        [XmlIgnore]
        public bool IdentityDocumentReferenceSpecified
        {
            get { return IdentityDocumentReference.Count != 0; }
        }

        [XmlElement("ResidenceAddress")]
        public AddressType ResidenceAddress { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("FinancialAccountType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("FinancialAccount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class FinancialAccountType {
        [XmlIgnore]
        private List<TextType> _paymentNote;

        public FinancialAccountType()
        {
            _paymentNote = new List<TextType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("Name", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }

        [XmlElement("AliasName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType AliasName { get; set; }

        [XmlElement("AccountTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType AccountTypeCode { get; set; }

        [XmlElement("AccountFormatCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType AccountFormatCode { get; set; }

        [XmlElement("CurrencyCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType CurrencyCode { get; set; }

        [XmlElement("PaymentNote", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> PaymentNote
        {
            get
            {
                return _paymentNote;
            }
            private set
            {
                _paymentNote = value;
            }
        }

        [XmlIgnore]
        public bool PaymentNoteSpecified
        {
            get { return PaymentNote.Count != 0; }
        }

        [XmlElement("FinancialInstitutionBranch")]
        public BranchType FinancialInstitutionBranch { get; set; }

        [XmlElement("Country")]
        public CountryType Country { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("FinancialInstitutionType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("FinancialInstitution", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class FinancialInstitutionType {
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("Name", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }

        [XmlElement("Address")]
        public AddressType Address { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("FinancialInstitutionBranch", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class FinancialInstitutionBranch : BranchType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PeriodType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("InvoicePeriod", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class PeriodType {
        [XmlIgnore]
        private List<CodeType> _descriptionCode;

        [XmlIgnore]
        private List<TextType> _description;

        public PeriodType()
        {
            _descriptionCode = new List<CodeType>();
            _description = new List<TextType>();
        }

        [XmlElement("StartDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType StartDate { get; set; }

        [XmlElement("StartTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType StartTime { get; set; }

        [XmlElement("EndDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType EndDate { get; set; }

        [XmlElement("EndTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType EndTime { get; set; }

        [XmlElement("DurationMeasure", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public MeasureType_2 DurationMeasure { get; set; }

        [XmlElement("DescriptionCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<CodeType> DescriptionCode
        {
            get
            {
                return _descriptionCode;
            }
            private set
            {
                _descriptionCode = value;
            }
        }

        [XmlIgnore]
        public bool DescriptionCodeSpecified
        {
            get { return DescriptionCode.Count != 0; }
        }

        [XmlElement("Description", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Description
        {
            get
            {
                return _description;
            }
            private set
            {
                _description = value;
            }
        }

        [XmlIgnore]
        public bool DescriptionSpecified
        {
            get { return Description.Count != 0; }
        }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("OrderReferenceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("OrderReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OrderReferenceType {
        [Required]
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("SalesOrderID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType SalesOrderID { get; set; }

        [XmlElement("CopyIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType CopyIndicator { get; set; }

        [XmlElement("UUID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType UUID { get; set; }

        [XmlElement("IssueDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType IssueDate { get; set; }

        [XmlElement("IssueTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType IssueTime { get; set; }

        [XmlElement("CustomerReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType CustomerReference { get; set; }

        [XmlElement("OrderTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType OrderTypeCode { get; set; }

        [XmlElement("DocumentReference")]
        public DocumentReferenceType DocumentReference { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("BillingReferenceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("BillingReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class BillingReferenceType {
        [XmlElement("InvoiceDocumentReference")]
        public DocumentReferenceType InvoiceDocumentReference { get; set; }

        [XmlElement("SelfBilledInvoiceDocumentReference")]
        public DocumentReferenceType SelfBilledInvoiceDocumentReference { get; set; }

        [XmlElement("CreditNoteDocumentReference")]
        public DocumentReferenceType CreditNoteDocumentReference { get; set; }

        [XmlElement("SelfBilledCreditNoteDocumentReference")]
        public DocumentReferenceType SelfBilledCreditNoteDocumentReference { get; set; }

        [XmlElement("DebitNoteDocumentReference")]
        public DocumentReferenceType DebitNoteDocumentReference { get; set; }

        [XmlElement("ReminderDocumentReference")]
        public DocumentReferenceType ReminderDocumentReference { get; set; }

        [XmlElement("AdditionalDocumentReference")]
        public DocumentReferenceType AdditionalDocumentReference { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DocumentReferenceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(CallForTendersDocumentReference))]
    [XmlInclude(typeof(CatalogueDocumentReference))]
    [XmlInclude(typeof(ContractDocumentReference))]
    [XmlInclude(typeof(ContractualDocumentReference))]
    [XmlInclude(typeof(CreditNoteDocumentReference))]
    [XmlInclude(typeof(LegalDocumentReference))]
    [XmlInclude(typeof(MinutesDocumentReference))]
    [XmlInclude(typeof(NoticeDocumentReference))]
    [XmlInclude(typeof(OrderDocumentReference))]
    [XmlInclude(typeof(OriginalDocumentReference))]
    [XmlInclude(typeof(OriginatorDocumentReference))]
    [XmlInclude(typeof(OriginatorDocumentReference_2))]
    [XmlInclude(typeof(ParentDocumentReference))]
    [XmlInclude(typeof(TechnicalDocumentReference))]
    [XmlInclude(typeof(TemplateDocumentReference))]
    [XmlInclude(typeof(TenderDocumentReference))]
    [XmlInclude(typeof(TransportProgressStatusRequestDocumentReference))]
    [XmlInclude(typeof(TransportServiceDescriptionDocumentReference))]
    [XmlInclude(typeof(TransportServiceDescriptionRequestDocumentReference))]
    [XmlRoot("AdditionalDocumentReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class DocumentReferenceType {
        [XmlIgnore]
        private List<TextType> _xPath;

        [XmlIgnore]
        private List<TextType> _documentDescription;

        public DocumentReferenceType()
        {
            _xPath = new List<TextType>();
            _documentDescription = new List<TextType>();
        }

        [Required]
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("CopyIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType CopyIndicator { get; set; }

        [XmlElement("UUID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType UUID { get; set; }

        [XmlElement("IssueDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType IssueDate { get; set; }

        [XmlElement("IssueTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType IssueTime { get; set; }

        [XmlElement("DocumentTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType DocumentTypeCode { get; set; }

        [XmlElement("DocumentType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType DocumentType { get; set; }

        [XmlElement("XPath", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> XPath
        {
            get
            {
                return _xPath;
            }
            private set
            {
                _xPath = value;
            }
        }

        [XmlIgnore]
        public bool XPathSpecified
        {
            get { return XPath.Count != 0; }
        }

        [XmlElement("LanguageID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType LanguageID { get; set; }

        [XmlElement("LocaleCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType LocaleCode { get; set; }

        [XmlElement("VersionID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType VersionID { get; set; }

        [XmlElement("DocumentStatusCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType DocumentStatusCode { get; set; }

        [XmlElement("DocumentDescription", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> DocumentDescription
        {
            get
            {
                return _documentDescription;
            }
            private set
            {
                _documentDescription = value;
            }
        }

        [XmlIgnore]
        public bool DocumentDescriptionSpecified
        {
            get { return DocumentDescription.Count != 0; }
        }

        [XmlElement("ValidityPeriod")]
        public PeriodType ValidityPeriod { get; set; }

        [XmlElement("IssuerParty")]
        public PartyType IssuerParty { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("LineReferenceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(CatalogueLineReference))]
    [XmlInclude(typeof(ParentDocumentLineReference))]
    [XmlRoot("DespatchLineReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class LineReferenceType {
        [Required]
        [XmlElement("LineID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType LineID { get; set; }

        [XmlElement("UUID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType UUID { get; set; }

        [XmlElement("LineStatusCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType LineStatusCode { get; set; }

        [XmlElement("DocumentReference")]
        public DocumentReferenceType DocumentReference { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DeliveryType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("Delivery", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class DeliveryType {
        [XmlIgnore]
        private List<PartyType> _notifyParty;

        [XmlIgnore]
        private List<DeliveryTermsType> _deliveryTerms;

        public DeliveryType()
        {
            _notifyParty = new List<PartyType>();
            _deliveryTerms = new List<DeliveryTermsType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("Quantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType Quantity { get; set; }

        [XmlElement("MinimumQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType MinimumQuantity { get; set; }

        [XmlElement("MaximumQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType MaximumQuantity { get; set; }

        [XmlElement("ActualDeliveryDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType ActualDeliveryDate { get; set; }

        [XmlElement("ActualDeliveryTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType ActualDeliveryTime { get; set; }

        [XmlElement("LatestDeliveryDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType LatestDeliveryDate { get; set; }

        [XmlElement("LatestDeliveryTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType LatestDeliveryTime { get; set; }

        [XmlElement("ReleaseID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ReleaseID { get; set; }

        [XmlElement("TrackingID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType TrackingID { get; set; }

        [XmlElement("DeliveryAddress")]
        public AddressType DeliveryAddress { get; set; }

        [XmlElement("DeliveryLocation")]
        public LocationType DeliveryLocation { get; set; }

        [XmlElement("AlternativeDeliveryLocation")]
        public LocationType AlternativeDeliveryLocation { get; set; }

        [XmlElement("RequestedDeliveryPeriod")]
        public PeriodType RequestedDeliveryPeriod { get; set; }

        [XmlElement("PromisedDeliveryPeriod")]
        public PeriodType PromisedDeliveryPeriod { get; set; }

        [XmlElement("EstimatedDeliveryPeriod")]
        public PeriodType EstimatedDeliveryPeriod { get; set; }

        [XmlElement("CarrierParty")]
        public PartyType CarrierParty { get; set; }

        [XmlElement("DeliveryParty")]
        public PartyType DeliveryParty { get; set; }

        [XmlElement("NotifyParty")]
        public List<PartyType> NotifyParty
        {
            get
            {
                return _notifyParty;
            }
            private set
            {
                _notifyParty = value;
            }
        }

        [XmlIgnore]
        public bool NotifyPartySpecified
        {
            get { return NotifyParty.Count != 0; }
        }

        [XmlElement("Despatch")]
        public DespatchType Despatch { get; set; }

        [XmlElement("DeliveryTerms")]
        public List<DeliveryTermsType> DeliveryTerms
        {
            get
            {
                return _deliveryTerms;
            }
            private set
            {
                _deliveryTerms = value;
            }
        }

        [XmlIgnore]
        public bool DeliveryTermsSpecified
        {
            get { return DeliveryTerms.Count != 0; }
        }

        [XmlElement("MinimumDeliveryUnit")]
        public DeliveryUnitType MinimumDeliveryUnit { get; set; }

        [XmlElement("MaximumDeliveryUnit")]
        public DeliveryUnitType MaximumDeliveryUnit { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DespatchType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("Despatch", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class DespatchType {
        [XmlIgnore]
        private List<TextType> _instructions;

        [XmlIgnore]
        private List<PartyType> _notifyParty;

        public DespatchType()
        {
            _instructions = new List<TextType>();
            _notifyParty = new List<PartyType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("RequestedDespatchDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType RequestedDespatchDate { get; set; }

        [XmlElement("RequestedDespatchTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType RequestedDespatchTime { get; set; }

        [XmlElement("EstimatedDespatchDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType EstimatedDespatchDate { get; set; }

        [XmlElement("EstimatedDespatchTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType EstimatedDespatchTime { get; set; }

        [XmlElement("ActualDespatchDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType ActualDespatchDate { get; set; }

        [XmlElement("ActualDespatchTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType ActualDespatchTime { get; set; }

        [XmlElement("GuaranteedDespatchDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType GuaranteedDespatchDate { get; set; }

        [XmlElement("GuaranteedDespatchTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType GuaranteedDespatchTime { get; set; }

        [XmlElement("ReleaseID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ReleaseID { get; set; }

        [XmlElement("Instructions", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Instructions
        {
            get
            {
                return _instructions;
            }
            private set
            {
                _instructions = value;
            }
        }

        [XmlIgnore]
        public bool InstructionsSpecified
        {
            get { return Instructions.Count != 0; }
        }

        [XmlElement("DespatchAddress")]
        public AddressType DespatchAddress { get; set; }

        [XmlElement("DespatchLocation")]
        public LocationType DespatchLocation { get; set; }

        [XmlElement("DespatchParty")]
        public PartyType DespatchParty { get; set; }

        [XmlElement("CarrierParty")]
        public PartyType CarrierParty { get; set; }

        [XmlElement("NotifyParty")]
        public List<PartyType> NotifyParty
        {
            get
            {
                return _notifyParty;
            }
            private set
            {
                _notifyParty = value;
            }
        }

        [XmlIgnore]
        public bool NotifyPartySpecified
        {
            get { return NotifyParty.Count != 0; }
        }

        [XmlElement("Contact")]
        public ContactType Contact { get; set; }

        [XmlElement("EstimatedDespatchPeriod")]
        public PeriodType EstimatedDespatchPeriod { get; set; }

        [XmlElement("RequestedDespatchPeriod")]
        public PeriodType RequestedDespatchPeriod { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DeliveryUnitType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("MaximumDeliveryUnit", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class DeliveryUnitType {
        [Required]
        [XmlElement("BatchQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType BatchQuantity { get; set; }

        [XmlElement("ConsumerUnitQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType ConsumerUnitQuantity { get; set; }

        [XmlElement("HazardousRiskIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType HazardousRiskIndicator { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DeliveryTermsType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("DeliveryTerms", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class DeliveryTermsType {
        [XmlIgnore]
        private List<TextType> _specialTerms;

        [XmlIgnore]
        private List<TextType> _lossRisk;

        public DeliveryTermsType()
        {
            _specialTerms = new List<TextType>();
            _lossRisk = new List<TextType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("SpecialTerms", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> SpecialTerms
        {
            get
            {
                return _specialTerms;
            }
            private set
            {
                _specialTerms = value;
            }
        }

        [XmlIgnore]
        public bool SpecialTermsSpecified
        {
            get { return SpecialTerms.Count != 0; }
        }

        [XmlElement("LossRiskResponsibilityCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType LossRiskResponsibilityCode { get; set; }

        [XmlElement("LossRisk", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> LossRisk
        {
            get
            {
                return _lossRisk;
            }
            private set
            {
                _lossRisk = value;
            }
        }

        [XmlIgnore]
        public bool LossRiskSpecified
        {
            get { return LossRisk.Count != 0; }
        }

        [XmlElement("Amount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType Amount { get; set; }

        [XmlElement("DeliveryLocation")]
        public LocationType DeliveryLocation { get; set; }

        [XmlElement("AllowanceCharge")]
        public AllowanceChargeType AllowanceCharge { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PaymentTermsType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("PaymentTerms", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class PaymentTermsType {
        [XmlIgnore]
        private List<IdentifierType> _paymentMeansID;

        [XmlIgnore]
        private List<TextType> _note;

        public PaymentTermsType()
        {
            _paymentMeansID = new List<IdentifierType>();
            _note = new List<TextType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("PaymentMeansID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<IdentifierType> PaymentMeansID
        {
            get
            {
                return _paymentMeansID;
            }
            private set
            {
                _paymentMeansID = value;
            }
        }

        [XmlIgnore]
        public bool PaymentMeansIDSpecified
        {
            get { return PaymentMeansID.Count != 0; }
        }

        [XmlElement("PrepaidPaymentReferenceID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType PrepaidPaymentReferenceID { get; set; }

        [XmlElement("Note", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Note
        {
            get
            {
                return _note;
            }
            private set
            {
                _note = value;
            }
        }

        [XmlIgnore]
        public bool NoteSpecified
        {
            get { return Note.Count != 0; }
        }

        [XmlElement("ReferenceEventCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType ReferenceEventCode { get; set; }

        [XmlElement("SettlementDiscountPercent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PercentType SettlementDiscountPercent { get; set; }

        [XmlElement("PenaltySurchargePercent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PercentType PenaltySurchargePercent { get; set; }

        [XmlElement("PaymentPercent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PercentType PaymentPercent { get; set; }

        [XmlElement("Amount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType Amount { get; set; }

        [XmlElement("SettlementDiscountAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType SettlementDiscountAmount { get; set; }

        [XmlElement("PenaltyAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType PenaltyAmount { get; set; }

        [XmlElement("PaymentTermsDetailsURI", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType PaymentTermsDetailsURI { get; set; }

        [XmlElement("PaymentDueDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType PaymentDueDate { get; set; }

        [XmlElement("InstallmentDueDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType InstallmentDueDate { get; set; }

        [XmlElement("InvoicingPartyReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType InvoicingPartyReference { get; set; }

        [XmlElement("SettlementPeriod")]
        public PeriodType SettlementPeriod { get; set; }

        [XmlElement("PenaltyPeriod")]
        public PeriodType PenaltyPeriod { get; set; }

        [XmlElement("ExchangeRate")]
        public ExchangeRateType ExchangeRate { get; set; }

        [XmlElement("ValidityPeriod")]
        public PeriodType ValidityPeriod { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ExchangeRateType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("ExchangeRate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ExchangeRateType {
        [Required]
        [XmlElement("SourceCurrencyCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType SourceCurrencyCode { get; set; }

        [Required]
        [XmlElement("TargetCurrencyCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType TargetCurrencyCode { get; set; }

        [XmlElement("ExchangeMarketID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ExchangeMarketID { get; set; }

        [XmlElement("MathematicOperatorCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType MathematicOperatorCode { get; set; }

        [XmlElement("Date", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType Date { get; set; }

        [XmlElement("ForeignExchangeContract")]
        public ContractType ForeignExchangeContract { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ContractType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("Contract", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ContractType {
        [XmlIgnore]
        private List<TextType> _note;

        [XmlIgnore]
        private List<TextType> _description;

        [XmlIgnore]
        private List<DocumentReferenceType> _contractDocumentReference;

        public ContractType()
        {
            _note = new List<TextType>();
            _description = new List<TextType>();
            _contractDocumentReference = new List<DocumentReferenceType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("IssueDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType IssueDate { get; set; }

        [XmlElement("IssueTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType IssueTime { get; set; }

        [XmlElement("NominationDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType NominationDate { get; set; }

        [XmlElement("NominationTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType NominationTime { get; set; }

        [XmlElement("ContractTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType ContractTypeCode { get; set; }

        [XmlElement("ContractType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType ContractTypeProperty { get; set; }

        [XmlElement("Note", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Note
        {
            get
            {
                return _note;
            }
            private set
            {
                _note = value;
            }
        }

        [XmlIgnore]
        public bool NoteSpecified
        {
            get { return Note.Count != 0; }
        }

        [XmlElement("VersionID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType VersionID { get; set; }

        [XmlElement("Description", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Description
        {
            get
            {
                return _description;
            }
            private set
            {
                _description = value;
            }
        }

        [XmlIgnore]
        public bool DescriptionSpecified
        {
            get { return Description.Count != 0; }
        }

        [XmlElement("ValidityPeriod")]
        public PeriodType ValidityPeriod { get; set; }

        [XmlElement("ContractDocumentReference")]
        public List<DocumentReferenceType> ContractDocumentReference
        {
            get
            {
                return _contractDocumentReference;
            }
            private set
            {
                _contractDocumentReference = value;
            }
        }

        [XmlIgnore]
        public bool ContractDocumentReferenceSpecified
        {
            get { return ContractDocumentReference.Count != 0; }
        }

        [XmlElement("NominationPeriod")]
        public PeriodType NominationPeriod { get; set; }

        [XmlElement("ContractualDelivery")]
        public DeliveryType ContractualDelivery { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("AllowanceChargeType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("AllowanceCharge", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class AllowanceChargeType {
        [XmlIgnore]
        private List<TextType> _allowanceChargeReason;

        [XmlIgnore]
        private List<TaxCategoryType> _taxCategory;

        public AllowanceChargeType()
        {
            _allowanceChargeReason = new List<TextType>();
            _taxCategory = new List<TaxCategoryType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [Required]
        [XmlElement("ChargeIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType ChargeIndicator { get; set; }

        [XmlElement("AllowanceChargeReasonCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType AllowanceChargeReasonCode { get; set; }

        [XmlElement("AllowanceChargeReason", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> AllowanceChargeReason
        {
            get
            {
                return _allowanceChargeReason;
            }
            private set
            {
                _allowanceChargeReason = value;
            }
        }

        [XmlIgnore]
        public bool AllowanceChargeReasonSpecified
        {
            get { return AllowanceChargeReason.Count != 0; }
        }

        [XmlElement("MultiplierFactorNumeric", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public NumericType MultiplierFactorNumeric { get; set; }

        [XmlElement("PrepaidIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType PrepaidIndicator { get; set; }

        [XmlElement("SequenceNumeric", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public NumericType SequenceNumeric { get; set; }

        [Required]
        [XmlElement("Amount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType Amount { get; set; }

        [XmlElement("BaseAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType BaseAmount { get; set; }

        [XmlElement("AccountingCostCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType AccountingCostCode { get; set; }

        [XmlElement("AccountingCost", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType AccountingCost { get; set; }

        [XmlElement("PerUnitAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType PerUnitAmount { get; set; }

        [XmlElement("TaxCategory")]
        public List<TaxCategoryType> TaxCategory
        {
            get
            {
                return _taxCategory;
            }
            private set
            {
                _taxCategory = value;
            }
        }

        [XmlIgnore]
        public bool TaxCategorySpecified
        {
            get { return TaxCategory.Count != 0; }
        }

        [XmlElement("TaxTotal")]
        public TaxTotalType TaxTotal { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("TaxCategoryType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("ClassifiedTaxCategory", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class TaxCategoryType {
        [XmlIgnore]
        private List<TextType> _taxExemptionReason;

        public TaxCategoryType()
        {
            _taxExemptionReason = new List<TextType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("Name", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }

        [XmlElement("Percent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PercentType Percent { get; set; }

        [XmlElement("BaseUnitMeasure", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public MeasureType_2 BaseUnitMeasure { get; set; }

        [XmlElement("PerUnitAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType PerUnitAmount { get; set; }

        [XmlElement("TaxExemptionReasonCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType TaxExemptionReasonCode { get; set; }

        [XmlElement("TaxExemptionReason", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> TaxExemptionReason
        {
            get
            {
                return _taxExemptionReason;
            }
            private set
            {
                _taxExemptionReason = value;
            }
        }

        [XmlIgnore]
        public bool TaxExemptionReasonSpecified
        {
            get { return TaxExemptionReason.Count != 0; }
        }

        [XmlElement("TierRange", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType TierRange { get; set; }

        [XmlElement("TierRatePercent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PercentType TierRatePercent { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("TaxSubtotalType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("TaxSubtotal", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class TaxSubtotalType {
        [XmlElement("TaxableAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType TaxableAmount { get; set; }

        [Required]
        [XmlElement("TaxAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType TaxAmount { get; set; }

        [XmlElement("CalculationSequenceNumeric", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public NumericType CalculationSequenceNumeric { get; set; }

        [XmlElement("TransactionCurrencyTaxAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType TransactionCurrencyTaxAmount { get; set; }

        [XmlElement("Percent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PercentType Percent { get; set; }

        [XmlElement("BaseUnitMeasure", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public MeasureType_2 BaseUnitMeasure { get; set; }

        [XmlElement("PerUnitAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType PerUnitAmount { get; set; }

        [XmlElement("TierRange", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType TierRange { get; set; }

        [XmlElement("TierRatePercent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PercentType TierRatePercent { get; set; }

        [Required]
        [XmlElement("TaxCategory")]
        public TaxCategoryType TaxCategory { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("WithholdingTaxTotal", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class WithholdingTaxTotal : TaxTotalType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("QuotedMonetaryTotal", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class QuotedMonetaryTotal : MonetaryTotalType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("RequestedMonetaryTotal", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class RequestedMonetaryTotal : MonetaryTotalType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("SubInvoiceLine", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class SubInvoiceLine : InvoiceLineType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("SupplyItem", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class SupplyItem : ItemType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("RequestedLanguage", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class RequestedLanguage : LanguageType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("ReferencedPackage", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ReferencedPackage : PackageType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("MaximumTemperature", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class MaximumTemperature : TemperatureType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("EmergencyTemperature", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class EmergencyTemperature : TemperatureType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("FlashpointTemperature", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class FlashpointTemperature : TemperatureType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("MainTransportationService", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class MainTransportationService : TransportationServiceType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("FinalDeliveryTransportationService", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class FinalDeliveryTransportationService : TransportationServiceType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("FinancialCapability", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class FinancialCapability : CapabilityType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("DestinationCountry", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class DestinationCountry : CountryType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("ExportCountry", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ExportCountry : CountryType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("FinalDestinationCountry", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class FinalDestinationCountry : CountryType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("IssuingCountry", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class IssuingCountry : CountryType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ItemIdentificationType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(BuyersItemIdentification))]
    [XmlInclude(typeof(CatalogueItemIdentification))]
    [XmlRoot("AdditionalItemIdentification", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ItemIdentificationType {
        [XmlIgnore]
        private List<DimensionType> _measurementDimension;

        public ItemIdentificationType()
        {
            _measurementDimension = new List<DimensionType>();
        }

        [Required]
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("ExtendedID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ExtendedID { get; set; }

        [XmlElement("BarcodeSymbologyID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType BarcodeSymbologyID { get; set; }

        [XmlElement("MeasurementDimension")]
        public List<DimensionType> MeasurementDimension
        {
            get
            {
                return _measurementDimension;
            }
            private set
            {
                _measurementDimension = value;
            }
        }

        [XmlIgnore]
        public bool MeasurementDimensionSpecified
        {
            get { return MeasurementDimension.Count != 0; }
        }

        [XmlElement("IssuerParty")]
        public PartyType IssuerParty { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("CommodityClassificationType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(UnsupportedCommodityClassification))]
    [XmlRoot("CommodityClassification", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class CommodityClassificationType {
        [XmlElement("NatureCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType NatureCode { get; set; }

        [XmlElement("CargoTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType CargoTypeCode { get; set; }

        [XmlElement("CommodityCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType CommodityCode { get; set; }

        [XmlElement("ItemClassificationCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType ItemClassificationCode { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ItemPropertyType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(KeywordItemProperty))]
    [XmlRoot("AdditionalItemProperty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ItemPropertyType {
        [XmlIgnore]
        private List<TextType> _valueQualifier;

        [XmlIgnore]
        private List<TextType> _listValue;

        public ItemPropertyType()
        {
            _valueQualifier = new List<TextType>();
            _listValue = new List<TextType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [Required]
        [XmlElement("Name", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }

        [XmlElement("NameCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType NameCode { get; set; }

        [XmlElement("TestMethod", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType TestMethod { get; set; }

        [XmlElement("Value", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Value { get; set; }

        [XmlElement("ValueQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType ValueQuantity { get; set; }

        [XmlElement("ValueQualifier", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> ValueQualifier
        {
            get
            {
                return _valueQualifier;
            }
            private set
            {
                _valueQualifier = value;
            }
        }

        [XmlIgnore]
        public bool ValueQualifierSpecified
        {
            get { return ValueQualifier.Count != 0; }
        }

        [XmlElement("ImportanceCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType ImportanceCode { get; set; }

        [XmlElement("ListValue", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> ListValue
        {
            get
            {
                return _listValue;
            }
            private set
            {
                _listValue = value;
            }
        }

        [XmlIgnore]
        public bool ListValueSpecified
        {
            get { return ListValue.Count != 0; }
        }

        [XmlElement("UsabilityPeriod")]
        public PeriodType UsabilityPeriod { get; set; }

        [XmlElement("RangeDimension")]
        public DimensionType RangeDimension { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DimensionType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(PalletSpaceMeasurementDimension))]
    [XmlInclude(typeof(TotalCapacityDimension))]
    [XmlRoot("Dimension", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class DimensionType {
        [XmlIgnore]
        private List<TextType> _description;

        public DimensionType()
        {
            _description = new List<TextType>();
        }

        [Required]
        [XmlElement("AttributeID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType AttributeID { get; set; }

        [XmlElement("Measure", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public MeasureType_3 Measure { get; set; }

        [XmlElement("Description", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Description
        {
            get
            {
                return _description;
            }
            private set
            {
                _description = value;
            }
        }

        [XmlIgnore]
        public bool DescriptionSpecified
        {
            get { return Description.Count != 0; }
        }

        [XmlElement("MinimumMeasure")]
        public MinimumMeasureType MinimumMeasure { get; set; }

        [XmlElement("MaximumMeasure", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public MeasureType_2 MaximumMeasure { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PriceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("AlternativeConditionPrice", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class PriceType {
        [XmlIgnore]
        private List<TextType> _priceChangeReason;

        [XmlIgnore]
        private List<PeriodType> _validityPeriod;

        [XmlIgnore]
        private List<AllowanceChargeType> _allowanceCharge;

        public PriceType()
        {
            _priceChangeReason = new List<TextType>();
            _validityPeriod = new List<PeriodType>();
            _allowanceCharge = new List<AllowanceChargeType>();
        }

        [Required]
        [XmlElement("PriceAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType PriceAmount { get; set; }

        [XmlElement("BaseQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType BaseQuantity { get; set; }

        [XmlElement("PriceChangeReason", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> PriceChangeReason
        {
            get
            {
                return _priceChangeReason;
            }
            private set
            {
                _priceChangeReason = value;
            }
        }

        [XmlIgnore]
        public bool PriceChangeReasonSpecified
        {
            get { return PriceChangeReason.Count != 0; }
        }

        [XmlElement("PriceTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType PriceTypeCode { get; set; }

        [XmlElement("PriceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType PriceTypeProperty { get; set; }

        [XmlElement("ValidityPeriod")]
        public List<PeriodType> ValidityPeriod
        {
            get
            {
                return _validityPeriod;
            }
            private set
            {
                _validityPeriod = value;
            }
        }

        [XmlIgnore]
        public bool ValidityPeriodSpecified
        {
            get { return ValidityPeriod.Count != 0; }
        }

        [XmlElement("AllowanceCharge")]
        public List<AllowanceChargeType> AllowanceCharge
        {
            get
            {
                return _allowanceCharge;
            }
            private set
            {
                _allowanceCharge = value;
            }
        }

        [XmlIgnore]
        public bool AllowanceChargeSpecified
        {
            get { return AllowanceCharge.Count != 0; }
        }

        [XmlElement("PricingExchangeRate")]
        public ExchangeRateType PricingExchangeRate { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PricingReferenceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("PricingReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class PricingReferenceType {
        [XmlIgnore]
        private List<PriceType> _alternativeConditionPrice;

        public PricingReferenceType()
        {
            _alternativeConditionPrice = new List<PriceType>();
        }

        [XmlElement("OriginalItemLocationQuantity")]
        public ItemLocationQuantityType OriginalItemLocationQuantity { get; set; }

        [XmlElement("AlternativeConditionPrice")]
        public List<PriceType> AlternativeConditionPrice
        {
            get
            {
                return _alternativeConditionPrice;
            }
            private set
            {
                _alternativeConditionPrice = value;
            }
        }

        [XmlIgnore]
        public bool AlternativeConditionPriceSpecified
        {
            get { return AlternativeConditionPrice.Count != 0; }
        }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PriceExtensionType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("ItemPriceExtension", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class PriceExtensionType {
        [XmlIgnore]
        private List<TaxTotalType> _taxTotal;

        public PriceExtensionType()
        {
            _taxTotal = new List<TaxTotalType>();
        }

        [Required]
        [XmlElement("Amount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType Amount { get; set; }

        [XmlElement("TaxTotal")]
        public List<TaxTotalType> TaxTotal
        {
            get
            {
                return _taxTotal;
            }
            private set
            {
                _taxTotal = value;
            }
        }

        [XmlIgnore]
        public bool TaxTotalSpecified
        {
            get { return TaxTotal.Count != 0; }
        }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ItemLocationQuantityType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(OfferedItemLocationQuantity))]
    [XmlInclude(typeof(OriginalItemLocationQuantity))]
    [XmlRoot("ItemLocationQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ItemLocationQuantityType {
        [XmlIgnore]
        private List<TextType> _tradingRestrictions;

        [XmlIgnore]
        private List<AddressType> _applicableTerritoryAddress;

        [XmlIgnore]
        private List<DeliveryUnitType> _deliveryUnit;

        [XmlIgnore]
        private List<TaxCategoryType> _applicableTaxCategory;

        [XmlIgnore]
        private List<AllowanceChargeType> _allowanceCharge;

        public ItemLocationQuantityType()
        {
            _tradingRestrictions = new List<TextType>();
            _applicableTerritoryAddress = new List<AddressType>();
            _deliveryUnit = new List<DeliveryUnitType>();
            _applicableTaxCategory = new List<TaxCategoryType>();
            _allowanceCharge = new List<AllowanceChargeType>();
        }

        [XmlElement("LeadTimeMeasure")]
        public LeadTimeMeasureType LeadTimeMeasure { get; set; }

        [XmlElement("MinimumQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType MinimumQuantity { get; set; }

        [XmlElement("MaximumQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType MaximumQuantity { get; set; }

        [XmlElement("HazardousRiskIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType HazardousRiskIndicator { get; set; }

        [XmlElement("TradingRestrictions", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> TradingRestrictions
        {
            get
            {
                return _tradingRestrictions;
            }
            private set
            {
                _tradingRestrictions = value;
            }
        }

        [XmlIgnore]
        public bool TradingRestrictionsSpecified
        {
            get { return TradingRestrictions.Count != 0; }
        }

        [XmlElement("ApplicableTerritoryAddress")]
        public List<AddressType> ApplicableTerritoryAddress
        {
            get
            {
                return _applicableTerritoryAddress;
            }
            private set
            {
                _applicableTerritoryAddress = value;
            }
        }

        [XmlIgnore]
        public bool ApplicableTerritoryAddressSpecified
        {
            get { return ApplicableTerritoryAddress.Count != 0; }
        }

        [XmlElement("Price")]
        public PriceType Price { get; set; }

        [XmlElement("DeliveryUnit")]
        public List<DeliveryUnitType> DeliveryUnit
        {
            get
            {
                return _deliveryUnit;
            }
            private set
            {
                _deliveryUnit = value;
            }
        }

        [XmlIgnore]
        public bool DeliveryUnitSpecified
        {
            get { return DeliveryUnit.Count != 0; }
        }

        [XmlElement("ApplicableTaxCategory")]
        public List<TaxCategoryType> ApplicableTaxCategory
        {
            get
            {
                return _applicableTaxCategory;
            }
            private set
            {
                _applicableTaxCategory = value;
            }
        }

        [XmlIgnore]
        public bool ApplicableTaxCategorySpecified
        {
            get { return ApplicableTaxCategory.Count != 0; }
        }

        [XmlElement("AllowanceCharge")]
        public List<AllowanceChargeType> AllowanceCharge
        {
            get
            {
                return _allowanceCharge;
            }
            private set
            {
                _allowanceCharge = value;
            }
        }

        [XmlIgnore]
        public bool AllowanceChargeSpecified
        {
            get { return AllowanceCharge.Count != 0; }
        }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ItemInstanceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("ItemInstance", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ItemInstanceType {
        [XmlIgnore]
        private List<ItemPropertyType> _additionalItemProperty;

        public ItemInstanceType()
        {
            _additionalItemProperty = new List<ItemPropertyType>();
        }

        [XmlElement("ProductTraceID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ProductTraceID { get; set; }

        [XmlElement("ManufactureDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType ManufactureDate { get; set; }

        [XmlElement("ManufactureTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType ManufactureTime { get; set; }

        [XmlElement("BestBeforeDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType BestBeforeDate { get; set; }

        [XmlElement("RegistrationID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType RegistrationID { get; set; }

        [XmlElement("SerialID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType SerialID { get; set; }

        [XmlElement("AdditionalItemProperty")]
        public List<ItemPropertyType> AdditionalItemProperty
        {
            get
            {
                return _additionalItemProperty;
            }
            private set
            {
                _additionalItemProperty = value;
            }
        }

        [XmlIgnore]
        public bool AdditionalItemPropertySpecified
        {
            get { return AdditionalItemProperty.Count != 0; }
        }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("CertificateType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("Certificate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class CertificateType {
        [XmlIgnore]
        private List<TextType> _remarks;

        [XmlIgnore]
        private List<DocumentReferenceType> _documentReference;

        public CertificateType()
        {
            _remarks = new List<TextType>();
            _documentReference = new List<DocumentReferenceType>();
        }

        [Required]
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [Required]
        [XmlElement("CertificateTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType CertificateTypeCode { get; set; }

        [Required]
        [XmlElement("CertificateType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType CertificateTypeProperty { get; set; }

        [XmlElement("Remarks", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Remarks
        {
            get
            {
                return _remarks;
            }
            private set
            {
                _remarks = value;
            }
        }

        [XmlIgnore]
        public bool RemarksSpecified
        {
            get { return Remarks.Count != 0; }
        }

        [Required]
        [XmlElement("IssuerParty")]
        public PartyType IssuerParty { get; set; }

        [XmlElement("DocumentReference")]
        public List<DocumentReferenceType> DocumentReference
        {
            get
            {
                return _documentReference;
            }
            private set
            {
                _documentReference = value;
            }
        }

        [XmlIgnore]
        public bool DocumentReferenceSpecified
        {
            get { return DocumentReference.Count != 0; }
        }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("HazardousItemType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("HazardousItem", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class HazardousItemType {
        [XmlIgnore]
        private List<TextType> _additionalInformation;

        [XmlIgnore]
        private List<TemperatureType> _additionalTemperature;

        public HazardousItemType()
        {
            _additionalInformation = new List<TextType>();
            _additionalTemperature = new List<TemperatureType>();
        }

        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("PlacardNotation", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType PlacardNotation { get; set; }

        [XmlElement("PlacardEndorsement", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType PlacardEndorsement { get; set; }

        [XmlElement("AdditionalInformation", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> AdditionalInformation
        {
            get
            {
                return _additionalInformation;
            }
            private set
            {
                _additionalInformation = value;
            }
        }

        [XmlIgnore]
        public bool AdditionalInformationSpecified
        {
            get { return AdditionalInformation.Count != 0; }
        }

        [XmlElement("UNDGCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType UNDGCode { get; set; }

        [XmlElement("EmergencyProceduresCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType EmergencyProceduresCode { get; set; }

        [XmlElement("MedicalFirstAidGuideCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType MedicalFirstAidGuideCode { get; set; }

        [XmlElement("TechnicalName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType TechnicalName { get; set; }

        [XmlElement("CategoryName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType CategoryName { get; set; }

        [XmlElement("HazardousCategoryCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType HazardousCategoryCode { get; set; }

        [XmlElement("UpperOrangeHazardPlacardID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType UpperOrangeHazardPlacardID { get; set; }

        [XmlElement("LowerOrangeHazardPlacardID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType LowerOrangeHazardPlacardID { get; set; }

        [XmlElement("MarkingID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType MarkingID { get; set; }

        [XmlElement("HazardClassID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType HazardClassID { get; set; }

        [XmlElement("NetWeightMeasure")]
        public NetWeightMeasureType NetWeightMeasure { get; set; }

        [XmlElement("NetVolumeMeasure")]
        public NetVolumeMeasureType NetVolumeMeasure { get; set; }

        [XmlElement("Quantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType Quantity { get; set; }

        [XmlElement("ContactParty")]
        public PartyType ContactParty { get; set; }

        [XmlElement("EmergencyTemperature")]
        public TemperatureType EmergencyTemperature { get; set; }

        [XmlElement("FlashpointTemperature")]
        public TemperatureType FlashpointTemperature { get; set; }

        [XmlElement("AdditionalTemperature")]
        public List<TemperatureType> AdditionalTemperature
        {
            get
            {
                return _additionalTemperature;
            }
            private set
            {
                _additionalTemperature = value;
            }
        }

        [XmlIgnore]
        public bool AdditionalTemperatureSpecified
        {
            get { return AdditionalTemperature.Count != 0; }
        }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ClassificationSchemeType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("ClassificationScheme", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ClassificationSchemeType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ClauseType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("Clause", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ClauseType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ConsignmentType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("Consignment", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ConsignmentType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("EnvironmentalEmissionType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("EnvironmentalEmission", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class EnvironmentalEmissionType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("EvaluationCriterionType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(TechnicalEvaluationCriterion))]
    [XmlRoot("EvaluationCriterion", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class EvaluationCriterionType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("EventLineItemType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("EventLineItem", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class EventLineItemType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("EventType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(OpenTenderEvent))]
    [XmlRoot("Event", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class EventType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("EvidenceSuppliedType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("EvidenceSupplied", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class EvidenceSuppliedType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("GoodsItemType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("GoodsItem", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class GoodsItemType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("LineItemType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(BuyerProposedSubstituteLineItem))]
    [XmlRoot("LineItem", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class LineItemType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PickupType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("Pickup", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class PickupType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("RenewalType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("Renewal", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class RenewalType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ServiceFrequencyType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("ScheduledServiceFrequency", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ServiceFrequencyType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ShipmentStageType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(OnCarriageShipmentStage))]
    [XmlRoot("ShipmentStage", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ShipmentStageType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ShipmentType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("Shipment", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class ShipmentType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("SubcontractTermsType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("SubcontractTerms", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class SubcontractTermsType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("TenderedProjectType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(TenderedProject))]
    [XmlRoot("AwardedTenderedProject", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class TenderedProjectType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("TransportEquipmentType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(ContainedInTransportEquipment))]
    [XmlInclude(typeof(ContainingTransportEquipment))]
    [XmlInclude(typeof(UnsupportedTransportEquipment))]
    [XmlRoot("TransportEquipment", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class TransportEquipmentType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("TransportEventType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(OptionalTakeoverTransportEvent))]
    [XmlRoot("TransportEvent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class TransportEventType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("WinningPartyType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("WinningParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class WinningPartyType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DutyType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(TimeDuty))]
    [XmlRoot("CallDuty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class DutyType_2 {
    }
}
