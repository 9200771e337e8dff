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
	/// Info about TelecommunicationsSupplyLineType
	/// </summary>
	[GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(TypeName = "TelecommunicationsSupplyLineType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	[XmlRootAttribute(ElementName = "TelecommunicationsSupplyLine", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public class TelecommunicationsSupplyLineType
	{
     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<TextType> _description;

     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<ExchangeRateType> _exchangeRate;

     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<AllowanceChargeType> _allowanceCharge;

     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<TaxTotalType> _taxTotal;

     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<TelecommunicationsServiceType> _telecommunicationsService;

     [RequiredAttribute()]
		[XmlElementAttribute(ElementName = "ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public IdentifierType ID {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute(ElementName = "PhoneNumber", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public TextType PhoneNumber {get; set;}

		[XmlElementAttribute(ElementName = "LineExtensionAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public AmountType LineExtensionAmount {get; set;}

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

		[XmlElementAttribute("ExchangeRate")]
		public System.Collections.Generic.List<ExchangeRateType> ExchangeRate {
			get { return this._exchangeRate; }
			private set { this._exchangeRate = value; }
		}

		[XmlIgnore]
		public bool ExchangeRateSpecified
		{
			get { return ExchangeRate.Count != 0; }
		}

		[XmlElementAttribute("AllowanceCharge")]
		public System.Collections.Generic.List<AllowanceChargeType> AllowanceCharge {
			get { return this._allowanceCharge; }
			private set { this._allowanceCharge = value; }
		}

		[XmlIgnore]
		public bool AllowanceChargeSpecified
		{
			get { return AllowanceCharge.Count != 0; }
		}

		[XmlElementAttribute("TaxTotal")]
		public System.Collections.Generic.List<TaxTotalType> TaxTotal
		{
			get { return this._taxTotal; }
			private set { this._taxTotal = value; }
		}

		[XmlIgnore]
		public bool TaxTotalSpecified
		{
			get { return TaxTotal.Count != 0; }
		}

		[RequiredAttribute()]
		[XmlElementAttribute("TelecommunicationsService")]
		public System.Collections.Generic.List<TelecommunicationsServiceType> TelecommunicationsService
		{
			get { return this._telecommunicationsService; }
			private set { this._telecommunicationsService = value; }
		}

		public TelecommunicationsSupplyLineType()
		{
			this._description = new System.Collections.Generic.List<TextType>();
			this._exchangeRate = new System.Collections.Generic.List<ExchangeRateType>();
			this._allowanceCharge = new System.Collections.Generic.List<AllowanceChargeType>();
			this._taxTotal = new System.Collections.Generic.List<TaxTotalType>();
			this._telecommunicationsService = new System.Collections.Generic.List<TelecommunicationsServiceType>();
		}
	}
}
