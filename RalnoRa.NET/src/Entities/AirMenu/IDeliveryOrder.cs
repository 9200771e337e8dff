namespace RalnoRa.Entities.AirMenu
{
    /// <summary>
    /// An order that came from an online ordering platform and is processed or billed here.
    /// </summary>
    public interface IDeliveryOrder
    {
    }
}
