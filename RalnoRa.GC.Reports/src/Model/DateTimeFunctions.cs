/*
 * Lists the relative date choices a report date parameter can offer, each named choice except the
 * zero value carrying a numeric key in its display-name attribute; DataOpcional and None share the
 * value 0, so the two names are interchangeable in comparisons.
 */
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    public enum DateTimeFunctions
    {
        /// <summary>
        /// No date function chosen (the date is optional); a date parameter with it gives today.
        /// </summary>
        DataOpcional = 0,
        /// <summary>The name the widgets give the same choice.</summary>
        None = DataOpcional,
        /// <summary>
        /// The members run 1 to 17 in previous, current and next period groups for day, week and
        /// month, then start and end of year; since the enum is compared and stored as plain
        /// integers, renumbering a member changes what any saved number maps to.
        /// </summary>
        [Utils.EnumDisplayNameAttribute(39292)]
        Yesterday = 1,
        [Utils.EnumDisplayNameAttribute(39293)]
        Today = 2,
        [Utils.EnumDisplayNameAttribute(39294)]
        Tomorrow = 3,
        [Utils.EnumDisplayNameAttribute(39295)]
        StartOfLastWeek = 4,
        [Utils.EnumDisplayNameAttribute(39296)]
        EndOfLastWeek = 5,
        [Utils.EnumDisplayNameAttribute(39297)]
        StartOfWeek = 6,
        [Utils.EnumDisplayNameAttribute(39298)]
        EndOfWeek = 7,
        [Utils.EnumDisplayNameAttribute(39299)]
        StartOfNextWeek = 8,
        [Utils.EnumDisplayNameAttribute(39300)]
        EndOfNextWeek = 9,
        [Utils.EnumDisplayNameAttribute(39301)]
        StartOfLastMonth = 10,
        [Utils.EnumDisplayNameAttribute(39302)]
        EndOfLastMonth = 11,
        [Utils.EnumDisplayNameAttribute(39303)]
        StartOfMonth = 12,
        [Utils.EnumDisplayNameAttribute(39304)]
        EndOfMonth = 13,
        [Utils.EnumDisplayNameAttribute(39305)]
        StartOfNextMonth = 14,
        [Utils.EnumDisplayNameAttribute(39306)]
        EndOfNextMonth = 15,
        [Utils.EnumDisplayNameAttribute(39307)]
        StartOfYear = 16,
        [Utils.EnumDisplayNameAttribute(39308)]
        EndOfYear = 17,
    }
}
