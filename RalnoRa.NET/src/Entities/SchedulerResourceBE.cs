namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A resource (person or room) appointments can be booked for.
    /// </summary>
    public class SchedulerResourceBE
    {
        public int Id { get; set; }
        public string KeyId { get; set; }
    }
}
