namespace RalnoRa.Service.Safe.Model
{
    /// <summary>
    /// The request body for the list of the account's signing credentials. Nothing in the program reads or fills its fields yet.
    /// </summary>
    public class CredentialsListRequestDto
    {
    }
}
