/*
 * Kinds of commission, matched by number; Extensions.ToText gives each a label.
 */
namespace RalnoRa.License
{
    public enum CommissionType
    {
        License = 0,
        XDSMS = 1,
        XDFinance = 2,
        CommissionRefund = 3,
        CommissionReturn = 4,
    }
}
