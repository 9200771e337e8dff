namespace RalnoRa.Entities
{
    /// <summary>
    /// The body sent to the loyalty service to create a company (QeroCommunication.CreateClient).
    /// </summary>
    public class QeroCreateClient
    {
    }
}
