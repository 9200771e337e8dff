using System;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Date helpers the reports use.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The date part as a Framework.Date, for comparing with date parameters.
        /// </summary>
        public static Date ToDate(this DateTime dateTime)
        {
            return new Date(dateTime.Date);
        }

        /// <summary>
        /// The earlier of the two dates.
        /// </summary>
        public static DateTime MinDate(DateTime first, DateTime second)
        {
            return first <= second ? first : second;
        }
    }
}
