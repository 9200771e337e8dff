namespace RalnoRa.Entities
{
    /// <summary>
    /// Settings of the AirMenu online ordering link.
    /// </summary>
    public class AirMenuSettings
    {
    }
}
