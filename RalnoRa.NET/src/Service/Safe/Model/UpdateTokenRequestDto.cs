namespace RalnoRa.Service.Safe.Model
{
    /// <summary>
    /// The request body to renew the account's access token. Nothing in the program reads or fills its fields yet.
    /// </summary>
    public class UpdateTokenRequestDto
    {
    }
}
