namespace RalnoRa.Service.Safe.Model
{
    /// <summary>
    /// The request body to sign a document hash. Nothing in the program reads or fills its fields yet.
    /// </summary>
    public class SignHashRequestDto
    {
    }
}
