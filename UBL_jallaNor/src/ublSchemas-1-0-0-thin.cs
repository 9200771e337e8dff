namespace UBL_jallaNor {

    [System.Xml.Serialization.XmlTypeAttribute("MinimumMeasureType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("MinimumMeasure", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class MinimumMeasureType : MeasureType_2 {
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("MinimumTemperature", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class MinimumTemperature : TemperatureType {
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("MinutesDocumentReference", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class MinutesDocumentReference : DocumentReferenceType {
    }

    [System.Xml.Serialization.XmlTypeAttribute("MiscellaneousEventType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("MiscellaneousEvent", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class MiscellaneousEventType {

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("MiscellaneousEventTypeCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType MiscellaneousEventTypeCode {
            get;
            set;
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<EventLineItemType> _eventLineItem;

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("EventLineItem")]
        public System.Collections.Generic.List<EventLineItemType> EventLineItem {
            get {
                return _eventLineItem;
            }
            private set {
                _eventLineItem = value;
            }
        }

        public MiscellaneousEventType() {
            this._eventLineItem = new System.Collections.Generic.List<EventLineItemType>();
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("MonetaryTotal", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class MonetaryTotal : MonetaryTotalType {
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MonetaryTotal))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QuotedMonetaryTotal))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RequestedMonetaryTotal))]
    [System.Xml.Serialization.XmlTypeAttribute("MonetaryTotalType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("AnticipatedMonetaryTotal", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class MonetaryTotalType {

        [System.Xml.Serialization.XmlElementAttribute("LineExtensionAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType LineExtensionAmount {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("TaxExclusiveAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType TaxExclusiveAmount {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("TaxInclusiveAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType TaxInclusiveAmount {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("AllowanceTotalAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType AllowanceTotalAmount {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("ChargeTotalAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType ChargeTotalAmount {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("PrepaidAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType PrepaidAmount {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("PayableRoundingAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType PayableRoundingAmount {
            get;
            set;
        }

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("PayableAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType PayableAmount {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("PayableAlternativeAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType PayableAlternativeAmount {
            get;
            set;
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute("NetNetWeightMeasureType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("NetNetWeightMeasure", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class NetNetWeightMeasureType : MeasureType_2 {
    }

    [System.Xml.Serialization.XmlTypeAttribute("NetTonnageMeasureType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("NetTonnageMeasure", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class NetTonnageMeasureType : MeasureType_2 {
    }

    [System.Xml.Serialization.XmlTypeAttribute("NetVolumeMeasureType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("NetVolumeMeasure", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class NetVolumeMeasureType : MeasureType_2 {
    }

    [System.Xml.Serialization.XmlTypeAttribute("NetWeightMeasureType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("NetWeightMeasure", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class NetWeightMeasureType : MeasureType_2 {
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("NoticeDocumentReference", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class NoticeDocumentReference : DocumentReferenceType {
    }

    [System.Xml.Serialization.XmlTypeAttribute("NoticeReferenceType", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class NoticeReferenceType {

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<string> _noticeNumbers;

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("Organization")]
        public string Organization {
            get;
            set;
        }

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlArrayAttribute("NoticeNumbers")]
        [System.Xml.Serialization.XmlArrayItemAttribute("int", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
        public System.Collections.Generic.List<string> NoticeNumbers {
            get {
                return _noticeNumbers;
            }
            private set {
                _noticeNumbers = value;
            }
        }

        public NoticeReferenceType() {
            this._noticeNumbers = new System.Collections.Generic.List<string>();
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("NotificationLocation", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class NotificationLocation : LocationType {
    }

    [System.Xml.Serialization.XmlTypeAttribute("NotificationRequirementType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("NotificationRequirement", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class NotificationRequirementType {

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<PartyType> _notifyParty;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<PeriodType> _notificationPeriod;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<LocationType> _notificationLocation;

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("NotificationTypeCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType NotificationTypeCode {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("PostEventNotificationDurationMeasure", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PostEventNotificationDurationMeasureType PostEventNotificationDurationMeasure {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("PreEventNotificationDurationMeasure", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PreEventNotificationDurationMeasureType PreEventNotificationDurationMeasure {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("NotifyParty")]
        public System.Collections.Generic.List<PartyType> NotifyParty {
            get {
                return _notifyParty;
            }
            private set {
                _notifyParty = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NotifyPartySpecified {
            get {
                return (this.NotifyParty.Count != 0);
            }
        }

        public NotificationRequirementType() {
            this._notifyParty = new System.Collections.Generic.List<PartyType>();
            this._notificationPeriod = new System.Collections.Generic.List<PeriodType>();
            this._notificationLocation = new System.Collections.Generic.List<LocationType>();
        }

        [System.Xml.Serialization.XmlElementAttribute("NotificationPeriod")]
        public System.Collections.Generic.List<PeriodType> NotificationPeriod {
            get {
                return _notificationPeriod;
            }
            private set {
                _notificationPeriod = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NotificationPeriodSpecified {
            get {
                return (this.NotificationPeriod.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("NotificationLocation")]
        public System.Collections.Generic.List<LocationType> NotificationLocation {
            get {
                return _notificationLocation;
            }
            private set {
                _notificationLocation = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NotificationLocationSpecified {
            get {
                return (this.NotificationLocation.Count != 0);
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute("ObjectIdentifierType", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("ObjectIdentifier", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    public class ObjectIdentifierType {

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<string> _documentationReferences;

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("Identifier")]
        public IdentifierType_3 Identifier {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("Description")]
        public string Description {
            get;
            set;
        }

        [System.Xml.Serialization.XmlArrayAttribute("DocumentationReferences")]
        [System.Xml.Serialization.XmlArrayItemAttribute("DocumentationReference", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
        public System.Collections.Generic.List<string> DocumentationReferences {
            get {
                return _documentationReferences;
            }
            private set {
                _documentationReferences = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DocumentationReferencesSpecified {
            get {
                return (this.DocumentationReferences.Count != 0);
            }
        }

        public ObjectIdentifierType() {
            this._documentationReferences = new System.Collections.Generic.List<string>();
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute("ObjectType", Namespace="http://www.w3.org/2000/09/xmldsig#")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("Object", Namespace="http://www.w3.org/2000/09/xmldsig#")]
    public class ObjectType {

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<System.Xml.XmlElement> _any;

        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Collections.Generic.List<System.Xml.XmlElement> Any {
            get {
                return _any;
            }
            private set {
                _any = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AnySpecified {
            get {
                return (this.Any.Count != 0);
            }
        }

        public ObjectType() {
            this._any = new System.Collections.Generic.List<System.Xml.XmlElement>();
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Id")]
        public string Id {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute("MimeType")]
        public string MimeType {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Encoding")]
        public string Encoding {
            get;
            set;
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text {
            get;
            set;
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("OccurenceLocation", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OccurenceLocation : LocationType {
    }

    [System.Xml.Serialization.XmlTypeAttribute("OCSPIdentifierType", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OCSPIdentifierType {

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("ResponderID")]
        public ResponderIDType ResponderID {
            get;
            set;
        }

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("ProducedAt", DataType="dateTime")]
        public System.DateTime ProducedAt {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute("URI")]
        public string URI {
            get;
            set;
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute("OCSPRefsType", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OCSPRefsType {

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<OCSPRefType> _oCSPRef;

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("OCSPRef")]
        public System.Collections.Generic.List<OCSPRefType> OCSPRef {
            get {
                return _oCSPRef;
            }
            private set {
                _oCSPRef = value;
            }
        }

        public OCSPRefsType() {
            this._oCSPRef = new System.Collections.Generic.List<OCSPRefType>();
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute("OCSPRefType", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OCSPRefType {

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("OCSPIdentifier")]
        public OCSPIdentifierType OCSPIdentifier {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("DigestAlgAndValue")]
        public DigestAlgAndValueType DigestAlgAndValue {
            get;
            set;
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute("OCSPValuesType", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OCSPValuesType {

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<EncapsulatedPKIDataType> _encapsulatedOCSPValue;

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("EncapsulatedOCSPValue")]
        public System.Collections.Generic.List<EncapsulatedPKIDataType> EncapsulatedOCSPValue {
            get {
                return _encapsulatedOCSPValue;
            }
            private set {
                _encapsulatedOCSPValue = value;
            }
        }

        public OCSPValuesType() {
            this._encapsulatedOCSPValue = new System.Collections.Generic.List<EncapsulatedPKIDataType>();
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("OfferedItemLocationQuantity", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OfferedItemLocationQuantity : ItemLocationQuantityType {
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("OnAccountPayment", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OnAccountPayment : OnAccountPaymentType {
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OnAccountPayment))]
    [System.Xml.Serialization.XmlTypeAttribute("OnAccountPaymentType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("MainOnAccountPayment", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OnAccountPaymentType {

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<TextType> _note;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<PaymentTermsType> _paymentTerms;

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("EstimatedConsumedQuantity", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType EstimatedConsumedQuantity {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("Note", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public System.Collections.Generic.List<TextType> Note {
            get {
                return _note;
            }
            private set {
                _note = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoteSpecified {
            get {
                return (this.Note.Count != 0);
            }
        }

        public OnAccountPaymentType() {
            this._note = new System.Collections.Generic.List<TextType>();
            this._paymentTerms = new System.Collections.Generic.List<PaymentTermsType>();
        }

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("PaymentTerms")]
        public System.Collections.Generic.List<PaymentTermsType> PaymentTerms {
            get {
                return _paymentTerms;
            }
            private set {
                _paymentTerms = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("OnCarriageShipmentStage", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OnCarriageShipmentStage : ShipmentStageType {
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("OpenTenderEvent", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OpenTenderEvent : EventType {
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("OptionalTakeoverTransportEvent", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OptionalTakeoverTransportEvent : TransportEventType {
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("OrderDocumentReference", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OrderDocumentReference : DocumentReferenceType {
    }

    [System.Xml.Serialization.XmlTypeAttribute("OrderedShipmentType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("OrderedShipment", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OrderedShipmentType {

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private System.Collections.Generic.List<PackageType> _package;

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("Shipment")]
        public ShipmentType Shipment {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("Package")]
        public System.Collections.Generic.List<PackageType> Package {
            get {
                return _package;
            }
            private set {
                _package = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PackageSpecified {
            get {
                return (this.Package.Count != 0);
            }
        }

        public OrderedShipmentType() {
            this._package = new System.Collections.Generic.List<PackageType>();
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute("OrderLineReferenceType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("OrderLineReference", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OrderLineReferenceType {

        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("LineID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType LineID {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("SalesOrderLineID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType SalesOrderLineID {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("UUID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType UUID {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("LineStatusCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType LineStatusCode {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("OrderReference")]
        public OrderReferenceType OrderReference {
            get;
            set;
        }
    }
}
