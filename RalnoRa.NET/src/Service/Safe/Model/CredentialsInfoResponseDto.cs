namespace RalnoRa.Service.Safe.Model
{
    /// <summary>
    /// The reply with the information of a signing credential. Nothing in the program reads or fills its fields yet.
    /// </summary>
    public class CredentialsInfoResponseDto
    {
    }
}
