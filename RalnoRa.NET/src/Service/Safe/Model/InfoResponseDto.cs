namespace RalnoRa.Service.Safe.Model
{
    /// <summary>
    /// The reply of the Info call (what the service is). Nothing in the program reads or fills its fields yet.
    /// </summary>
    public class InfoResponseDto
    {
    }
}
