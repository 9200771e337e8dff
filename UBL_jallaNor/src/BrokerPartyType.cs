using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace UBL_jallaNor
{
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlRoot("BrokerParty", Namespace="urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
	[Serializable]
	[XmlType("BrokerPartyType", Namespace="urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
	[GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
	public class BrokerPartyType {
        [XmlElement("RepositoryID", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:BasicComponents-2")]
        public string RepositoryID { get; set; }

        [XmlElement("TransactionID", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:BasicComponents-2")]
        public string TransactionID { get; set; }
        
        [XmlElement("InputType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:BasicComponents-2"), System.ComponentModel.DataAnnotations.Required]
        public InputType InputType { get; set; }

        [XmlElement("ReceivedDate", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:BasicComponents-2")]
        public DateType ReceivedDate { get; set; }

        [XmlElement("OCRReceivedDate", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:BasicComponents-2")]
        public DateType OCRReceivedDate { get; set; }
        
        [XmlElement("DestinationEmail", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:BasicComponents-2")]
		public TextType DestinationEmail { get; set; }
    }
}
