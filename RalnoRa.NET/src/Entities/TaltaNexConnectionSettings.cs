namespace RalnoRa.Entities
{
    /// <summary>
    /// Connection settings of the TaltaNex service.
    /// </summary>
    public class TaltaNexConnectionSettings
    {
    }
}
