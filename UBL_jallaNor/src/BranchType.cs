using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace UBL_jallaNor
{
	[DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlInclude(typeof(FinancialInstitutionBranch))]
    [XmlRoot("Branch", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [Serializable()]
    [XmlType("BranchType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	[GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
	public class BranchType {
        [XmlElementAttribute("ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }
		
		[XmlElement("Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
		public TextType Name { get; set; }
		
		[XmlElement("FinancialInstitution")]
		public FinancialInstitutionType FinancialInstitution { get; set; }
		
		[XmlElement("Address")]
		public AddressType Address { get; set; }
	}
}
