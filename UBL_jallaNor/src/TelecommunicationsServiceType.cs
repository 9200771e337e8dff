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
	/// Info about TelecommunicationsServiceType
	/// </summary>
	[GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(TypeName = "TelecommunicationsServiceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	[XmlRootAttribute(ElementName = "TelecommunicationsService", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public class TelecommunicationsServiceType
	{
     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<ExchangeRateType> _exchangeRate;

     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<AllowanceChargeType> _allowanceCharge;

     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<TaxTotalType> _taxTotal;

     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<DutyType_2> _callDuty;

     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<DutyType_2> _timeDuty;

     [XmlElementAttribute(ElementName = "ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public IdentifierType ID {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute(ElementName = "CallDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public DateType CallDate {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute(ElementName = "CallTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public TimeType CallTime {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute(ElementName = "ServiceNumberCalled", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public TextType ServiceNumberCalled {get; set;}

		[XmlElementAttribute(ElementName = "TelecommunicationsServiceCategory", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public TextType TelecommunicationsServiceCategory {get; set;}

		[XmlElementAttribute(ElementName = "TelecommunicationsServiceCategoryCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public CodeType TelecommunicationsServiceCategoryCode {get; set;}

		[XmlElementAttribute(ElementName = "MovieTitle", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public TextType MovieTitle {get; set;}

		[XmlElementAttribute(ElementName = "RoamingPartnerName", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public TextType RoamingPartnerName {get; set;}

		[XmlElementAttribute(ElementName = "PayPerView", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public TextType PayPerView {get; set;}

		[XmlElementAttribute(ElementName = "Quantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public QuantityType Quantity {get; set;}

		[XmlElementAttribute(ElementName = "TelecommunicationsServiceCall", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public TextType TelecommunicationsServiceCall {get; set;}

		[XmlElementAttribute(ElementName = "TelecommunicationsServiceCallCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public CodeType TelecommunicationsServiceCallCode {get; set;}

		[XmlElementAttribute(ElementName = "CallBaseAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public AmountType CallBaseAmount {get; set;}

		[XmlElementAttribute(ElementName = "CallExtensionAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public AmountType CallExtensionAmount {get; set;}

		[XmlElementAttribute(ElementName = "Price")]
		public PriceType Price {get; set;}

		[XmlElementAttribute(ElementName = "Country")]
		public CountryType Country {get; set;}

		[XmlElementAttribute("ExchangeRate")]
		public System.Collections.Generic.List<ExchangeRateType> ExchangeRate
		{
			get { return this._exchangeRate; }
			private set { this._exchangeRate = value; }
		}

		[XmlIgnore]
		public bool ExchangeRateSpecified
		{
			get { return ExchangeRate.Count != 0; }
		}

		[XmlElementAttribute("AllowanceCharge")]
		public System.Collections.Generic.List<AllowanceChargeType> AllowanceCharge
		{
			get { return this._allowanceCharge; }
			private set { this._allowanceCharge = value; }
		}

		[XmlIgnore]
		public bool AllowanceChargeSpecified
		{
			get { return AllowanceCharge.Count != 0; }
		}

		[XmlElementAttribute("TaxTotal")]
		public System.Collections.Generic.List<TaxTotalType> TaxTotal {
			get { return this._taxTotal; }
			private set { this._taxTotal = value; }
		}

		[XmlIgnore]
		public bool TaxTotalSpecified
		{
			get { return TaxTotal.Count != 0; }
		}

		[XmlElementAttribute("CallDuty")]
		public System.Collections.Generic.List<DutyType_2> CallDuty {
			get { return this._callDuty; }
			private set { this._callDuty = value; }
		}

		[XmlIgnore]
		public bool CallDutySpecified
		{
			get { return CallDuty.Count != 0; }
		}

		[XmlElementAttribute("TimeDuty")]
		public System.Collections.Generic.List<DutyType_2> TimeDuty {
			get { return this._timeDuty; }
			private set { this._timeDuty = value; }
		}

		[XmlIgnore]
		public bool TimeDutySpecified
		{
			get { return this.TimeDuty.Count != 0; }
		}

		public TelecommunicationsServiceType()
		{
			this._exchangeRate = new System.Collections.Generic.List<ExchangeRateType>();
			this._allowanceCharge = new System.Collections.Generic.List<AllowanceChargeType>();
			this._taxTotal = new System.Collections.Generic.List<TaxTotalType>();
			this._callDuty = new System.Collections.Generic.List<DutyType_2>();
			this._timeDuty = new System.Collections.Generic.List<DutyType_2>();
		}
	}
}
