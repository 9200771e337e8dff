using System;
using System.Collections.Generic;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>The kinds of appointment rows the scheduler stores in appointment.EventType.</summary>
    public enum EventTypeOptions
    {
        Normal = 0,
        Recurring = 1,
        Exception = 2
    }

    /// <summary>
    /// Stand-in for the scheduler component's recurrence engine, which turns a series row's RecurrenceInfo (kept in
    /// the component's own format) into its occurrences between two dates. The component belongs to the screens and
    /// sets Calculator; without it this one knows of no occurrence, so a recurring series adds no rows.
    /// </summary>
    public class RecurrentSchedulerCalculator
    {
        public static RecurrentSchedulerCalculator Calculator { get; set; } = new RecurrentSchedulerCalculator();

        public virtual List<Occurrence> GetAppointments(DateTime start, DateTime end, string recurrenceInfo, DateTime from, DateTime to)
        {
            return new List<Occurrence>();
        }

        /// <summary>One occurrence of a series (RecurrenceId: the series' Guid).</summary>
        public class Occurrence
        {
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public Guid RecurrenceId { get; set; }
        }
    }
}
