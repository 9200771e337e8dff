/*
 * SMS states are numbered from one, so the default value zero matches no named member.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities.SMS
{
    /// <summary>
    /// Lets TypeDescriptor-based code convert values through EnumTypeConverter.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum SmsStatus
    {
        [EnumDisplayName(38166)]
        Pending = 1,

        [EnumDisplayName(38167)]
        Sent = 2,

        [EnumDisplayName(38168)]
        Error = 3
    }
}
