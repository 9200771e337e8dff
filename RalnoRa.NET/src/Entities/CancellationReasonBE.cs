namespace RalnoRa.Entities
{
    /// <summary>
    /// A reason a document or line may be cancelled for.
    /// </summary>
    public class CancellationReasonBE
    {
    }
}
