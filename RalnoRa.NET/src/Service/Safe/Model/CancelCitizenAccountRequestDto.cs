namespace RalnoRa.Service.Safe.Model
{
    /// <summary>
    /// The request body to cancel the citizen's signature account. Nothing in the program reads or fills its fields yet.
    /// </summary>
    public class CancelCitizenAccountRequestDto
    {
    }
}
