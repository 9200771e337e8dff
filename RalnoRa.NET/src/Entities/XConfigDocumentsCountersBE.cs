/*
 * Holds the counter of one document type in one series, as the Counter value with the CheckSum
 * stored beside it. It also keeps the series' ATSeriesState, an exclusive terminal, the invoice
 * type, and the key ids and description holders that name the type and series as text.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class XConfigDocumentsCountersBE
    {
        public SeriesCommunicationState ATSeriesState { get; set; }
        public string CheckSum { get; set; }
        public int Counter { get; set; }
        public int DocumentId { get; set; }
        public string DocumentSeriesId { get; set; }
        public string DocumentShortDescriptionHolder { get; set; }
        public string DocumentTypeKeyId { get; set; }
        public int ExclusiveTerminal { get; set; }
        public int Id { get; set; }
        public string InvoiceType { get; set; }
        public int SerieId { get; set; }
    }
}
