namespace RalnoRa.Entities
{
    using System;

    /// <summary>
    /// One run of a scheduled task (table HistoryTaskScheduler): the task, the day and time it
    /// started, the occurrence it stood for and the terminal that ran it.
    /// </summary>
    public class HistoryTaskScheduler
    {
        public Guid Id { get; set; }
        public Guid TaskId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StartTime { get; set; }
        public string Occurrence { get; set; }
        public string Terminal { get; set; }
    }
}
