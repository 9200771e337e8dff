namespace RalnoRa.Entities
{
    /// <summary>
    /// A period with special prices (table HappyHour).
    /// </summary>
    public class HappyHour
    {
    }
}
