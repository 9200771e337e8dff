/*
 * Implicitly numbered: None 0, UnsupportedMessage 1, Unknown 2.
 */
namespace RalnoRa.Entities
{
    public enum CloudSyncErrorKind
    {
        None,
        UnsupportedMessage,
        Unknown
    }
}
