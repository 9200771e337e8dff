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
	///Info about TaxTotalType
	/// </summary>
	[GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(TypeName = "TaxTotalType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	[XmlRootAttribute(ElementName = "TaxTotal", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlIncludeAttribute(typeof(WithholdingTaxTotal))]	public class TaxTotalType
	{
     
     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<TaxSubtotalType> _taxSubtotal;

     [RequiredAttribute()]
		[XmlElementAttribute(ElementName = "TaxAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public AmountType TaxAmount {get; set;}

		[XmlElementAttribute(ElementName = "RoundingAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public AmountType RoundingAmount {get; set;}

		[XmlElementAttribute(ElementName = "TaxEvidenceIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public IndicatorType TaxEvidenceIndicator {get; set;}

		[XmlElementAttribute(ElementName = "TaxIncludedIndicator", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public IndicatorType TaxIncludedIndicator {get; set;}

		[XmlElementAttribute("TaxSubtotal")]
		public System.Collections.Generic.List<TaxSubtotalType> TaxSubtotal
		{
			get {
				return this._taxSubtotal;
			}
			set {
				this._taxSubtotal = value;
			}
		}

		[XmlIgnore]
		public bool TaxSubtotalSpecified
		{
			get { return TaxSubtotal.Count != 0; }
		}

		public TaxTotalType()
		{
			this._taxSubtotal = new System.Collections.Generic.List<TaxSubtotalType>();
		}
	}
}
