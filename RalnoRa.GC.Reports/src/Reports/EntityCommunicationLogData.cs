/*
 * Holds one entity communication log entry for a report grid: the entity key, descriptor, send
 * date, communication type, subject and recipient, each labelled by a localized display-name
 * number.
 */
using System;
using RalnoRa.Utils;
using EntityCommunicationType = RalnoRa.Utils.EntityComunicationType;

namespace RalnoRa.GC.Reports.Reports
{
    public class EntityCommunicationLogData
    {
        [DisplayNameLocalized(30007)]
        public string KeyId
        {
            get;
            set;
        }

        [DisplayNameLocalized(47194)]
        public string CommunicationDescriptor
        {
            get;
            set;
        }

        [DisplayNameLocalized(47197)]
        public DateTime SendDate
        {
            get;
            set;
        }

        /// <summary>
        /// The communication type is shown through an enum cell template built on the aliased
        /// EntityComunicationType.
        /// </summary>
        [DisplayNameLocalized(47196), EnumCellTemplateAttribute(typeof(EntityCommunicationType), false, false)]
        public EntityCommunicationType CommunicationType
        {
            get;
            set;
        }

        [DisplayNameLocalized(14456)]
        public string Subject
        {
            get;
            set;
        }

        [DisplayNameLocalized(44733)]
        public string SentTo
        {
            get;
            set;
        }

        /// <summary>
        /// Guid carries no display name, only a BrowsableFlags marking of ArchiveTable.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.ArchiveTable)]
        public string Guid
        {
            get;
            set;
        }
    }  // class EntityCommunicationLogData
}  // namespace RalnoRa.GC.Reports.Reports
