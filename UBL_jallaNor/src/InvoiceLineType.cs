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
    [XmlType("InvoiceLineType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(SubInvoiceLine))]
    [XmlRoot("InvoiceLine", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class InvoiceLineType {
        [XmlIgnore]
        private List<TextType> _note;

        [Required]
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("UUID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType UUID { get; set; }

        [XmlElement("Note", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Note {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
            }
        }

        [XmlIgnore]
        public bool NoteSpecified
        {
            get { return Note.Count != 0; }
        }

        public InvoiceLineType()
        {
            _note = new List<TextType>();
            _invoicePeriod = new List<PeriodType>();
            _orderLineReference = new List<OrderLineReferenceType>();
            _despatchLineReference = new List<LineReferenceType>();
            _receiptLineReference = new List<LineReferenceType>();
            _billingReference = new List<BillingReferenceType>();
            _documentReference = new List<DocumentReferenceType>();
            _delivery = new List<DeliveryType>();
            _paymentTerms = new List<PaymentTermsType>();
            _allowanceCharge = new List<AllowanceChargeType>();
            _taxTotal = new List<TaxTotalType>();
            _withholdingTaxTotal = new List<TaxTotalType>();
            _subInvoiceLine = new List<InvoiceLineType>();
        }


        [XmlIgnore]
        private List<PeriodType> _invoicePeriod;

        [XmlIgnore]
        private List<OrderLineReferenceType> _orderLineReference;

        [XmlElement("InvoicedQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType InvoicedQuantity { get; set; }

        [Required]
        [XmlElement("LineExtensionAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType LineExtensionAmount { get; set; }

        [XmlElement("TaxPointDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType TaxPointDate { get; set; }

        [XmlElement("AccountingCostCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType AccountingCostCode { get; set; }

        [XmlElement("AccountingCost", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType AccountingCost { get; set; }

        [XmlElement("PaymentPurposeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType PaymentPurposeCode { get; set; }

        [XmlElement("FreeOfChargeIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType FreeOfChargeIndicator { get; set; }

        [XmlElement("InvoicePeriod")]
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

        [XmlElement("OrderLineReference")]
        public List<OrderLineReferenceType> OrderLineReference
        {
            get
            {
                return _orderLineReference;
            }
            private set
            {
                _orderLineReference = value;
            }
        }

        [XmlIgnore]
        public bool OrderLineReferenceSpecified
        {
            get { return OrderLineReference.Count != 0; }
        }

        [XmlIgnore]
        private List<LineReferenceType> _despatchLineReference;

        [XmlElement("DespatchLineReference")]
        public List<LineReferenceType> DespatchLineReference
        {
            get
            {
                return _despatchLineReference;
            }
            private set
            {
                _despatchLineReference = value;
            }
        }

        [XmlIgnore]
        public bool DespatchLineReferenceSpecified
        {
            get { return this.DespatchLineReference.Count != 0; }
        }

        [XmlIgnore]
        private List<LineReferenceType> _receiptLineReference;

        [XmlElement("ReceiptLineReference")]
        public List<LineReferenceType> ReceiptLineReference
        {
            get
            {
                return _receiptLineReference;
            }
            private set
            {
                _receiptLineReference = value;
            }
        }

        [XmlIgnore]
        public bool ReceiptLineReferenceSpecified
        {
            get { return this.ReceiptLineReference.Count != 0; }
        }

        [XmlIgnore]
        private List<BillingReferenceType> _billingReference;

        [XmlElement("BillingReference")]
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

        [XmlIgnore]
        private List<DocumentReferenceType> _documentReference;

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
            get { return this.DocumentReference.Count != 0; }
        }

        [XmlElement("PricingReference")]
        public PricingReferenceType PricingReference { get; set; }

        [XmlElement("OriginatorParty")]
        public PartyType OriginatorParty { get; set; }

        [XmlIgnore]
        private List<DeliveryType> _delivery;

        [XmlElement("Delivery")]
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
            get { return this.Delivery.Count != 0; }
        }

        [XmlIgnore]
        private List<PaymentTermsType> _paymentTerms;

        [XmlElement("PaymentTerms")]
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
            get { return this.PaymentTerms.Count != 0; }
        }

        [XmlIgnore]
        private List<AllowanceChargeType> _allowanceCharge;

        [XmlElement("AllowanceCharge")]
        public List<AllowanceChargeType> AllowanceCharge
        {
            get
            {
                return _allowanceCharge;
            }
            set
            {
                _allowanceCharge = value;
            }
        }

        [XmlIgnore]
        public bool AllowanceChargeSpecified
        {
            get { return AllowanceCharge.Count != 0; }
        }

        [XmlIgnore]
        private List<TaxTotalType> _taxTotal;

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

        [XmlIgnore]
        private List<TaxTotalType> _withholdingTaxTotal;

        [XmlElement("WithholdingTaxTotal")]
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
            get { return this.WithholdingTaxTotal.Count != 0; }
        }

        [Required]
        [XmlElement("Item")]
        public ItemType Item { get; set; }

        [XmlElement("Price")]
        public PriceType Price { get; set; }

        [XmlElement("DeliveryTerms")]
        public DeliveryTermsType DeliveryTerms { get; set; }

        [XmlIgnore]
        private List<InvoiceLineType> _subInvoiceLine;

        [XmlElement("SubInvoiceLine")]
        public List<InvoiceLineType> SubInvoiceLine
        {
            get
            {
                return _subInvoiceLine;
            }
            private set
            {
                _subInvoiceLine = value;
            }
        }

        [XmlIgnore]
        public bool SubInvoiceLineSpecified
        {
            get { return this.SubInvoiceLine.Count != 0; }
        }

        [XmlElement("ItemPriceExtension")]
        public PriceExtensionType ItemPriceExtension { get; set; }
    }
}
