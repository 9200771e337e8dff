/*
 * Five board states with explicit values 0 to 4, each given a numeric display name argument;
 * NeverOpened is the default.
 */
using RalnoRa.Resources;

namespace RalnoRa.Utils
{
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum BoardStatus
    {
        [EnumDisplayName(30144)]
        NeverOpened = 0,
        [EnumDisplayName(30145)]
        WithMovement = 1,
        [EnumDisplayName(30146)]
        Closed = 2,
        [EnumDisplayName(30147)]
        SubTotal = 3,
        [EnumDisplayName(30148)]
        Activated = 4
    }
}
