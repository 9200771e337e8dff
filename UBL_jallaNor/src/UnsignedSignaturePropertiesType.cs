using System.ComponentModel.DataAnnotations;

#pragma warning disable 1591

namespace UBL_jallaNor {
    
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.Xml.Serialization.XmlRootAttribute("UnsignedSignatureProperties", Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/01903/v1.3.2#")]
    public class UnsignedSignaturePropertiesType {

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<CounterSignatureType> counterSignatureField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<XAdESTimeStampType> signatureTimeStampField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<CompleteCertificateRefsType> completeCertificateRefsField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<CompleteRevocationRefsType> completeRevocationRefsField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<CompleteCertificateRefsType> attributeCertificateRefsField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<CompleteRevocationRefsType> attributeRevocationRefsField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<XAdESTimeStampType> sigAndRefsTimeStampField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<XAdESTimeStampType> refsOnlyTimeStampField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<CertificateValuesType> certificateValuesField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<RevocationValuesType> revocationValuesField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<CertificateValuesType> attrAuthoritiesCertValuesField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<RevocationValuesType> attributeRevocationValuesField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<XAdESTimeStampType> archiveTimeStampField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<System.Xml.XmlElement> anyField;

        private string idField;

        [System.Xml.Serialization.XmlElementAttribute("CounterSignature")]
        public System.Collections.Generic.List<CounterSignatureType> CounterSignature {
            get {
                return this.counterSignatureField;
            }
            private set {
                this.counterSignatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CounterSignatureSpecified {
            get {
                return (this.CounterSignature.Count != 0);
            }
        }

        public UnsignedSignaturePropertiesType() {
            this.counterSignatureField = new System.Collections.Generic.List<CounterSignatureType>();
            this.signatureTimeStampField = new System.Collections.Generic.List<XAdESTimeStampType>();
            this.completeCertificateRefsField = new System.Collections.Generic.List<CompleteCertificateRefsType>();
            this.completeRevocationRefsField = new System.Collections.Generic.List<CompleteRevocationRefsType>();
            this.attributeCertificateRefsField = new System.Collections.Generic.List<CompleteCertificateRefsType>();
            this.attributeRevocationRefsField = new System.Collections.Generic.List<CompleteRevocationRefsType>();
            this.sigAndRefsTimeStampField = new System.Collections.Generic.List<XAdESTimeStampType>();
            this.refsOnlyTimeStampField = new System.Collections.Generic.List<XAdESTimeStampType>();
            this.certificateValuesField = new System.Collections.Generic.List<CertificateValuesType>();
            this.revocationValuesField = new System.Collections.Generic.List<RevocationValuesType>();
            this.attrAuthoritiesCertValuesField = new System.Collections.Generic.List<CertificateValuesType>();
            this.attributeRevocationValuesField = new System.Collections.Generic.List<RevocationValuesType>();
            this.archiveTimeStampField = new System.Collections.Generic.List<XAdESTimeStampType>();
            this.anyField = new System.Collections.Generic.List<System.Xml.XmlElement>();
        }

        [System.Xml.Serialization.XmlElementAttribute("SignatureTimeStamp")]
        public System.Collections.Generic.List<XAdESTimeStampType> SignatureTimeStamp {
            get {
                return this.signatureTimeStampField;
            }
            private set {
                this.signatureTimeStampField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SignatureTimeStampSpecified {
            get {
                return (this.SignatureTimeStamp.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("CompleteCertificateRefs")]
        public System.Collections.Generic.List<CompleteCertificateRefsType> CompleteCertificateRefs {
            get {
                return this.completeCertificateRefsField;
            }
            private set {
                this.completeCertificateRefsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompleteCertificateRefsSpecified {
            get {
                return (this.CompleteCertificateRefs.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("CompleteRevocationRefs")]
        public System.Collections.Generic.List<CompleteRevocationRefsType> CompleteRevocationRefs {
            get {
                return this.completeRevocationRefsField;
            }
            private set {
                this.completeRevocationRefsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompleteRevocationRefsSpecified {
            get {
                return (this.CompleteRevocationRefs.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AttributeCertificateRefs")]
        public System.Collections.Generic.List<CompleteCertificateRefsType> AttributeCertificateRefs {
            get {
                return this.attributeCertificateRefsField;
            }
            private set {
                this.attributeCertificateRefsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AttributeCertificateRefsSpecified {
            get {
                return (this.AttributeCertificateRefs.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AttributeRevocationRefs")]
        public System.Collections.Generic.List<CompleteRevocationRefsType> AttributeRevocationRefs {
            get {
                return this.attributeRevocationRefsField;
            }
            private set {
                this.attributeRevocationRefsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AttributeRevocationRefsSpecified {
            get {
                return (this.AttributeRevocationRefs.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SigAndRefsTimeStamp")]
        public System.Collections.Generic.List<XAdESTimeStampType> SigAndRefsTimeStamp {
            get {
                return this.sigAndRefsTimeStampField;
            }
            private set {
                this.sigAndRefsTimeStampField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SigAndRefsTimeStampSpecified {
            get {
                return (this.SigAndRefsTimeStamp.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("RefsOnlyTimeStamp")]
        public System.Collections.Generic.List<XAdESTimeStampType> RefsOnlyTimeStamp {
            get {
                return this.refsOnlyTimeStampField;
            }
            private set {
                this.refsOnlyTimeStampField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RefsOnlyTimeStampSpecified {
            get {
                return (this.RefsOnlyTimeStamp.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("CertificateValues")]
        public System.Collections.Generic.List<CertificateValuesType> CertificateValues {
            get {
                return this.certificateValuesField;
            }
            private set {
                this.certificateValuesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CertificateValuesSpecified {
            get {
                return (this.CertificateValues.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("RevocationValues")]
        public System.Collections.Generic.List<RevocationValuesType> RevocationValues {
            get {
                return this.revocationValuesField;
            }
            private set {
                this.revocationValuesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RevocationValuesSpecified {
            get {
                return (this.RevocationValues.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AttrAuthoritiesCertValues")]
        public System.Collections.Generic.List<CertificateValuesType> AttrAuthoritiesCertValues {
            get {
                return this.attrAuthoritiesCertValuesField;
            }
            private set {
                this.attrAuthoritiesCertValuesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AttrAuthoritiesCertValuesSpecified {
            get {
                return (this.AttrAuthoritiesCertValues.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AttributeRevocationValues")]
        public System.Collections.Generic.List<RevocationValuesType> AttributeRevocationValues {
            get {
                return this.attributeRevocationValuesField;
            }
            private set {
                this.attributeRevocationValuesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AttributeRevocationValuesSpecified {
            get {
                return (this.AttributeRevocationValues.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ArchiveTimeStamp")]
        public System.Collections.Generic.List<XAdESTimeStampType> ArchiveTimeStamp {
            get {
                return this.archiveTimeStampField;
            }
            private set {
                this.archiveTimeStampField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ArchiveTimeStampSpecified {
            get {
                return (this.ArchiveTimeStamp.Count != 0);
            }
        }

        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Collections.Generic.List<System.Xml.XmlElement> Any {
            get {
                return this.anyField;
            }
            private set {
                this.anyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AnySpecified {
            get {
                return (this.Any.Count != 0);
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
