/*
 * Maps one infoSerie element of the series service reply onto properties for XmlSerializer;
 * SeriesInfoArray holds an array of these read from consultarSeriesResp. The parent element
 * carries the service namespace, while every child here is unqualified and is matched by local
 * name with no namespace. Sequence numbers are kept as strings and dates as DateTime.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// A document series as the tax authority's series service describes it (field names of
    /// that service): series, document type and class, sequence range, validation code, state
    /// and the dates of registration and use.
    /// </summary>
    [XmlRoot("infoSerie")]
    public class SeriesInfo
    {
        /// <summary>
        /// The unqualified form makes the serializer read and write these children without a
        /// namespace; making them qualified would stop them matching the reply's elements.
        /// </summary>
        [XmlElement("serie", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Serie { get; set; }
        [XmlElement("tipoSerie", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TipoSerie { get; set; }
        [XmlElement("classeDoc", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ClasseDoc { get; set; }
        [XmlElement("tipoDoc", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TipoDoc { get; set; }
        /// <summary>
        /// The range bounds and the last issued number are strings, kept exactly as sent. Parse
        /// them before comparing, since text order puts "10" before "9".
        /// </summary>
        [XmlElement("numInicialSeq", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string NumInicialSeq { get; set; }
        [XmlElement("numFinalSeq", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string NumFinalSeq { get; set; }
        [XmlElement("seqUltimoDocEmitido", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SeqUltimoDocEmitido { get; set; }
        /// <summary>
        /// A missing element leaves DateTime's default value, while an empty one makes the read
        /// fail; the same holds for the other date fields.
        /// </summary>
        [XmlElement("dataInicioPrevUtiliz", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DateTime DataInicioPrevUtiliz { get; set; }
        [XmlElement("codValidacaoSerie", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CodValidacaoSerie { get; set; }
        [XmlElement("dataRegisto", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DateTime DataRegisto { get; set; }
        [XmlElement("estado", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Estado { get; set; }
        [XmlElement("motivoEstado", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MotivoEstado { get; set; }
        [XmlElement("justificacao", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Justificacao { get; set; }
        [XmlElement("dataEstado", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DateTime DataEstado { get; set; }
        [XmlElement("nifComunicou", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string NIFComunicou { get; set; }
        [XmlElement("meioProcessamento", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MeioProcessamento { get; set; }
        [XmlElement("numCertSWFatur", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string NumCertSWFatur { get; set; }
    }
}
