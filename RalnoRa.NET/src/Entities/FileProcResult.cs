using System.Collections.Generic;
using System.Xml.Serialization;

namespace RalnoRa.Entities
{
    /// <summary>
    /// XmlElement on the lists writes each item as a repeated element with no wrapping list
    /// element. A list is null when the XML has no such elements.
    /// </summary>
    [XmlRoot]
    public class FileProcResult
    {
        /// <summary>
        /// Gets or Sets DocumentInfo.
        /// </summary>
        [XmlElement("DocumentInfo")] 
        public List<AtDocumentInfo> DocumentInfo { get; set; }

        /// <summary>
        /// Gets or Sets Error.
        /// </summary>
        [XmlElement("Error")] 
        public List<ATErrorBE> Error { get; set; }
    }

    /// <summary>
    /// One processed document, pairing its number with the code that identifies it.
    /// </summary>
    public class AtDocumentInfo
    {
        /// <summary>
        /// Gets or Sets DocumentNumber.
        /// </summary>
        [XmlElement("DocumentNumber")] 
        public string DocumentNumber { get; set; }

        /// <summary>
        /// Gets or Sets ATDocCodeID.
        /// </summary>
        [XmlElement("ATDocCodeID")] 
        public string ATDocCodeID { get; set; }
    }

    /// <summary>
    /// An error message and the line it refers to. LineNumber is 0 when the element is missing.
    /// </summary>
    public class ATErrorBE
    {
        /// <summary>
        /// Gets or Sets ErrorMessage.
        /// </summary>
        [XmlElement("ErrorMessage")] 
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or Sets LineNumber.
        /// </summary>
        [XmlElement("LineNumber")] 
        public int LineNumber { get; set; }
    }
}
