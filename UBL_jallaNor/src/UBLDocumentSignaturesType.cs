using System.ComponentModel.DataAnnotations;

#pragma warning disable 1591

namespace UBL_jallaNor {
    
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonSignatureComponents-2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.Xml.Serialization.XmlRootAttribute("UBLDocumentSignatures", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonSignatureComponents-2", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class UBLDocumentSignaturesType {
        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<SignatureInformationType> signatureInformationField;

        [System.ComponentModel.DataAnnotations.Required()]
        [System.Xml.Serialization.XmlElementAttribute("SignatureInformation", Namespace="urn:oasis:names:specification:ubl:schema:xsd:SignatureAggregateComponents-2")]
        public System.Collections.Generic.List<SignatureInformationType> SignatureInformation {
            get {
                return this.signatureInformationField;
            }
            private set {
                this.signatureInformationField = value;
            }
        }

        public UBLDocumentSignaturesType() {
            this.signatureInformationField = new System.Collections.Generic.List<SignatureInformationType>();
        }
    }
}
#pragma warning restore 1591
