/*
 * XDPay result kinds; None is zero, so an unset value reads as None.
 */
namespace RalnoRa.Entities.XDPay
{
    public enum XDPayMessageKind
    {
        None = 0,
        Failed = 1,
        NoPermission = 2,
        Success = 3,
        TableEmpty = 4,
        TableInUse = 5,
        TableInactive = 6,
        TableValueModified = 7,
    }
}
