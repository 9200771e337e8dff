/*
 * Holds one row of an item traceability report, where each property is a grid column and its
 * attributes set the header text, width and cell rendering. Most values are plain settable
 * properties filled by whoever builds the row. DocumentInfo and ItemDescription are worked out on
 * each read from other properties and from the global item dictionary. Clone gives a copy of a
 * row.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	[ClassTranslation(39629)]
	public class ItemTraceabilityData
	{
		/// <summary>
		/// Hidden from the grid; this, SerieId and Number only feed DocumentInfo, which is what the
		/// grid shows for the document.
		/// </summary>
		[Browsable(false)]
		[DisplayNameLocalized(32193)]
		[ColumnWidth(150)]
		[DocumentTypesCellTemplate]
		public int DocumentTypeId { get; set; }

		[Browsable(false)]
		[DisplayNameLocalized(32192)]
		[ColumnWidth(150)]
		[DocumentSeriesCellTemplate]
		public int SerieId { get; set; }

		[Browsable(false)]
		[DisplayNameLocalized(32184)]
		[ColumnWidth(100)]
		public int Number { get; set; }

		[DisplayNameLocalized(32204)]
		[ColumnWidth(150)]
		[EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
		public string DocumentInfo {
			// Builds a new DocumentIdentifier from type, series and number on every read, so all
			// three must be set before the grid reads this column; the link itself navigates by
			// DocumentGuid.
			get {
				DocumentIdentifier identifier = new DocumentIdentifier(DocumentTypeId, SerieId, Number);
				return identifier.StringIdentifier;
			}
		}

		[Browsable(false)]
		public Guid DocumentGuid { get; set; }

		[DisplayNameLocalized(39596)]
		[EntityType(typeof(ItemBE), "ItemKeyId", true)]
		[EntityLinkCellTemplate(typeof(ItemBE))]
		public string ItemKeyId { get; set; }

		[DisplayNameLocalized(70)]
		[ColumnWidth(200)]
		public string ItemDescription {
			get {
				// Looks ItemKeyId up in the shared item dictionary at read time; an item missing
				// from the dictionary shows an empty description instead of failing.
				if (GlobalVars.GlobalDictionaryItems.ContainsKey(this.ItemKeyId)) {
					return GlobalVars.GlobalDictionaryItems[this.ItemKeyId].Description;
				} else {
					return "";
				}
			}
		}

		[DisplayNameLocalized(39598)]
		public string AttributeHolder { get; set; }

		[DisplayNameLocalized(39597)]
		public string BatchKeyId { get; set; }

		[DisplayNameLocalized(39599)]
		public string BatchType { get; set; }

		[DisplayNameLocalized(32185)]
		[ColumnWidth(130)]
		[DateCellTemplate(true)]
		public DateTime StockDate { get; set; }

		[DisplayNameLocalized(37147)]
		[EnumCellTemplate(typeof(StockBehaviour))]
		[ColumnWidth(150)]
		public StockBehaviour StockBehaviour { get; set; }

		[DisplayNameLocalized(32189)]
		[EnumCellTemplate(typeof(StockFlow))]
		[ColumnWidth(150)]
		public StockFlow StockFlow { get; set; }

		[DisplayNameLocalized(39603)]
		[QuantityCellTemplate(EDocumentType.Stock)]
		public decimal AvailableQuantity { get; set; }

		[DisplayNameLocalized(32119)]
		[QuantityCellTemplate(EDocumentType.Stock)]
		public decimal CustomerConsignmentQuantity { get; set; }

		[DisplayNameLocalized(32121)]
		[QuantityCellTemplate(EDocumentType.Stock)]
		public decimal SupplierConsignmentQuantity { get; set; }

		/// <summary>
		/// Kept hidden; the WarehouseDescription link uses this id to open the warehouse.
		/// </summary>
		[BrowsableFlags(BrowsableFlagTypes.Hidden)]
		public int WarehouseId { get; set; }

		[DisplayNameLocalized(32191)]
		[EntityLinkCellTemplate(typeof(WarehouseBE), "WarehouseId")]
		public string WarehouseDescription { get; set; }

		/// <summary>
		/// Both entity columns pass EntityKeyId to their sensitive-data templates, so the key and
		/// the name are handled per entity, not per column.
		/// </summary>
		[DisplayNameLocalized(32198)]
		[ColumnWidth(100)]
		[EntityLinkCellTemplate(typeof(Entity), "EntityKeyId")]
		[SensitiveDataCellTemplate(typeof(Entity), "KeyId", "EntityKeyId")]
		public string EntityKeyId { get; set; }

		[DisplayNameLocalized(32199)]
		[ColumnWidth(200)]
		[SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
		public string EntityName { get; set; }

		[DisplayNameLocalized(32200)]
		[ColumnWidth(100)]
		public int Terminal { get; set; }

		public ItemTraceabilityData Clone()
		{
			// A shallow copy is enough to get an independent row, because every property is a
			// value type or an immutable string.
			return (ItemTraceabilityData)this.MemberwiseClone();
		}
	}
}
