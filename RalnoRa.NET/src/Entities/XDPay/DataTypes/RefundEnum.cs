/*
 * Refund outcomes, running from NoPayment at zero to Success at 3.
 */
namespace RalnoRa.Entities.XDPay.DataTypes {
    public enum RefundEnum {
        NoPayment = 0,
        NoBusiness = 1,
        ErrorDuringRefund = 2,
        Success = 3
    }
}
