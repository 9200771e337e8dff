namespace UBL_jallaNor {
    using System.Xml.Serialization;
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.CodeDom.Compiler;
    
    
    /// <summary>
    ///A group of business terms providing information about the competitive tender identifier.
    ///</summary>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute("OriginatorDocumentReference", Namespace="urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class OriginatorDocumentReference_2 : DocumentReferenceType {
    }
}
