/*
 * Links an origin document to a destination document, each given by its document Guid, body Guid
 * and DocumentIdentifier. It also records the quantity carried across, the kind of relation, and
 * an external identifier kept as plain text.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DocumentReferenceBE
    {
        public Guid DestinationBodyGuid { get; set; }
        public DocumentIdentifier DestinationDocIdentifier { get; set; }
        public Guid DestinationDocumentGuid { get; set; }
        public string ExternalDocIdentifier { get; set; }
        public Guid OriginBodyGuid { get; set; }
        public DocumentIdentifier OriginDocIdentifier { get; set; }
        public Guid OriginDocumentGuid { get; set; }
        public decimal Quantity { get; set; }
        public DocumentRelationType RelationType { get; set; }
    }
}
