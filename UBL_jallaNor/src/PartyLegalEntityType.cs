namespace UBL_jallaNor {
    using System.Xml.Serialization;
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.CodeDom.Compiler;

    /// <summary>
    ///A legal aspects of a party.
    ///</summary>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlTypeAttribute("PartyLegalEntityType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute("PartyLegalEntity", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class PartyLegalEntityType {
        
        [XmlIgnore()]
        private System.Collections.Generic.List<ShareholderPartyType> _shareholderParty;

        /// <summary>
        ///The full, formally registered name of the legal entity.
        ///</summary>
        [XmlElementAttribute("RegistrationName", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType RegistrationName {
            get; set;
        }

        /// <summary>
        ///A unique registration identifier for the legal entity assigned to the Party by an external body.
        ///</summary>
        [XmlElementAttribute("CompanyID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType CompanyID {
            get; set;
        }

        /// <summary>
        ///The date that the corporation was founded.
        ///</summary>
        [XmlElementAttribute("RegistrationDate", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType RegistrationDate {
            get; set;
        }

        /// <summary>
        ///The date that the organization registration expires.
        ///</summary>
        [XmlElementAttribute("RegistrationExpirationDate", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType RegistrationExpirationDate {
            get; set;
        }

        /// <summary>
        ///A coded indication of the legal structure of a legal entity.
        ///</summary>
        [XmlElementAttribute("CompanyLegalFormCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType CompanyLegalFormCode {
            get; set;
        }

        /// <summary>
        ///The entire company legal form registered with the registration authority.
        ///</summary>
        [XmlElementAttribute("CompanyLegalForm", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType CompanyLegalForm {
            get; set;
        }

        /// <summary>
        ///Indicator for a legal entity that is owned by a single person. True if the Party is a sole proprietorship, false if it is not.
        ///</summary>
        [XmlElementAttribute("SoleProprietorshipIndicator", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType SoleProprietorshipIndicator {
            get; set;
        }

        /// <summary>
        ///A coded indication of the liquidation status of Company.
        ///</summary>
        [XmlElementAttribute("CompanyLiquidationStatusCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType CompanyLiquidationStatusCode {
            get; set;
        }

        /// <summary>
        ///Total amount of shares issued in the company enterprise. Typically associated with a public limited liability company.
        ///</summary>
        [XmlElementAttribute("CorporateStockAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType CorporateStockAmount {
            get; set;
        }

        /// <summary>
        ///Indicator for shares in the stock that have been paid in full. True if all shares have been paid, false if only some have been paid or not at all.
        ///</summary>
        [XmlElementAttribute("FullyPaidSharesIndicator", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType FullyPaidSharesIndicator {
            get; set;
        }

        /// <summary>
        ///A group of business terms providing information about the official registration address of the company. This may not be the same as physical address information.
        ///</summary>
        [XmlElementAttribute("RegistrationAddress")]
        public AddressType RegistrationAddress {
            get; set;
        }

        /// <summary>
        ///A group of business terms providing information about the company Corporate Registration Scheme of a company.
        ///</summary>
        [XmlElementAttribute("CorporateRegistrationScheme")]
        public CorporateRegistrationSchemeType CorporateRegistrationScheme {
            get; set;
        }

        /// <summary>
        ///A group of business terms providing information about the corporate group holding company head office Party.
        ///</summary>
        [XmlElementAttribute("HeadOfficeParty")]
        public PartyType HeadOfficeParty {
            get; set;
        }

        /// <summary>
        ///A group of business terms providing information about the Party specifying a shareholder.
        ///</summary>
        [XmlElementAttribute("ShareholderParty")]
        public System.Collections.Generic.List<ShareholderPartyType> ShareholderParty {
            get {
                return _shareholderParty;
            }
            private set {
                _shareholderParty = value;
            }
        }
        
        [XmlIgnore()]
        public bool ShareholderPartySpecified {
            get {
                return ShareholderParty.Count != 0;
            }
        }

        public PartyLegalEntityType() {
            this._shareholderParty = new System.Collections.Generic.List<ShareholderPartyType>();
        }
    }
}
