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
    [XmlType("InvoiceLineType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    [XmlRoot("InvoiceLine", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class InvoiceLineType_2 {
        [Required]
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("Note", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Note { get; set; }

        public InvoiceLineType_2()
        {
            _billingReference = new List<BillingReferenceType>();
            _allowanceChargeSettlingAccounts = new List<AllowanceChargeSettlingAccountsType>();
        }

        [Required]
        [XmlElement("InvoicedQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType InvoicedQuantity { get; set; }

        [Required]
        [XmlElement("LineExtensionAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType LineExtensionAmount { get; set; }

        [StringLength(200)]
        [XmlElement("ResponsabilityCenter", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:BasicComponents-2")]
        public string ResponsabilityCenter { get; set; }

        [XmlElement("InvoicePeriod")]
        public PeriodType_2 InvoicePeriod { get; set; }

        [XmlElement("OrderLineReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public OrderLineReferenceType OrderLineReference { get; set; }

        [XmlElement("CommitmentLineReference")]
        public CommitmentLineReferenceType CommitmentLineReference { get; set; }

        [XmlIgnore]
        private List<BillingReferenceType> _billingReference;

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

        [XmlIgnore]
        private List<AllowanceChargeSettlingAccountsType> _allowanceChargeSettlingAccounts;

        [XmlElement("AllowanceChargeSettlingAccounts")]
        public List<AllowanceChargeSettlingAccountsType> AllowanceChargeSettlingAccounts
        {
            get
            {
                return _allowanceChargeSettlingAccounts;
            }
            private set
            {
                _allowanceChargeSettlingAccounts = value;
            }
        }

        [XmlIgnore]
        public bool AllowanceChargeSettlingAccountsSpecified
        {
            get { return AllowanceChargeSettlingAccounts.Count != 0; }
        }

        [Required]
        [XmlElement("Item")]
        public ItemType Item { get; set; }

        [Required]
        [XmlElement("Price", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public PriceType Price { get; set; }
    }
}
