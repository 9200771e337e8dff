namespace RalnoRa.Entities.AirMenu
{
    /// <summary>
    /// A complement chosen for an item of an order.
    /// </summary>
    public class AmComplementItem : AmRelationItemBase
    {
    }
}
