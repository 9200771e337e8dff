using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Serialization;

namespace UBL_jallaNor
{
    /// <summary>
    /// A document used to request payment (UBL 2.1 Invoice).
    /// </summary>
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("InvoiceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2")]
    [XmlRoot("Invoice", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2")]
    public class InvoiceType {
        [XmlIgnore]
        private List<TextType> _note;

        [XmlIgnore]
        private List<PeriodType> _invoicePeriod;

        [XmlIgnore]
        private List<BillingReferenceType> _billingReference;

        [XmlIgnore]
        private List<DocumentReferenceType> _despatchDocumentReference;

        [XmlIgnore]
        private List<DocumentReferenceType> _receiptDocumentReference;

        [XmlIgnore]
        private List<DocumentReferenceType> _statementDocumentReference;

        [XmlIgnore]
        private List<DocumentReferenceType> _originatorDocumentReference;

        [XmlIgnore]
        private List<DocumentReferenceType> _contractDocumentReference;

        [XmlIgnore]
        private List<DocumentReferenceType> _additionalDocumentReference;

        [XmlIgnore]
        private List<DeliveryType> _delivery;

        [XmlIgnore]
        private List<PaymentTermsType> _paymentTerms;

        [XmlIgnore]
        private List<AllowanceChargeType> _allowanceCharge;

        [XmlIgnore]
        private List<TaxTotalType> _taxTotal;

        [XmlIgnore]
        private List<TaxTotalType> _withholdingTaxTotal;

        [XmlIgnore]
        private List<InvoiceLineType> _invoiceLine;

        public InvoiceType()
        {
            _note = new List<TextType>();
            _invoicePeriod = new List<PeriodType>();
            _billingReference = new List<BillingReferenceType>();
            _despatchDocumentReference = new List<DocumentReferenceType>();
            _receiptDocumentReference = new List<DocumentReferenceType>();
            _statementDocumentReference = new List<DocumentReferenceType>();
            _originatorDocumentReference = new List<DocumentReferenceType>();
            _contractDocumentReference = new List<DocumentReferenceType>();
            _additionalDocumentReference = new List<DocumentReferenceType>();
            _delivery = new List<DeliveryType>();
            _paymentTerms = new List<PaymentTermsType>();
            _allowanceCharge = new List<AllowanceChargeType>();
            _taxTotal = new List<TaxTotalType>();
            _withholdingTaxTotal = new List<TaxTotalType>();
            _invoiceLine = new List<InvoiceLineType>();
        }

        [XmlElement("UBLExtensions", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2")]
        public UBLExtensionsType UBLExtensions { get; set; }

        [XmlElement("UBLVersionID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType UBLVersionID { get; set; }

        [XmlElement("CustomizationID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType CustomizationID { get; set; }

        [XmlElement("ProfileID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ProfileID { get; set; }

        [XmlElement("ProfileExecutionID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ProfileExecutionID { get; set; }

        [Required]
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("CopyIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType CopyIndicator { get; set; }

        [XmlElement("UUID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType UUID { get; set; }

        [Required]
        [XmlElement("IssueDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType IssueDate { get; set; }

        [XmlElement("IssueTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType IssueTime { get; set; }

        [XmlElement("DueDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType DueDate { get; set; }

        [XmlElement("InvoiceTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType InvoiceTypeCode { get; set; }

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

        [XmlElement("TaxPointDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType TaxPointDate { get; set; }

        [XmlElement("DocumentCurrencyCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType DocumentCurrencyCode { get; set; }

        [XmlElement("TaxCurrencyCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType TaxCurrencyCode { get; set; }

        [XmlElement("PricingCurrencyCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType PricingCurrencyCode { get; set; }

        [XmlElement("PaymentCurrencyCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType PaymentCurrencyCode { get; set; }

        [XmlElement("PaymentAlternativeCurrencyCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType PaymentAlternativeCurrencyCode { get; set; }

        [XmlElement("AccountingCostCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType AccountingCostCode { get; set; }

        [XmlElement("AccountingCost", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType AccountingCost { get; set; }

        [XmlElement("LineCountNumeric", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public NumericType LineCountNumeric { get; set; }

        [XmlElement("BuyerReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType BuyerReference { get; set; }

        [XmlElement("InvoicePeriod", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<PeriodType> InvoicePeriod
        {
            get
            {
                return _invoicePeriod;
            }
            private set
            {
                _invoicePeriod = value;
            }
        }

        [XmlIgnore]
        public bool InvoicePeriodSpecified
        {
            get { return InvoicePeriod.Count != 0; }
        }

        [XmlElement("OrderReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public OrderReferenceType OrderReference { get; set; }

        [XmlElement("BillingReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<BillingReferenceType> BillingReference
        {
            get
            {
                return _billingReference;
            }
            private set
            {
                _billingReference = value;
            }
        }

        [XmlIgnore]
        public bool BillingReferenceSpecified
        {
            get { return BillingReference.Count != 0; }
        }

        [XmlElement("DespatchDocumentReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<DocumentReferenceType> DespatchDocumentReference
        {
            get
            {
                return _despatchDocumentReference;
            }
            private set
            {
                _despatchDocumentReference = value;
            }
        }

        [XmlIgnore]
        public bool DespatchDocumentReferenceSpecified
        {
            get { return DespatchDocumentReference.Count != 0; }
        }

        [XmlElement("ReceiptDocumentReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<DocumentReferenceType> ReceiptDocumentReference
        {
            get
            {
                return _receiptDocumentReference;
            }
            private set
            {
                _receiptDocumentReference = value;
            }
        }

        [XmlIgnore]
        public bool ReceiptDocumentReferenceSpecified
        {
            get { return ReceiptDocumentReference.Count != 0; }
        }

        [XmlElement("StatementDocumentReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<DocumentReferenceType> StatementDocumentReference
        {
            get
            {
                return _statementDocumentReference;
            }
            private set
            {
                _statementDocumentReference = value;
            }
        }

        [XmlIgnore]
        public bool StatementDocumentReferenceSpecified
        {
            get { return StatementDocumentReference.Count != 0; }
        }

        [XmlElement("OriginatorDocumentReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<DocumentReferenceType> OriginatorDocumentReference
        {
            get
            {
                return _originatorDocumentReference;
            }
            private set
            {
                _originatorDocumentReference = value;
            }
        }

        [XmlIgnore]
        public bool OriginatorDocumentReferenceSpecified
        {
            get { return OriginatorDocumentReference.Count != 0; }
        }

        [XmlElement("ContractDocumentReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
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

        [XmlElement("AdditionalDocumentReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<DocumentReferenceType> AdditionalDocumentReference
        {
            get
            {
                return _additionalDocumentReference;
            }
            private set
            {
                _additionalDocumentReference = value;
            }
        }

        [XmlIgnore]
        public bool AdditionalDocumentReferenceSpecified
        {
            get { return AdditionalDocumentReference.Count != 0; }
        }

        [Required]
        [XmlElement("AccountingSupplierParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public SupplierPartyType AccountingSupplierParty { get; set; }

        [Required]
        [XmlElement("AccountingCustomerParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public CustomerPartyType AccountingCustomerParty { get; set; }

        [XmlElement("PayeeParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public PartyType PayeeParty { get; set; }

        [XmlElement("BuyerCustomerParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public CustomerPartyType BuyerCustomerParty { get; set; }

        [XmlElement("SellerSupplierParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public SupplierPartyType SellerSupplierParty { get; set; }

        [XmlElement("TaxRepresentativeParty", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public PartyType TaxRepresentativeParty { get; set; }

        [XmlElement("Delivery", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<DeliveryType> Delivery
        {
            get
            {
                return _delivery;
            }
            private set
            {
                _delivery = value;
            }
        }

        [XmlIgnore]
        public bool DeliverySpecified
        {
            get { return Delivery.Count != 0; }
        }

        [XmlElement("DeliveryTerms", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public DeliveryTermsType DeliveryTerms { get; set; }

        [XmlElement("PaymentTerms", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<PaymentTermsType> PaymentTerms
        {
            get
            {
                return _paymentTerms;
            }
            private set
            {
                _paymentTerms = value;
            }
        }

        [XmlIgnore]
        public bool PaymentTermsSpecified
        {
            get { return PaymentTerms.Count != 0; }
        }

        [XmlElement("AllowanceCharge", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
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

        [XmlElement("TaxExchangeRate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public ExchangeRateType TaxExchangeRate { get; set; }

        [XmlElement("PricingExchangeRate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public ExchangeRateType PricingExchangeRate { get; set; }

        [XmlElement("PaymentExchangeRate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public ExchangeRateType PaymentExchangeRate { get; set; }

        [XmlElement("PaymentAlternativeExchangeRate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public ExchangeRateType PaymentAlternativeExchangeRate { get; set; }

        [XmlElement("TaxTotal", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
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

        [XmlElement("WithholdingTaxTotal", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<TaxTotalType> WithholdingTaxTotal
        {
            get
            {
                return _withholdingTaxTotal;
            }
            private set
            {
                _withholdingTaxTotal = value;
            }
        }

        [XmlIgnore]
        public bool WithholdingTaxTotalSpecified
        {
            get { return WithholdingTaxTotal.Count != 0; }
        }

        [Required]
        [XmlElement("LegalMonetaryTotal", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public MonetaryTotalType LegalLegalMonetaryTotal { get; set; }

        [Required]
        [XmlElement("InvoiceLine", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public List<InvoiceLineType> InvoiceLine
        {
            get
            {
                return _invoiceLine;
            }
            private set
            {
                _invoiceLine = value;
            }
        }

        [XmlIgnore]
        public bool InvoiceLineSpecified
        {
            get { return InvoiceLine.Count != 0; }
        }
    }
}
