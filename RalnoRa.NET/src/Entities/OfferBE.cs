namespace RalnoRa.Entities
{
    /// <summary>
    /// An offer of the offer system.
    /// </summary>
    public class OfferBE
    {
    }
}
