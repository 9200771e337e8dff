using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// Row type for the serial number stock report, adding group and item details to the base stock
    /// record.
    /// </summary>
    public class ItemSerialNumberStockData : ItemSerialNumberStock
    {
        /// <summary>
        /// Gets or sets the group id
        /// </summary>
        [DisplayNameLocalized(35199)]
        [EntityType(typeof(ItemGroupBE), nameof(GroupId), true)]
        [BrowsableFlags(BrowsableFlagTypes.GridColumn | BrowsableFlagTypes.List | BrowsableFlagTypes.LogEntity)]
        public int GroupId { get; set; }

        /// <summary>
        /// Gets or sets the group description
        /// </summary>
        [DisplayNameLocalized(35200)]
        [ColumnWidth(200)]
        [BrowsableFlags(BrowsableFlagTypes.GridColumn | BrowsableFlagTypes.List | BrowsableFlagTypes.LogEntity)]
        public string GroupDescription { get; set; }

        /// <summary>
        /// Gets or sets the item
        /// </summary>
        [DisplayNameLocalized(30129)]
        [BrowsableFlags(BrowsableFlagTypes.GridColumn | BrowsableFlagTypes.List | BrowsableFlagTypes.LogEntity)]
        public ItemBE Item { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemSerialNumberStockData"/> class.
        /// </summary>
        public ItemSerialNumberStockData() : base() { }

        /// <summary>
        /// Shallow clone
        /// </summary>
        /// <returns></returns>
        public new ItemSerialNumberStockData Clone()
        {
            return (ItemSerialNumberStockData)MemberwiseClone();
        }
    }
}
