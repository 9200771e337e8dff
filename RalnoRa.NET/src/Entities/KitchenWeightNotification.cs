namespace RalnoRa.Entities
{
    /// <summary>
    /// A kitchen weighing request sent between terminals.
    /// </summary>
    public class KitchenWeightNotification
    {
    }
}
