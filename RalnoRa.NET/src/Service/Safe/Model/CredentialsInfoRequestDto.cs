namespace RalnoRa.Service.Safe.Model
{
    /// <summary>
    /// The request body for the information of a signing credential. Nothing in the program reads or fills its fields yet.
    /// </summary>
    public class CredentialsInfoRequestDto
    {
    }
}
