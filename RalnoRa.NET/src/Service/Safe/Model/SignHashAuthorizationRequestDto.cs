namespace RalnoRa.Service.Safe.Model
{
    /// <summary>
    /// The request body to authorise the signing of a hash. Nothing in the program reads or fills its fields yet.
    /// </summary>
    public class SignHashAuthorizationRequestDto
    {
    }
}
