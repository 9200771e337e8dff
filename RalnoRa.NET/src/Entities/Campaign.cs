namespace RalnoRa.Entities
{
    /// <summary>
    /// A sales campaign (promotions are campaigns).
    /// </summary>
    public class Campaign : ExtendableObject
    {
    }
}
