using System;
using System.Xml;
using System.Xml.Serialization;

namespace RalnoRa.Entities.SAFTAO.SAFTAO1_01_01_A
{
    /// <summary>
    /// The SourceDocuments block of the audit file (sales invoices, movements of goods, working documents, payments), kept element by element as read so that a file read and saved again keeps it whole.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:OECD:StandardAuditFile-Tax:AO_1.01_01")]
    public class SourceDocuments
    {
        private XmlElement[] anyField;

        [XmlAnyElement]
        public XmlElement[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }
    }
}
