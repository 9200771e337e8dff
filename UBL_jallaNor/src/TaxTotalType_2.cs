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
	[GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(TypeName = "TaxTotalType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
	[XmlRootAttribute(ElementName = "TaxTotal", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
	public class TaxTotalType_2
	{
     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<TaxTotalTypeTaxSubtotal> _taxSubtotal;

     [RequiredAttribute()]
		[XmlElementAttribute(ElementName = "TaxAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public AmountType TaxAmount {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute("TaxSubtotal")]
		public System.Collections.Generic.List<TaxTotalTypeTaxSubtotal> TaxSubtotal
		{
			get {
				return this._taxSubtotal;
			}
			set {
				this._taxSubtotal = value;
			}
		}

        public TaxTotalType_2()
        {
            this._taxSubtotal = new System.Collections.Generic.List<TaxTotalTypeTaxSubtotal>();
        }
	}

	[GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(TypeName = "TaxTotalTypeTaxSubtotal", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2", AnonymousType = true)]
	public class TaxTotalTypeTaxSubtotal
	{
     [RequiredAttribute()]
		[XmlElementAttribute(ElementName = "TaxableAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public AmountType TaxableAmount {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute(ElementName = "TaxAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public AmountType TaxAmount {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute(ElementName = "TaxCategory")]
		public TaxTotalTypeTaxSubtotalTaxCategory TaxCategory {get; set;}
	}

	[GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(TypeName = "TaxTotalTypeTaxSubtotalTaxCategory", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2", AnonymousType = true)]
	public class TaxTotalTypeTaxSubtotalTaxCategory
	{
     [XmlElementAttribute(ElementName = "ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public IdentifierType ID {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute(ElementName = "Percent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public PercentType Percent {get; set;}

		[XmlElementAttribute(ElementName = "TaxExemptionReasonCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public CodeType TaxExemptionReasonCode {get; set;}

		[XmlElementAttribute(ElementName = "TaxExemptionReason", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public TextType TaxExemptionReason {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute(ElementName = "TaxScheme")]
		public TaxSchemeType_2 TaxScheme {get; set;}
	}
}
