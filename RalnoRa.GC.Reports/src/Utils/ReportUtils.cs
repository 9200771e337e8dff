using System;
using System.Globalization;
using ReportDateFunction = RalnoRa.GC.Reports.Model.DateTimeFunctions;

namespace RalnoRa.Utils
{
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
        public static DateTime GetDate(ReportDateFunction function)
        {
            DateTime today = DateTime.Today;
            int sinceWeekStart = ((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            DateTime weekStart = today.AddDays(-sinceWeekStart);
            DateTime monthStart = new DateTime(today.Year, today.Month, 1);

            switch (function)
            {
                case ReportDateFunction.Yesterday:
                    return today.AddDays(-1);
                case ReportDateFunction.Tomorrow:
                    return today.AddDays(1);
                case ReportDateFunction.StartOfLastWeek:
                    return weekStart.AddDays(-7);
                case ReportDateFunction.EndOfLastWeek:
                    return weekStart.AddDays(-1);
                case ReportDateFunction.StartOfWeek:
                    return weekStart;
                case ReportDateFunction.EndOfWeek:
                    return weekStart.AddDays(6);
                case ReportDateFunction.StartOfNextWeek:
                    return weekStart.AddDays(7);
                case ReportDateFunction.EndOfNextWeek:
                    return weekStart.AddDays(13);
                case ReportDateFunction.StartOfLastMonth:
                    return monthStart.AddMonths(-1);
                case ReportDateFunction.EndOfLastMonth:
                    return monthStart.AddDays(-1);
                case ReportDateFunction.StartOfMonth:
                    return monthStart;
                case ReportDateFunction.EndOfMonth:
                    return monthStart.AddMonths(1).AddDays(-1);
                case ReportDateFunction.StartOfNextMonth:
                    return monthStart.AddMonths(1);
                case ReportDateFunction.EndOfNextMonth:
                    return monthStart.AddMonths(2).AddDays(-1);
                case ReportDateFunction.StartOfYear:
                    return new DateTime(today.Year, 1, 1);
                case ReportDateFunction.EndOfYear:
                    return new DateTime(today.Year, 12, 31);
                default:
                    return today;
            }
        }
    }
}
