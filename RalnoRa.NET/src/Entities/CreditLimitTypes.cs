/*
 * Explicit values 0 to 4, each with a numeric display-name attribute; the last two combine amount
 * and due-day limits by and or or.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public enum CreditLimitTypes
    {
        [EnumDisplayName(36682)]
        none = 0,

        [EnumDisplayName(36683)]
        Amount = 1,

        [EnumDisplayName(36684)]
        DueDays = 2,

        [EnumDisplayName(36685)]
        AmountAndDueDays = 3,

        [EnumDisplayName(36686)]
        AmountOrDueDays = 4
    }
}
