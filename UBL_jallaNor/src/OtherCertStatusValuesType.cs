namespace UBL_jallaNor {
    using System.Xml.Serialization;
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.CodeDom.Compiler;
    
    
    [SerializableAttribute()]
    [GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlTypeAttribute("OtherCertStatusValuesType", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class OtherCertStatusValuesType {
        
        [XmlIgnore()]
        private System.Collections.Generic.List<AnyType> _otherValue;

        [System.ComponentModel.DataAnnotations.Required()]
        [XmlElementAttribute("OtherValue")]
        public System.Collections.Generic.List<AnyType> OtherValue {
            get {
                return _otherValue;
            }
            private set {
                _otherValue = value;
            }
        }

        public OtherCertStatusValuesType() {
            this._otherValue = new System.Collections.Generic.List<AnyType>();
        }
    }
}
