namespace RalnoRa.Entities
{
    using RalnoRa.Utils;

    /// <summary>
    /// Item type numbers (ItemBE.ItemType, an int) under the names the report library compares
    /// them by; the numbers are those of RalnoRa.Utils.ItemType.
    /// </summary>
    public static class ItemTypeEnum
    {
        public const int ItemContract = (int)ItemType.Contract;
    }
}
