/*
 * Two movement kinds; Normal is 0 and so the default value.
 */
namespace RalnoRa.Utils
{
    public enum AccountMovementType
    {
        Normal = 0,
        Surplus = 1
    }
}
