using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Days of the week as flags, so that a set of days is stored as one number (e.g. an advanced
    /// discount's WeekDaysAvailability; 0 is no day). The bits follow AirMenuSchedule.
    /// </summary>
    [Flags]
    public enum WeekDay
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }
}
