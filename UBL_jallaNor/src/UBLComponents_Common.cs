namespace UBL_jallaNor {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ItemType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.Xml.Serialization.XmlRootAttribute("Item", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupplyItem))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ItemType {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<TextType> _description;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<TextType> _additionalInformation;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<TextType> _keyword;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<TextType> _brandName;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<TextType> _modelName;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<ItemIdentificationType> _manufacturersItemIdentification;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<ItemIdentificationType> _additionalItemIdentification;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<DocumentReferenceType> _itemSpecificationDocumentReference;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<CommodityClassificationType> _commodityClassification;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<TransactionConditionsType> _transactionConditions;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<HazardousItemType> _hazardousItem;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<TaxCategoryType> _classifiedTaxCategory;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<ItemPropertyType> _additionalItemProperty;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<PartyType> _manufacturerParty;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<AddressType> _originAddress;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<ItemInstanceType> _itemInstance;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<CertificateType> _certificate;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<DimensionType> _dimension;

        public ItemType() {
            this._description = new System.Collections.Generic.List<TextType>();
            this._additionalInformation = new System.Collections.Generic.List<TextType>();
            this._keyword = new System.Collections.Generic.List<TextType>();
            this._brandName = new System.Collections.Generic.List<TextType>();
            this._modelName = new System.Collections.Generic.List<TextType>();
            this._manufacturersItemIdentification = new System.Collections.Generic.List<ItemIdentificationType>();
            this._additionalItemIdentification = new System.Collections.Generic.List<ItemIdentificationType>();
            this._itemSpecificationDocumentReference = new System.Collections.Generic.List<DocumentReferenceType>();
            this._commodityClassification = new System.Collections.Generic.List<CommodityClassificationType>();
            this._transactionConditions = new System.Collections.Generic.List<TransactionConditionsType>();
            this._hazardousItem = new System.Collections.Generic.List<HazardousItemType>();
            this._classifiedTaxCategory = new System.Collections.Generic.List<TaxCategoryType>();
            this._additionalItemProperty = new System.Collections.Generic.List<ItemPropertyType>();
            this._manufacturerParty = new System.Collections.Generic.List<PartyType>();
            this._originAddress = new System.Collections.Generic.List<AddressType>();
            this._itemInstance = new System.Collections.Generic.List<ItemInstanceType>();
            this._certificate = new System.Collections.Generic.List<CertificateType>();
            this._dimension = new System.Collections.Generic.List<DimensionType>();
        }

        [System.Xml.Serialization.XmlElementAttribute("Description", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public System.Collections.Generic.List<TextType> Description {
            get {
                return this._description;
            }
            private set {
                this._description = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DescriptionSpecified {
            get {
                return (this.Description.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PackQuantity", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType PackQuantity { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("PackSizeNumeric", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public NumericType PackSizeNumeric { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CatalogueIndicator", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType CatalogueIndicator { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("HazardousRiskIndicator", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType HazardousRiskIndicator { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("AdditionalInformation", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public System.Collections.Generic.List<TextType> AdditionalInformation {
            get {
                return this._additionalInformation;
            }
            private set {
                this._additionalInformation = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdditionalInformationSpecified {
            get {
                return (this.AdditionalInformation.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Keyword", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public System.Collections.Generic.List<TextType> Keyword {
            get {
                return this._keyword;
            }
            private set {
                this._keyword = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KeywordSpecified {
            get {
                return (this.Keyword.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("BrandName", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public System.Collections.Generic.List<TextType> BrandName {
            get {
                return this._brandName;
            }
            private set {
                this._brandName = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BrandNameSpecified {
            get {
                return (this.BrandName.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ModelName", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public System.Collections.Generic.List<TextType> ModelName {
            get {
                return this._modelName;
            }
            private set {
                this._modelName = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ModelNameSpecified {
            get {
                return (this.ModelName.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("BuyersItemIdentification")]
        public ItemIdentificationType BuyersItemIdentification { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("SellersItemIdentification")]
        public ItemIdentificationType SellersItemIdentification { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ManufacturersItemIdentification")]
        public System.Collections.Generic.List<ItemIdentificationType> ManufacturersItemIdentification {
            get {
                return this._manufacturersItemIdentification;
            }
            private set {
                this._manufacturersItemIdentification = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ManufacturersItemIdentificationSpecified {
            get {
                return (this.ManufacturersItemIdentification.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("StandardItemIdentification")]
        public ItemIdentificationType StandardItemIdentification { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CatalogueItemIdentification")]
        public ItemIdentificationType CatalogueItemIdentification { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("AdditionalItemIdentification")]
        public System.Collections.Generic.List<ItemIdentificationType> AdditionalItemIdentification {
            get {
                return this._additionalItemIdentification;
            }
            private set {
                this._additionalItemIdentification = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdditionalItemIdentificationSpecified {
            get {
                return (this.AdditionalItemIdentification.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("CatalogueDocumentReference")]
        public DocumentReferenceType CatalogueDocumentReference { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ItemSpecificationDocumentReference")]
        public System.Collections.Generic.List<DocumentReferenceType> ItemSpecificationDocumentReference {
            get {
                return this._itemSpecificationDocumentReference;
            }
            private set {
                this._itemSpecificationDocumentReference = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemSpecificationDocumentReferenceSpecified {
            get {
                return (this.ItemSpecificationDocumentReference.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("OriginCountry")]
        public CountryType OriginCountry { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CommodityClassification")]
        public System.Collections.Generic.List<CommodityClassificationType> CommodityClassification {
            get {
                return this._commodityClassification;
            }
            private set {
                this._commodityClassification = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CommodityClassificationSpecified {
            get {
                return (this.CommodityClassification.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("TransactionConditions")]
        public System.Collections.Generic.List<TransactionConditionsType> TransactionConditions {
            get {
                return this._transactionConditions;
            }
            private set {
                this._transactionConditions = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransactionConditionsSpecified {
            get {
                return (this.TransactionConditions.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("HazardousItem")]
        public System.Collections.Generic.List<HazardousItemType> HazardousItem {
            get {
                return this._hazardousItem;
            }
            private set {
                this._hazardousItem = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HazardousItemSpecified {
            get {
                return (this.HazardousItem.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ClassifiedTaxCategory")]
        public System.Collections.Generic.List<TaxCategoryType> ClassifiedTaxCategory {
            get {
                return this._classifiedTaxCategory;
            }
            set {
                this._classifiedTaxCategory = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ClassifiedTaxCategorySpecified {
            get {
                return (this.ClassifiedTaxCategory.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AdditionalItemProperty")]
        public System.Collections.Generic.List<ItemPropertyType> AdditionalItemProperty {
            get {
                return this._additionalItemProperty;
            }
            private set {
                this._additionalItemProperty = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdditionalItemPropertySpecified {
            get {
                return (this.AdditionalItemProperty.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ManufacturerParty")]
        public System.Collections.Generic.List<PartyType> ManufacturerParty {
            get {
                return this._manufacturerParty;
            }
            private set {
                this._manufacturerParty = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ManufacturerPartySpecified {
            get {
                return (this.ManufacturerParty.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("InformationContentProviderParty")]
        public PartyType InformationContentProviderParty { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("OriginAddress")]
        public System.Collections.Generic.List<AddressType> OriginAddress {
            get {
                return this._originAddress;
            }
            private set {
                this._originAddress = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OriginAddressSpecified {
            get {
                return (this.OriginAddress.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ItemInstance")]
        public System.Collections.Generic.List<ItemInstanceType> ItemInstance {
            get {
                return this._itemInstance;
            }
            private set {
                this._itemInstance = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemInstanceSpecified {
            get {
                return (this.ItemInstance.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Certificate")]
        public System.Collections.Generic.List<CertificateType> Certificate {
            get {
                return this._certificate;
            }
            private set {
                this._certificate = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CertificateSpecified {
            get {
                return (this.Certificate.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Dimension")]
        public System.Collections.Generic.List<DimensionType> Dimension {
            get {
                return this._dimension;
            }
            private set {
                this._dimension = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DimensionSpecified {
            get {
                return (this.Dimension.Count != 0);
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ItemType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.Xml.Serialization.XmlRootAttribute("Item", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ItemType_2 {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<ItemPropertyType_2> _additionalItemProperty;

        public ItemType_2() {
            this._additionalItemProperty = new System.Collections.Generic.List<ItemPropertyType_2>();
        }

        [System.Xml.Serialization.XmlElementAttribute("GoodsService")]
        public GoodsServiceType GoodsService { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Description", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Description { get; set; }

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("BuyersItemIdentification", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public ItemIdentificationType BuyersItemIdentification { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("SellersItemIdentification", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public ItemIdentificationType SellersItemIdentification { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("StandardItemIdentification", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public ItemIdentificationType StandardItemIdentification { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("CommodityClassification", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public CommodityClassificationType CommodityClassification { get; set; }

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("ClassifiedTaxCategory")]
        public TaxCategoryType_2 ClassifiedTaxCategory { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("AdditionalItemProperty")]
        public System.Collections.Generic.List<ItemPropertyType_2> AdditionalItemProperty {
            get {
                return this._additionalItemProperty;
            }
            private set {
                this._additionalItemProperty = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdditionalItemPropertySpecified {
            get {
                return (this.AdditionalItemProperty.Count != 0);
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("KeyInfoType", Namespace="http://www.w3.org/2000/09/xmldsig#")]
    [System.Xml.Serialization.XmlRootAttribute("KeyInfo", Namespace="http://www.w3.org/2000/09/xmldsig#")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class KeyInfoType {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<string> _keyName;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<KeyValueType> _keyValue;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<RetrievalMethodType> _retrievalMethod;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<X509DataType> _x509Data;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<PGPDataType> _pGPData;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<SPKIDataType> _sPKIData;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<string> _mgmtData;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<System.Xml.XmlElement> _any;

        public KeyInfoType() {
            this._keyName = new System.Collections.Generic.List<string>();
            this._keyValue = new System.Collections.Generic.List<KeyValueType>();
            this._retrievalMethod = new System.Collections.Generic.List<RetrievalMethodType>();
            this._x509Data = new System.Collections.Generic.List<X509DataType>();
            this._pGPData = new System.Collections.Generic.List<PGPDataType>();
            this._sPKIData = new System.Collections.Generic.List<SPKIDataType>();
            this._mgmtData = new System.Collections.Generic.List<string>();
            this._any = new System.Collections.Generic.List<System.Xml.XmlElement>();
        }

        [System.Xml.Serialization.XmlElementAttribute("KeyName")]
        public System.Collections.Generic.List<string> KeyName {
            get {
                return this._keyName;
            }
            private set {
                this._keyName = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KeyNameSpecified {
            get {
                return (this.KeyName.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("KeyValue")]
        public System.Collections.Generic.List<KeyValueType> KeyValue {
            get {
                return this._keyValue;
            }
            private set {
                this._keyValue = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KeyValueSpecified {
            get {
                return (this.KeyValue.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("RetrievalMethod")]
        public System.Collections.Generic.List<RetrievalMethodType> RetrievalMethod {
            get {
                return this._retrievalMethod;
            }
            private set {
                this._retrievalMethod = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RetrievalMethodSpecified {
            get {
                return (this.RetrievalMethod.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("X509Data")]
        public System.Collections.Generic.List<X509DataType> X509Data {
            get {
                return this._x509Data;
            }
            private set {
                this._x509Data = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool X509DataSpecified {
            get {
                return (this.X509Data.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PGPData")]
        public System.Collections.Generic.List<PGPDataType> PGPData {
            get {
                return this._pGPData;
            }
            private set {
                this._pGPData = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PGPDataSpecified {
            get {
                return (this.PGPData.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SPKIData")]
        public System.Collections.Generic.List<SPKIDataType> SPKIData {
            get {
                return this._sPKIData;
            }
            private set {
                this._sPKIData = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SPKIDataSpecified {
            get {
                return (this.SPKIData.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("MgmtData")]
        public System.Collections.Generic.List<string> MgmtData {
            get {
                return this._mgmtData;
            }
            private set {
                this._mgmtData = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MgmtDataSpecified {
            get {
                return (this.MgmtData.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Collections.Generic.List<System.Xml.XmlElement> Any {
            get {
                return this._any;
            }
            private set {
                this._any = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AnySpecified {
            get {
                return (this.Any.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Id")]
        public string Id { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("KeyValueType", Namespace="http://www.w3.org/2000/09/xmldsig#")]
    [System.Xml.Serialization.XmlRootAttribute("KeyValue", Namespace="http://www.w3.org/2000/09/xmldsig#")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class KeyValueType {
        [System.Xml.Serialization.XmlElementAttribute("DSAKeyValue")]
        public DSAKeyValueType DSAKeyValue { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("RSAKeyValue")]
        public RSAKeyValueType RSAKeyValue { get; set; }

        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement Any { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("KeywordItemProperty", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class KeywordItemProperty : ItemPropertyType {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("Language", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class Language : LanguageType {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("LanguageType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.Xml.Serialization.XmlRootAttribute("DefaultLanguage", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Language))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RequestedLanguage))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LanguageType {
        [System.Xml.Serialization.XmlElementAttribute("ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("LocaleCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType LocaleCode { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("LastExitPortLocation", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class LastExitPortLocation : LocationType {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("LatitudeDegreesMeasureType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.Xml.Serialization.XmlRootAttribute("LatitudeDegreesMeasure", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LatitudeDegreesMeasureType : MeasureType_2 {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("LatitudeMinutesMeasureType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.Xml.Serialization.XmlRootAttribute("LatitudeMinutesMeasure", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LatitudeMinutesMeasureType : MeasureType_2 {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("LeadTimeMeasureType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.Xml.Serialization.XmlRootAttribute("LeadTimeMeasure", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LeadTimeMeasureType : MeasureType_2 {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("LegalDocumentReference", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class LegalDocumentReference : DocumentReferenceType {
    }
}
