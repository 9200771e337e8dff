/*
 * Pairs a document, given by its type id, series id and number, with a related document named the
 * same way, plus that document's key text in RelatedKeyId.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DocumentsRelationsBE
    {
        public int DocumentTypeId { get; set; }
        public int Number { get; set; }
        public int RelatedDocumentTypeId { get; set; }
        public string RelatedKeyId { get; set; }
        public int RelatedNumber { get; set; }
        public int RelatedSerieId { get; set; }
        public int SerieId { get; set; }
    }
}
