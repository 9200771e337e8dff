/*
 * Is the root object XmlSerializer reads or writes for a whole PT_1.03_01 audit file, with the
 * four top-level blocks as plain get/set properties. Only Header maps its children to typed
 * properties. MasterFiles, GeneralLedgerEntries and SourceDocuments hold their contents as raw
 * XmlElement arrays, so those parts pass through a read and save as found, but new content for
 * them must be built as XML.
 */
using System;
using System.Xml.Serialization;

namespace RalnoRa.Entities.SAFT.SAFTPT103_01
{
    /// <summary>
    /// A block left null is omitted from the output, and the four properties are written in the
    /// order they are declared below.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable = false)]
    public class AuditFile
    {

        private Header headerField;

        private AuditFileMasterFiles masterFilesField;

        private GeneralLedgerEntries generalLedgerEntriesField;

        private SourceDocuments sourceDocumentsField;

        public Header Header
        {
            get
            {
                return this.headerField;
            }
            set
            {
                this.headerField = value;
            }
        }

        public AuditFileMasterFiles MasterFiles
        {
            get
            {
                return this.masterFilesField;
            }
            set
            {
                this.masterFilesField = value;
            }
        }

        public GeneralLedgerEntries GeneralLedgerEntries
        {
            get
            {
                return this.generalLedgerEntriesField;
            }
            set
            {
                this.generalLedgerEntriesField = value;
            }
        }

        public SourceDocuments SourceDocuments
        {
            get
            {
                return this.sourceDocumentsField;
            }
            set
            {
                this.sourceDocumentsField = value;
            }
        }
    }
}
