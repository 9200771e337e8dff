/*
 * Rejected is 0, so an unset value reads as Rejected.
 */
namespace RalnoRa.Utils
{
    public enum CashMachineStatus
    {
        Rejected = 0,
		Accepted = 1,
        Checking = 2,
        NoStartWithZeroValue = 3
    }
}
