using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A notification of the cloud sync service as kept in table CloudEventLog: its type and
    /// category (the names of the notification's enums), when it happened (UTC) and its text.
    /// </summary>
    public class CloudEventLog
    {
        public int Id { get; set; }
        public string EventType { get; set; }
        public string EventCategory { get; set; }
        public DateTime Date { get; set; }
        public string Message { get; set; }
    }
}
