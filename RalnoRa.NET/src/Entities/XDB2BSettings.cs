namespace RalnoRa.Entities
{
    /// <summary>
    /// Settings of the B2B link.
    /// </summary>
    public class XDB2BSettings
    {
    }
}
