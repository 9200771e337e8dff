namespace RalnoRa.Entities
{
    /// <summary>
    /// Where each appointment field sits in the scheduler's field mapping of a user
    /// (SchedulerUserSettings.AppointmentPreferences): positions from 0 for the mapped fields,
    /// negative numbers for Start, End and AllDay.
    /// </summary>
    public class AppointmentPreferencesBE
    {
        public int Subject { get; set; }
        public int Location { get; set; }
        public int Duration { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        public int AllDay { get; set; }
        public int EntityKeyId { get; set; }
        public int Resources { get; set; }
        public int Label { get; set; }
        public int Status { get; set; }
        public int Reminder { get; set; }
        public int Recurrence { get; set; }
        public int Description { get; set; }
    }
}
