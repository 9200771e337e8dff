namespace RalnoRa.Entities
{
    using System;

    /// <summary>
    /// Days of the week, one bit each, so that a set of days is stored as one number.
    /// </summary>
    [Flags]
    public enum WeekDays
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday,
        WeekendDays = Saturday | Sunday,
        EveryDay = WorkDays | WeekendDays
    }

    /// <summary>
    /// Months of the year, one bit each, so that a set of months is stored as one number.
    /// </summary>
    [Flags]
    public enum Months
    {
        None = 0,
        January = 1,
        February = 2,
        March = 4,
        April = 8,
        May = 16,
        June = 32,
        July = 64,
        August = 128,
        September = 256,
        October = 512,
        November = 1024,
        December = 2048,
        All = 4095
    }
}
