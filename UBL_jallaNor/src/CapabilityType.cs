using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace UBL_jallaNor
{
	[DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlInclude(typeof(FinancialCapability))]
    [XmlInclude(typeof(TechnicalCapability))]
    [XmlRoot("Capability", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [Serializable()]
    [XmlType("CapabilityType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	[GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
	public class CapabilityType {
        [XmlElement("CapabilityTypeCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType CapabilityTypeCode { get; set; }

        [XmlIgnore()]
		private List<TextType> _description;
		
		[XmlElement("Description", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
		public List<TextType> Description {
			get {
			    return _description;
			}
			private set {
			    _description = value;
			}
		}
		
		[XmlIgnore()]
		public bool DescriptionSpecified { get {
			    return (this.Description.Count != 0);
			} }

        [XmlElement("ValueAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType ValueAmount { get; set; }

        [XmlElement("ValueQuantity", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType ValueQuantity { get; set; }

		[XmlIgnore()]
		private List<EvidenceSuppliedType> _evidenceSupplied;
		
		[XmlElement("EvidenceSupplied")]
		public List<EvidenceSuppliedType> EvidenceSupplied {
			get {
			    return _evidenceSupplied;
			}
			private set {
			    _evidenceSupplied = value;
			}
		}
		
		[XmlIgnore()]
		public bool EvidenceSuppliedSpecified { get {
			    return (this.EvidenceSupplied.Count != 0);
			} }

        [XmlElement("ValidityPeriod")]
        public PeriodType ValidityPeriod { get; set; }
        public CapabilityType() {
  
  
            this._description = new List<TextType>();
			this._evidenceSupplied = new List<EvidenceSuppliedType>();
		}
    }
}
