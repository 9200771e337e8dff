/*
 * Two delivery-report options, each labelled through a numeric EnumDisplayName key.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities.SMS
{
    public enum SmsDeliveryReport
    {
        [EnumDisplayName(38002)]
        Ignore = 0,

        [EnumDisplayName(38003)]
        Balance = 1
    }
}
