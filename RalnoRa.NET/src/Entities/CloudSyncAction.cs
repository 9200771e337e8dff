/*
 * None at 0, then Create, Update and Delete numbered 1 to 3 implicitly.
 */
namespace RalnoRa.Entities
{
    public enum CloudSyncAction
    {
        None,
        Create,
        Update,
        Delete
    }
}
