using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace UBL_jallaNor
{
	[DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("CanonicalizationMethod", Namespace="http://www.w3.org/2000/09/xmldsig#")]
    [Serializable()]
    [XmlType("CanonicalizationMethodType", Namespace="http://www.w3.org/2000/09/xmldsig#")]
	[GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
	public class CanonicalizationMethodType_2
	{
		[XmlIgnore()]
		private List<XmlElement> _any;
		
		[XmlAnyElement]
		public List<XmlElement> Any {
			get {
			    return _any;
			}
			private set {
			    _any = value;
			}
		}

        [XmlIgnore()]
        public bool AnySpecified
        {
            get
            {
                return (this.Any.Count != 0);
            }
        }

        public CanonicalizationMethodType_2()
        {
            this._any = new List<XmlElement>();
        }

        [System.ComponentModel.DataAnnotations.Required]
        [XmlAttribute()]
        public string Algorithm { get; set; }

        [XmlText()]
        public string[] Text { get; set; }
    }
}
