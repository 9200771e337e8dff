/*
 * Six implicit values, Timeout at 0 through CancelledByUs at 5, so declaration order sets each
 * number.
 */
namespace RalnoRa.Business.SIBS
{
    public enum EnumSIBSTransactionStatus
    {
        Timeout,
        Success,
        Declined,
        ErrorUnspecified,
        ErrorInvalidData,
        CancelledByUs
    }
}
