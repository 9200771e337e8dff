/*
 * Implicit values 0 to 2 in declaration order.
 */
namespace RalnoRa.Utils
{
    public enum AppTaskOption
    {
        ExecuteNow,
        Cancel,
        Reschedule
    }
}
