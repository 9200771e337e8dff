/*
 * Only LIVRE has a display name; EAN_8 is 64 and EAN_13 is 128.
 */
using RalnoRa.Resources;

namespace RalnoRa.Utils
{
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum BarCodeFormat
    {
        [EnumDisplayName(31968)]
        LIVRE = 0,
        EAN_8 = 64,
        EAN_13 = 128
    }
}
