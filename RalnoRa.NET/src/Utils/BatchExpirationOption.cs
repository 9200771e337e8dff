/*
 * Three expiry choices 0 to 2 with numeric display name arguments; Allow is the default value.
 */
using RalnoRa.Resources;

namespace RalnoRa.Utils
{
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum BatchExpirationOption
    {
        [EnumDisplayName(40246)]
        Allow = 0,
        [EnumDisplayName(40247)]
        AllowWithWarning = 1,
        [EnumDisplayName(40248)]
        NotAllow = 2,
    }
}
