/*
 * Holds an appointment from StartTime to EndTime, tied to an entity by key and type and to an
 * intervention by Guid; AppointmentPreferencesBE sets, per user, where its fields sit in the
 * scheduler.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class AppointmentBE
    {
        public string Description { get; set; }
        public DateTime EndTime { get; set; }
        public string EntityKeyId { get; set; }
        public string EntityType { get; set; }
        public int Id { get; set; }
        public Guid InterventionGuid { get; set; }
        public string Location { get; set; }
        public string ReminderInfo { get; set; }
        /// <summary>
        /// Holds resource ids only, not resource objects, and stays null until assigned.
        /// </summary>
        public List<int> ResourceIds { get; set; }
        public DateTime StartTime { get; set; }
        public string Subject { get; set; }
    }
}
