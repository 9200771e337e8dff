using System;
using System.Xml;
using System.Xml.Serialization;

namespace RalnoRa.Entities.SAFT.SAFTPT103_01
{
    /// <summary>
    /// The GeneralLedgerEntries block of the audit file, kept element by element as read so that a file read and saved again keeps it whole.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    public class GeneralLedgerEntries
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
