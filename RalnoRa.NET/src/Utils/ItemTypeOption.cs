namespace RalnoRa.Utils
{
    /// <summary>
    /// The item kinds an outside catalogue can bring (a unit item or one sold by weight), with the
    /// values ItemBE.ItemType stores for them.
    /// </summary>
    public enum ItemTypeOption
    {
        Item = ItemType.Normal,
        Weight = ItemType.Weight
    }
}
