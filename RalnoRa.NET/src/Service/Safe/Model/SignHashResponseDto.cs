namespace RalnoRa.Service.Safe.Model
{
    /// <summary>
    /// The reply with the signed hash. Nothing in the program reads or fills its fields yet.
    /// </summary>
    public class SignHashResponseDto
    {
    }
}
