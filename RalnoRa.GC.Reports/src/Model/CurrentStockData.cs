/*
 * Holds one row of a current-stock listing: an item's key, description and group, its stock
 * quantities and amounts, plus order, consignment and cost-price values flagged for advanced
 * review. Setting KeyId resolves the matching ItemBE from the global item dictionary, which the
 * read-only Item property then exposes.
 */
namespace RalnoRa.GC.Reports.Model
{
    using System;
    using RalnoRa.Utils;
    using RalnoRa.Entities;

    [ClassTranslation(31524)]
    public class CurrentStockData : ItemAttributesHolder
    {
        private string _keyid;
        private ItemBE _item;

        /// <summary>
        /// KeyId is shown as a link to the ItemBE entity and sorted by its plain string value.
        /// </summary>
        [EntityLinkCellTemplateAttribute(typeof(ItemBE))]
        [EntityType(typeof(ItemBE), nameof(ItemBE.KeyId))]
        [DisplayNameLocalized(35197)]
        [ColumnWidth(280)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.ByPrimitive)]
        public string KeyId
        {
            get { return this._keyid; }
            // This setter is the only place Item changes. A blank or unknown key clears Item, so
            // setting "" after a valid key leaves Item null instead of pointing to the old item.
            set
            {
                this._keyid = value;
                // The lookup happens at assignment time, so an item added to GlobalDictionaryItems
                // afterwards is picked up only when KeyId is set again.
                if (!String.IsNullOrWhiteSpace(this._keyid) && GlobalVars.GlobalDictionaryItems.ContainsKey(this._keyid))
                {
                    this._item = GlobalVars.GlobalDictionaryItems[this._keyid];
                }
                else
                {
                    this._item = null;
                }
            }
        }

        [DisplayNameLocalized(35198)]
        [ColumnWidth(350)]
        public string Description { get; set; }

        /// <summary>
        /// GroupId and GroupDescription are set independently; nothing here derives either of them
        /// from Item.
        /// </summary>
        [DisplayNameLocalized(35199)]
        [EntityType(typeof(ItemGroupBE), "GroupId")]
        public int GroupId { get; set; }

        [DisplayNameLocalized(35200)]
        [ColumnWidth(200)]
        public string GroupDescription { get; set; }

        [DisplayNameLocalized(35201)]
        [QuantityCellTemplate]
        public Decimal CurrentStock { get; set; }

        [DisplayNameLocalized(35202)]
        [QuantityCellTemplate]
        public decimal Restore { get; set; }

        [DisplayNameLocalized(34930)]
        [QuantityCellTemplate]
        public decimal Minimum { get; set; }

        [DisplayNameLocalized(35203)]
        [AmountCellTemplate]
        public decimal Cost { get; set; }

        [DisplayNameLocalized(40228)]
        [AmountCellTemplate]
        public decimal Inventory { get; set; }

        /// <summary>
        /// Item has no setter and is flagged for advanced details.
        /// </summary>
        [DisplayNameLocalized(30129)]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedDetails)]
        public ItemBE Item
        {
            get
            {
                return this._item;
            }
        }

        /// <summary>
        /// The quantities and prices from here on carry the AdvancedReviewOnly flag.
        /// </summary>
        [DisplayNameLocalized(40229)]
        [QuantityCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedReviewOnly)]
        public Decimal CustomerOrderQuantity { get; set; }

        [DisplayNameLocalized(40230)]
        [QuantityCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedReviewOnly)]
        public Decimal CustomerConsignmentQuantity { get; set; }

        [DisplayNameLocalized(40231)]
        [QuantityCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedReviewOnly)]
        public Decimal SupplierOrderQuantity { get; set; }

        [DisplayNameLocalized(40232)]
        [QuantityCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedReviewOnly)]
        public Decimal SupplierConsignmentQuantity { get; set; }

        [DisplayNameLocalized(40233)]
        [AmountCellTemplate(true)]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedReviewOnly)]
        public decimal LastCostPrice { get; set; }

        [DisplayNameLocalized(40234)]
        [AmountCellTemplate(true)]
        [BrowsableFlags(BrowsableFlagTypes.AdvancedReviewOnly)]
        public decimal AverageCostPrice { get; set; }
    }
}
