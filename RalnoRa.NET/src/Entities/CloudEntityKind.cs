/*
 * Implicit values start at 0 with None; inserting a member shifts every later value.
 */
namespace RalnoRa.Entities
{
    public enum CloudEntityKind
    {
        None,
        Item,
        ItemGroup,
        Entity,
        PriceTable,
        Dashboard,
        Widget,
        User,
    }
}
