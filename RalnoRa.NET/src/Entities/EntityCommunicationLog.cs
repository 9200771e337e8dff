/*
 * Logs one communication sent to an entity: its Guid, the entity's KeyId, when it was sent and to
 * whom (SendedTo), its subject, its EntityComunicationType and a descriptor text.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class EntityCommunicationLog
    {
        public string ComunicationDescriptor { get; set; }
        public Guid Guid { get; set; }
        public string KeyId { get; set; }
        public DateTime SendDate { get; set; }
        public string SendedTo { get; set; }
        public string Subject { get; set; }
        public EntityComunicationType Type { get; set; }
    }
}
