namespace RalnoRa.Entities
{
    /// <summary>
    /// How a sale below cost price of an item is checked (Items.BlockSalesBelowCostPrice, stored
    /// as its number; 0 is the column's default).
    /// </summary>
    public enum VerifySalePrice
    {
    }
}
