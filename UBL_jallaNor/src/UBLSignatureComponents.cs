using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

namespace UBL_jallaNor
{
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ExtensionContentType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2")]
    [XmlRoot("ExtensionContent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2")]
    public class ExtensionContentType {
        [XmlAnyElement]
        public XmlElement Any { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("SignatureInformationType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:SignatureAggregateComponents-2")]
    [XmlRoot("SignatureInformation", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:SignatureAggregateComponents-2")]
    public class SignatureInformationType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("SignatureType", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("Signature", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignatureType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("X509DataType", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("X509Data", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class X509DataType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("RetrievalMethodType", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("RetrievalMethod", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class RetrievalMethodType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PGPDataType", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("PGPData", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class PGPDataType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("SPKIDataType", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("SPKIData", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SPKIDataType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DSAKeyValueType", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("DSAKeyValue", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class DSAKeyValueType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("RSAKeyValueType", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("RSAKeyValue", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class RSAKeyValueType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("AnyType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    [XmlRoot("Any", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    public class AnyType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("CertificateValuesType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    [XmlRoot("CertificateValues", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    public class CertificateValuesType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("RevocationValuesType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    [XmlRoot("RevocationValues", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    public class RevocationValuesType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("CompleteCertificateRefsType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    [XmlRoot("CompleteCertificateRefs", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    public class CompleteCertificateRefsType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("CompleteRevocationRefsType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    [XmlRoot("CompleteRevocationRefs", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    public class CompleteRevocationRefsType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DigestAlgAndValueType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    public class DigestAlgAndValueType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("EncapsulatedPKIDataType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    [XmlRoot("EncapsulatedPKIData", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    public class EncapsulatedPKIDataType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("GenericTimeStampType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    [XmlInclude(typeof(OtherTimeStampType))]
    [XmlInclude(typeof(XAdESTimeStampType))]
    public class GenericTimeStampType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("XAdESTimeStampType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    [XmlRoot("SignatureTimeStamp", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    public class XAdESTimeStampType : GenericTimeStampType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ResponderIDType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    public class ResponderIDType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("IdentifierType", Namespace = "http://uri.etsi.org/01903/v1.3.2#")]
    public class IdentifierType_3 {
    }
}
