namespace RalnoRa.Entities
{
    /// <summary>
    /// An external connection of a given extender type; it is stored and read as its connection
    /// configuration.
    /// </summary>
    public class ExtenderTypeBE : ExternalConnectionConfig
    {
    }
}
