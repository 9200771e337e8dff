using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace UBL_jallaNor
{
	[DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("BudgetAccount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [Serializable()]
    [XmlType("BudgetAccountType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	[GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
	public class BudgetAccountType {
        [XmlElementAttribute("ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

		[XmlElement("BudgetYearNumeric", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
		public NumericType BudgetYearNumeric { get; set; }

		[XmlElement("RequiredClassificationScheme")]
		public ClassificationSchemeType RequiredClassificationScheme { get; set; }
	}
}
