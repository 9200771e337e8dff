using System;

using RalnoRa.Entities;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Same properties as a SchedulerEvent on Charts.
    /// </summary>
    public class SchedulerReportBaseData : ExtendableObject
    {
        /// <summary>
        /// Scheduler Event Subject
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Scheduler Event Location
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Date and Hour of Event start.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Date and Hour of Event end
        /// </summary>
        public DateTime EndTime { get; set; }

        public SchedulerReportBaseData()
        {

        }
    }
}
