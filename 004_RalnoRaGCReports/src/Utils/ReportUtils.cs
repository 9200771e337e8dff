using System;
using System.Globalization;

namespace RalnoRa.Utils
{
    using DateTimeFunctions = RalnoRa.GC.Reports.Model.DateTimeFunctions;

    /// <summary>
    /// Helpers of the user-defined reports. The callers name it in RalnoRa.Utils; it is built with
    /// the reports because it takes their DateTimeFunctions.
    /// </summary>
    public static class ReportUtils
    {
        /// <summary>
        /// The date a date function stands for, counted from today. Weeks start on the current
        /// culture's first day of the week. A number that names no function gives today.
        /// </summary>
        public static DateTime GetDate(DateTimeFunctions function)
        {
            DateTime today = DateTime.Today;
            int sinceWeekStart = ((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            DateTime weekStart = today.AddDays(-sinceWeekStart);
            DateTime monthStart = new DateTime(today.Year, today.Month, 1);

            switch (function)
            {
                case DateTimeFunctions.Yesterday:
                    return today.AddDays(-1);
                case DateTimeFunctions.Tomorrow:
                    return today.AddDays(1);
                case DateTimeFunctions.StartOfLastWeek:
                    return weekStart.AddDays(-7);
                case DateTimeFunctions.EndOfLastWeek:
                    return weekStart.AddDays(-1);
                case DateTimeFunctions.StartOfWeek:
                    return weekStart;
                case DateTimeFunctions.EndOfWeek:
                    return weekStart.AddDays(6);
                case DateTimeFunctions.StartOfNextWeek:
                    return weekStart.AddDays(7);
                case DateTimeFunctions.EndOfNextWeek:
                    return weekStart.AddDays(13);
                case DateTimeFunctions.StartOfLastMonth:
                    return monthStart.AddMonths(-1);
                case DateTimeFunctions.EndOfLastMonth:
                    return monthStart.AddDays(-1);
                case DateTimeFunctions.StartOfMonth:
                    return monthStart;
                case DateTimeFunctions.EndOfMonth:
                    return monthStart.AddMonths(1).AddDays(-1);
                case DateTimeFunctions.StartOfNextMonth:
                    return monthStart.AddMonths(1);
                case DateTimeFunctions.EndOfNextMonth:
                    return monthStart.AddMonths(2).AddDays(-1);
                case DateTimeFunctions.StartOfYear:
                    return new DateTime(today.Year, 1, 1);
                case DateTimeFunctions.EndOfYear:
                    return new DateTime(today.Year, 12, 31);
                default:
                    return today;
            }
        }
    }
}
