using System;
using System.ComponentModel;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Stock of one item batch in one warehouse, as the batch stock maps list it. Columns follow
    /// ItemIssueStock and the batch report rows; the entry and exit dates have no phrase id in the
    /// code and are captioned by name.
    /// </summary>
    public class ItemBatchStock : ExtendableObject
    {
        [Browsable(false)]
        public Guid BatchGuid { get; set; }

        [DisplayNameLocalized(39596)]
        [EntityType(typeof(ItemBE), "ItemKeyId", true)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        public string ItemKeyId { get; set; }

        /// <summary>
        /// Read from the shared item dictionary; empty for an item that is not loaded there.
        /// </summary>
        [DisplayNameLocalized(70)]
        [ColumnWidth(200)]
        public string ItemDescription
        {
            get
            {
                ItemBE itemBE;
                if (ItemKeyId != null && GlobalVars.GlobalDictionaryItems.TryGetValue(ItemKeyId, out itemBE))
                {
                    return itemBE.Description;
                }

                return "";
            }
        }

        [DisplayNameLocalized(39597)]
        public string BatchKeyId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public string AttributeCode { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int WarehouseId { get; set; }

        [DisplayNameLocalized(39602)]
        public string WarehouseDescription { get; set; }

        [DisplayNameLocalized(39603)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal AvailableQuantity { get; set; }

        [DisplayNameLocalized(32119)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        [ColumnWidth(200)]
        public decimal CustomerConsignmentQuantity { get; set; }

        [DisplayNameLocalized(32121)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        [ColumnWidth(200)]
        public decimal SupplierConsignmentQuantity { get; set; }

        [DisplayNameLocalized(39601)]
        [ColumnWidth(120)]
        [DateCellTemplate(true)]
        public DateTime ProductionDate { get; set; }

        [DisplayNameLocalized(39600)]
        [ColumnWidth(120)]
        [DateCellTemplate(false)]
        public DateTime ExpirationDate { get; set; }

        [DisplayNameLocalized("FirstEntryDate")]
        [ColumnWidth(120)]
        [DateCellTemplate(true)]
        public DateTime FirstEntryDate { get; set; }

        [DisplayNameLocalized("LastEntryDate")]
        [ColumnWidth(120)]
        [DateCellTemplate(true)]
        public DateTime LastEntryDate { get; set; }

        [DisplayNameLocalized("LastExitDate")]
        [ColumnWidth(120)]
        [DateCellTemplate(true)]
        public DateTime LastExitDate { get; set; }
    }
}
