using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;

namespace UBL_jallaNor
{
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType("TransformType", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("Transform", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class TransformType
    {
        [XmlIgnore]
        private List<XmlElement> _any;

        [XmlIgnore]
        private List<string> _xPath;

        [XmlAnyElement]
        public List<XmlElement> Any
        {
            get
            {
                return _any;
            }
            private set
            {
                _any = value;
            }
        }

        [XmlIgnore]
        public bool AnySpecified
        {
            get
            {
                return (Any.Count != 0);
            }
        }

        public TransformType()
        {
            _any = new List<XmlElement>();
            _xPath = new List<string>();
        }

        [XmlElement("XPath")]
        public List<string> XPath
        {
            get
            {
                return _xPath;
            }
            private set
            {
                _xPath = value;
            }
        }

        [XmlIgnore]
        public bool XPathSpecified
        {
            get
            {
                return (XPath.Count != 0);
            }
        }

        [Required]
        [XmlAttribute("Algorithm")]
        public string Algorithm { get; set; }
        
        [XmlText]
        public string[] Text { get; set; }
    }
}
