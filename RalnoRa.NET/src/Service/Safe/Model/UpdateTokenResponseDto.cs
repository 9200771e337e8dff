namespace RalnoRa.Service.Safe.Model
{
    /// <summary>
    /// The reply to a token renewal. Nothing in the program reads or fills its fields yet.
    /// </summary>
    public class UpdateTokenResponseDto
    {
    }
}
