namespace RalnoRa.Entities
{
    /// <summary>
    /// A queued action as the handheld sends it (PostActionMessage).
    /// </summary>
    public class MobileAction
    {
    }
}
