using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace UBL_jallaNor
{
	/// <summary>
	/// Info about TelecommunicationsSupplyType
	/// </summary>
	[GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(TypeName = "TelecommunicationsSupplyType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	[XmlRootAttribute(ElementName = "TelecommunicationsSupply", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public class TelecommunicationsSupplyType
	{
     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<TextType> _description;

     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<TelecommunicationsSupplyLineType> _telecommunicationsSupplyLine;

     [XmlElementAttribute(ElementName = "TelecommunicationsSupplyType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public TextType TelecommunicationsSupplyTypeProperty {get; set;}

		[XmlElementAttribute(ElementName = "TelecommunicationsSupplyTypeCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public CodeType TelecommunicationsSupplyTypeCode {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute(ElementName = "PrivacyCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public CodeType PrivacyCode {get; set;}

		[XmlElementAttribute("Description", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
		public System.Collections.Generic.List<TextType> Description {
			get { return this._description; }
			private set { this._description = value; }
		}

		[XmlIgnore]
		public bool DescriptionSpecified
		{
			get { return Description.Count != 0; }
		}

		[XmlElementAttribute(ElementName = "TotalAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public AmountType TotalAmount {get; set;}
  
  	[RequiredAttribute()]
		[XmlElementAttribute("TelecommunicationsSupplyLine")]
		public System.Collections.Generic.List<TelecommunicationsSupplyLineType> TelecommunicationsSupplyLine
		{
			get { return this._telecommunicationsSupplyLine; }
			private set { this._telecommunicationsSupplyLine = value; }
		}

		public TelecommunicationsSupplyType()
		{
			this._description = new System.Collections.Generic.List<TextType>();
			this._telecommunicationsSupplyLine = new System.Collections.Generic.List<TelecommunicationsSupplyLineType>();
		}
	}
}
