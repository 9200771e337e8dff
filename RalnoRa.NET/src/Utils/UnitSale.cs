namespace RalnoRa.Utils
{
    /// <summary>
    /// Units of sale (ItemBE.UnitOfSale, an Id of xconfigitemsunits) that imported items get.
    /// Unit is the first unit of the table.
    /// </summary>
    public enum UnitSale
    {
        Unit = 1
    }
}
