namespace RalnoRa.Entities
{
    /// <summary>
    /// The numbers an item keeps as its ItemType (ItemBE.ItemType), those of RalnoRa.Utils.ItemType.
    /// </summary>
    public static class ItemBase
    {
        public enum SaleType
        {
            Menu = 4
        }
    }
}
