/*
 * Starts at 1, so the default 0 matches no member.
 */
namespace RalnoRa.Utils
{
    public enum BankAccountType
    {
        Account = 1,
        Entity = 2
    }
}
