/*
 * Values start at 1, so the default 0 matches no member; EnumDisplayName takes a number here
 * rather than text.
 */
using RalnoRa.Resources;

namespace RalnoRa.Utils
{
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum AppTaskStatus
    {
        [EnumDisplayName(32859)]
        NotExecuted = 1,
        [EnumDisplayName(32860)]
        Executing = 2,
        [EnumDisplayName(32861)]
        Executed = 3,
    }
}
