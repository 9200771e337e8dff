/*
 * Entity actions carried by IProvider.Notify and ISubscriber.Update, numbered from one.
 */
namespace RalnoRa.Framework
{
    public enum NotifyingAction
    {
        Create = 1,
        Update = 2,
        Delete = 3,
        Reload = 4
    }
}
