/*
 * One work period of an intervention, from OpeningTime to ClosureTime, tied to its intervention by
 * InterventionGuid rather than by an integer id.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class InterventionHoursLog
    {
        public DateTime ClosureTime { get; set; }
        public int Id { get; set; }
        public Guid InterventionGuid { get; set; }
        public DateTime OpeningTime { get; set; }
    }
}
