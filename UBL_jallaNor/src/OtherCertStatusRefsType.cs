namespace UBL_jallaNor {
    using System.Xml.Serialization;
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.CodeDom.Compiler;

    [SerializableAttribute()]
    [GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlTypeAttribute("OtherCertStatusRefsType", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class OtherCertStatusRefsType {
        [XmlIgnore()]
        private System.Collections.Generic.List<AnyType> _otherRef;

        /// <summary>
        ///References to OCSP.
        ///</summary>
        [System.ComponentModel.DataAnnotations.Required()]
        [XmlElementAttribute("OtherRef")]
        public System.Collections.Generic.List<AnyType> OtherRef {
            get {
                return _otherRef;
            }
            private set {
                _otherRef = value;
            }
        }

        public OtherCertStatusRefsType() {
            this._otherRef = new System.Collections.Generic.List<AnyType>();
        }
    }
}
