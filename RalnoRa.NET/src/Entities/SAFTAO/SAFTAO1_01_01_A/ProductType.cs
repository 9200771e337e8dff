namespace RalnoRa.Entities.SAFTAO.SAFTAO1_01_01_A {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:AO_1.01_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:AO_1.01_01", IsNullable=false)]
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum ProductType {

        /// <remarks/>
        P,

        /// <remarks/>
        S,

        /// <remarks/>
        O,

        /// <remarks/>
        E,

        /// <remarks/>
        I,
    }
}
