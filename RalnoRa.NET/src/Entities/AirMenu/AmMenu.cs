namespace RalnoRa.Entities.AirMenu
{
    /// <summary>
    /// A menu of an order; its children are the items it is made of.
    /// </summary>
    public class AmMenu : AmRelationItemBase
    {
    }
}
