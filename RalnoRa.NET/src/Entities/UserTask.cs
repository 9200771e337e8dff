using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A task of the task planner (table UserTask): the resource it belongs to, when it runs, how
    /// far it is done (percent) and the user it is assigned to.
    /// </summary>
    public class UserTask
    {
        public int Id { get; set; }
        public int ResourceId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int PercentComplete { get; set; }
        public int AssignTo { get; set; }
    }
}
