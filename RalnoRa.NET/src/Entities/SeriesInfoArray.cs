using System.Xml.Serialization;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The consultarSeriesResp element of the series query reply, read whole so that every
    /// infoSerie entry is kept. Like OperationResultInfo, the element is in the service's
    /// namespace and its children are unqualified.
    /// </summary>
    [XmlType(Namespace = "http://at.gov.pt/")]
    [XmlRoot("consultarSeriesResp", Namespace = "http://at.gov.pt/")]
    public class SeriesInfoArray
    {
        [XmlElement("infoSerie", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SeriesInfo[] InfoSerie { get; set; }
    }
}
