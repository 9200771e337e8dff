/*
 * Opening modes 0 to 2; their display name numbers run downward as the values rise.
 */
using RalnoRa.Resources;

namespace RalnoRa.Utils
{
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum CashierControl
    {
        [EnumDisplayName(46126)]
        ManualOpening = 0,
        [EnumDisplayName(46125)]
        RequestOpening = 1,
        [EnumDisplayName(46124)]
        AutomaticOpening = 2,
    }
}
