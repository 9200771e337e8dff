/*
 * Severity values rise in order: Info 0, Warning 1, Critical 2.
 */
namespace RalnoRa.Entities
{
    public enum ChatSeverity
    {
        Info = 0,
        Warning = 1,
        Critical = 2
    }
}
