using System.ComponentModel.DataAnnotations;

#pragma warning disable 1591

namespace UBL_jallaNor {
    
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.Xml.Serialization.XmlRootAttribute("UnsignedDataObjectProperties", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    public class UnsignedDataObjectPropertiesType {
        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<AnyType> items;

        private string idField;

        [System.Xml.Serialization.XmlElementAttribute("UnsignedDataObjectProperty")]
        [System.ComponentModel.DataAnnotations.Required()]
        public System.Collections.Generic.List<AnyType> UnsignedDataObjectProperty {
            get {
                return this.items;
            }
            private set {
                this.items = value;
            }
        }

        public UnsignedDataObjectPropertiesType() {
            this.items = new System.Collections.Generic.List<AnyType>();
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
