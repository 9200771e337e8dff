/*
 * Start is 0, Middle 1 and End 2, so the default value is Start.
 */
namespace RalnoRa.Scales
{
    public enum DibalTicketControl
    {
        Start = 0,
        Middle = 1,
        End = 2
    }
}
