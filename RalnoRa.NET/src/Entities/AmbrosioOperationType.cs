/*
 * Explicit values skip 2: Accept is 0, Reject 1, Discard 3.
 */
namespace RalnoRa.Entities
{
    public enum AmbrosioOperationType
    {
        Accept = 0,
        Reject = 1,
        Discard = 3,
    }
}
