using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace UBL_jallaNor
{
	[DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("CatalogueItemSpecificationUpdateLine", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [Serializable()]
    [XmlType("CatalogueItemSpecificationUpdateLineType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	[GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
	public class CatalogueItemSpecificationUpdateLineType {
        [XmlElementAttribute("ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        [System.ComponentModel.DataAnnotations.Required]
        public IdentifierType ID { get; set; }

        [XmlElement("ContractorCustomerParty")]
        public CustomerPartyType ContractorCustomerParty { get; set; }

        [XmlElement("SellerSupplierParty")]
        public SupplierPartyType SellerSupplierParty { get; set; }

        [XmlElement("Item")]
        [System.ComponentModel.DataAnnotations.Required]
        public ItemType Item { get; set; }
		public CatalogueItemSpecificationUpdateLineType() {
		}
	}
}
