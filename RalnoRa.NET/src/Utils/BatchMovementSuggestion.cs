/*
 * Values 1 to 4, with no zero member and no display names.
 */
using RalnoRa.Resources;

namespace RalnoRa.Utils
{
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum BatchMovementSuggestion
    {
        FIFO = 1,
        LIFO = 2,
        FEFO = 3,
        LEFO = 4
        
    }
}
