/*
 * Describes one row of the item-issue traceability report; each property is a grid column, and its
 * attributes set the localized caption, width, cell template and visibility. Most values are plain
 * settable properties filled by the report, while DocumentInfo and ItemDescription are worked out
 * on read from the document type, series and number and from the global item cache.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;
using static RalnoRa.Utils.BrowsableFlagsAttribute;

namespace RalnoRa.GC.Reports.Reports
{
    [RalnoRa.Utils.ClassTranslation(46621)]
    public class ItemIssueTraceabilityData
    {
        /// <summary>
        /// The type, series and number are hidden and shown together through DocumentInfo.
        /// </summary>
        [Browsable(false)]
        [RalnoRa.Utils.DisplayNameLocalized(32193)]
        [RalnoRa.Utils.ColumnWidth(150)]
        [RalnoRa.Utils.DocumentTypesCellTemplate]
        public int DocumentTypeId { get; set; }

        [Browsable(false)]
        [RalnoRa.Utils.DisplayNameLocalized(32192)]
        [RalnoRa.Utils.ColumnWidth(150)]
        [RalnoRa.Utils.DocumentSeriesCellTemplate]
        public int SerieId { get; set; }

        [Browsable(false)]
        [RalnoRa.Utils.DisplayNameLocalized(32184)]
        [RalnoRa.Utils.ColumnWidth(100)]
        public int Number { get; set; }

        /// <summary>
        /// The link template opens the document named by DocumentGuid, while the cell text comes
        /// from the three hidden ids.
        /// </summary>
        [RalnoRa.Utils.DisplayNameLocalized(32204)]
        [RalnoRa.Utils.ColumnWidth(150)]
        [RalnoRa.Utils.EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        public string? DocumentInfo
        {
            get
            {
                // Built anew on every read, so changes to DocumentTypeId, SerieId or Number show
                // up at once.
                RalnoRa.Entities.DocumentIdentifier identifier = new RalnoRa.Entities.DocumentIdentifier(DocumentTypeId, SerieId, Number);
                return identifier.StringIdentifier;
            }
        }

        [Browsable(false)]
        public Guid DocumentGuid { get; set; }

        /// <summary>
        /// Links to the item named by this key; ItemDescription reads the same key from the cache.
        /// </summary>
        [RalnoRa.Utils.DisplayNameLocalized(39596)]
        [RalnoRa.Utils.EntityType(typeof(ItemBE), "ItemKeyId", true)]
        [RalnoRa.Utils.EntityLinkCellTemplate(typeof(ItemBE), null)]
        public string? ItemKeyId { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(70)]
        [RalnoRa.Utils.ColumnWidth(200)]
        public string? ItemDescription
        {
            get
            {
                // A key missing from the cache gives an empty description instead of an exception
                // from the indexer.
                if (GlobalVars.GlobalDictionaryItems.ContainsKey(ItemKeyId))
                {
                    return GlobalVars.GlobalDictionaryItems[ItemKeyId].Description;
                }

                return "";
            }
        }

        [RalnoRa.Utils.DisplayNameLocalized(46606)]
        public string? IssueId { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(931)]
        [RalnoRa.Utils.AmountCellTemplate(true)]
        public decimal RetailPrice { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(32185)]
        [RalnoRa.Utils.ColumnWidth(130)]
        [RalnoRa.Utils.DateCellTemplate(true)]
        public DateTime StockDate { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(37147)]
        [RalnoRa.Utils.EnumCellTemplate(typeof(StockBehaviour))]
        [RalnoRa.Utils.ColumnWidth(150)]
        public StockBehaviour StockBehaviour { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(32189)]
        [RalnoRa.Utils.EnumCellTemplate(typeof(StockFlow))]
        [RalnoRa.Utils.ColumnWidth(150)]
        public StockFlow StockFlow { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(39603)]
        [RalnoRa.Utils.QuantityCellTemplate()]
        public decimal AvailableQuantity { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(32119)]
        [RalnoRa.Utils.QuantityCellTemplate()]
        public decimal CustomerConsignmentQuantity { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(32121)]
        [RalnoRa.Utils.QuantityCellTemplate()]
        public decimal SupplierConsignmentQuantity { get; set; }

        /// <summary>
        /// Visible only in the table view, giving the raw id beside the linked
        /// WarehouseDescription.
        /// </summary>
        [RalnoRa.Utils.BrowsableFlags(BrowsableFlagTypes.Table)]
        public int WarehouseId { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(32191)]
        [RalnoRa.Utils.EntityLinkCellTemplate(typeof(WarehouseBE), "WarehouseId")]
        public string? WarehouseDescription { get; set; }

        /// <summary>
        /// Both entity columns use the sensitive-data template keyed by EntityKeyId, which decides
        /// how the key and the name are shown.
        /// </summary>
        [RalnoRa.Utils.DisplayNameLocalized(32198)]
        [RalnoRa.Utils.ColumnWidth(100)]
        [RalnoRa.Utils.EntityLinkCellTemplate(typeof(Entity), "EntityKeyId")]
        [RalnoRa.Utils.SensitiveDataCellTemplate(typeof(Entity), "KeyId", nameof(EntityKeyId))]
        public string? EntityKeyId { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(32199)]
        [RalnoRa.Utils.ColumnWidth(200)]
        [RalnoRa.Utils.SensitiveDataCellTemplate(typeof(Entity), "Name", nameof(EntityKeyId))]
        public string? EntityName { get; set; }

        [RalnoRa.Utils.DisplayNameLocalized(32200)]
        [RalnoRa.Utils.ColumnWidth(100)]
        public int Terminal { get; set; }
    }
}
