namespace RalnoRa.Entities
{
    /// <summary>
    /// How items are shown on the sales screens.
    /// </summary>
    public class ItemDisplaySettings
    {
    }
}
