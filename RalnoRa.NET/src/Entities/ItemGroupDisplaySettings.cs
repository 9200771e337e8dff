namespace RalnoRa.Entities
{
    /// <summary>
    /// How item families are shown on the sales screens.
    /// </summary>
    public class ItemGroupDisplaySettings
    {
    }
}
