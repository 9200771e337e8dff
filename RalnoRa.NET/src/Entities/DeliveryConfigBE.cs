namespace RalnoRa.Entities
{
    /// <summary>
    /// Settings of the delivery service.
    /// </summary>
    public class DeliveryConfigBE
    {
    }
}
