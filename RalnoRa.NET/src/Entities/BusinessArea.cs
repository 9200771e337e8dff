/*
 * Explicit values 0 to 2; Standard, at 0, is the default.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public enum BusinessArea
    {
        Standard = 0,
        AutoRepair = 1,
        AutoDealer = 2,
    }

}
