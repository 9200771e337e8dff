namespace RalnoRa.Entities.SAFTAO.SAFTAO1_01_01_A {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:AO_1.01_01")]
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum SAFTAOMovementTaxType {

        /// <remarks/>
        IVA,

        /// <remarks/>
        NS,
    }
}
