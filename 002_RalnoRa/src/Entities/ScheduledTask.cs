namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ScheduledTask : BaseAppTask
    {
        public bool Active { get; set; }
        public Guid ConfiguredEmailId { get; set; }
        public int DaysOfMonth { get; set; }
        public string DaysOfWeek { get; set; }
        public string EmailToNotify { get; set; }
        public DateTime? EndDate { get; set; }
        public Frequency Frequency { get; set; }
        public Guid Id { get; set; }
        public bool IsEnabledToNotifyByEmail { get; set; }
        public bool IsEnabledToNotifyBySMS { get; set; }
        public int MinutesInterval { get; set; }
        public string Months { get; set; }
        public int NotifyOption { get; set; }
        public string PhoneNumberToNotify { get; set; }
        public int RecoveryOption { get; set; }
        public object? Settings { get; set; }
        public DateTime StartTime { get; set; }
        public int TaskSchedulerId { get; set; }
    }
}
