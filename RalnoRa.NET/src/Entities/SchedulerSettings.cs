/*
 * Holds scheduler settings with defaults of WeekDays.WorkDays, work hours from 9:30 to 18:30, and
 * resource appointment overlap allowed, plus a shallow copy method.
 */
using System;

namespace RalnoRa.Entities
{
    public class SchedulerSettings
    {
        private WeekDays _workDays = WeekDays.WorkDays;
        /// <summary>
        /// The work times are TimeSpan offsets, built here as hours, minutes and seconds, so 9:30
        /// is 9h30m0s.
        /// </summary>
        private TimeSpan _workTimeStart = new TimeSpan(9, 30, 0);
        private TimeSpan _workTimeEnd = new TimeSpan(18, 30, 0);
        private bool _allowResourceAppointmentOverlap = true;

        #region BusinessEntity properties

        public WeekDays WorkDays { get => _workDays; set => _workDays = value; }

        public TimeSpan WorkTimeStart { get => _workTimeStart; set => _workTimeStart = value; }

        public TimeSpan WorkTimeEnd { get => _workTimeEnd; set => _workTimeEnd = value; }

        public bool AllowResourceAppointmentOverlap { get => _allowResourceAppointmentOverlap; set => _allowResourceAppointmentOverlap = value; }
        #endregion BusinessEntity properties

        public SchedulerSettings Clone()
        {
            var _copy = new SchedulerSettings();
            // MemberwiseClone copies every field; the TimeSpan and bool fields are value types, so
            // those copies change independently of the original.
            return (SchedulerSettings)MemberwiseClone();
        }
    }
}
