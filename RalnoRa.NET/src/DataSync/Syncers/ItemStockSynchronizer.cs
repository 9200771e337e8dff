using RalnoRa.Entities;

namespace RalnoRa.DataSync.Syncers
{
    /// <summary>
    /// Stock operations made on another terminal: the stock is in the database, so the open stock
    /// lists reload.
    /// </summary>
    public class ItemStockSynchronizer : StoredEntitySynchronizer<StockOperation>
    {
    }
}
