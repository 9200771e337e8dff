/*
 * Dialog results; values 3 to 5 are skipped, so Yes is 6 and No is 7.
 */
namespace RalnoRa.Framework
{
    public enum MessageResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }
}
