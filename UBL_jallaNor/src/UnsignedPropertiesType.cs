using System.ComponentModel.DataAnnotations;

#pragma warning disable 1591

namespace UBL_jallaNor {
    
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.Xml.Serialization.XmlRootAttribute("UnsignedProperties", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    public class UnsignedPropertiesType {

        private UnsignedSignaturePropertiesType unsignedSignaturePropertiesField;

        private UnsignedDataObjectPropertiesType unsignedDataObjectPropertiesField;

        private string idField;

        [System.Xml.Serialization.XmlElementAttribute("UnsignedSignatureProperties")]
        public UnsignedSignaturePropertiesType UnsignedSignatureProperties {
            get {
                return this.unsignedSignaturePropertiesField;
            }
            set {
                this.unsignedSignaturePropertiesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("UnsignedDataObjectProperties")]
        public UnsignedDataObjectPropertiesType UnsignedDataObjectProperties {
            get {
                return this.unsignedDataObjectPropertiesField;
            }
            set {
                this.unsignedDataObjectPropertiesField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Id")]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
}
#pragma warning restore 1591
