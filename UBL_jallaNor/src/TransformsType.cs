using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Generic;

namespace UBL_jallaNor
{
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType("TransformsType", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("Transforms", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class TransformsType
    {
        [Required]
        [XmlElement("Transform")]
        public List<TransformType> Transform
        {
            get
            {
                return _transform;
            }
            private set
            {
                _transform = value;
            }
        }

        public TransformsType()
        {
            _transform = new List<TransformType>();
        }

        [XmlIgnore]
        private List<TransformType> _transform;
    }
}
