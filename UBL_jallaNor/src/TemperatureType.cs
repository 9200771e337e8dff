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
	/// Info about TemperatureType
	/// </summary>
	[GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
	[SerializableAttribute()]
		[XmlIncludeAttribute(typeof(MaximumTemperature))]
		[XmlIncludeAttribute(typeof(MinimumTemperature))]
		[XmlIncludeAttribute(typeof(EmergencyTemperature))]
		[XmlIncludeAttribute(typeof(FlashpointTemperature))]
		[XmlIncludeAttribute(typeof(Temperature))]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(TypeName = "TemperatureType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	[XmlRootAttribute(ElementName = "AdditionalTemperature", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public class TemperatureType
	{
     
     [XmlIgnoreAttribute]
		private System.Collections.Generic.List<TextType> _description;

     [RequiredAttribute()]
		[XmlElementAttribute(ElementName = "AttributeID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public IdentifierType AttributeID {get; set;}

		[RequiredAttribute()]
		[XmlElementAttribute(ElementName = "Measure", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
		public MeasureType_3 Measure {get; set;}

		[XmlElementAttribute("Description", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
		public System.Collections.Generic.List<TextType> Description {
			get {
				return this._description;
			}
			private set {
				this._description = value;
			}
		}

		[XmlIgnore]
		public bool DescriptionSpecified
		{
			get { return Description.Count != 0; }
		}

		public TemperatureType()
		{
			this._description = new System.Collections.Generic.List<TextType>();
		}
	}
}
