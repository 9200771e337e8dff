/*
 * One change of a service order's state: the old and new state, when it happened, who made it and
 * why. ServiceOrderGuid is held as a string, not a Guid.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ServiceOrderStateHistory
    {
        public DateTime ChangeDate { get; set; }
        public UserBE ChangedBy { get; set; }
        public string NewState { get; set; }
        public int OperationType { get; set; }
        public string OriginalState { get; set; }
        public string ServiceOrderGuid { get; set; }
        public string StateChangeReason { get; set; }
    }
}
