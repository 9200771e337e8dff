using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace UBL_jallaNor
{
	[DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("BuyersItemIdentification", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [Serializable()]
	[GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
	public class BuyersItemIdentification : ItemIdentificationType {
	}
}
