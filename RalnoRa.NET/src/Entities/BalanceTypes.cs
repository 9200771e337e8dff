/*
 * Values are explicit: debit is 1 and credit is 2, despite declaration order.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public enum BalanceTypes
    {
        none=0,
        credit=2,
        debit=1
    }
}
