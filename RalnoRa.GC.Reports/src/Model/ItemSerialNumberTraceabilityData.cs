/*
 * Describes one row of the item serial number traceability grid. Each property is a column:
 * DisplayNameLocalized gives its caption as a phrase id, and the width and cell-template
 * attributes shape how it is shown. Document type, series and number are hidden and only feed the
 * computed DocumentInfo, whose link opens the document through DocumentGuid. WarehouseId and
 * EntityKeyId likewise key the links and sensitive-data cells of the warehouse and entity columns.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
	/// <summary>
	/// One stock movement of an item serial number, identified by document type, series and number.
	/// Columns follow ItemTraceabilityData; the three identifiers and the serial number type take
	/// the captions of the report's parameters of the same name.
	/// </summary>
	[ClassTranslation(39624)]
	public class ItemSerialNumberTraceabilityData
	{
		/// <summary>
		/// These three id columns are hidden, but each row must still have them set, because
		/// DocumentInfo reads them on every get.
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

		/// <summary>
		/// DocumentInfo is read-only and rebuilt on each read from the three hidden ids, so it
		/// always matches them. Its link names DocumentGuid, so that property, not this text, picks
		/// the document.
		/// </summary>
		[DisplayNameLocalized(32204)]
		[ColumnWidth(150)]
		[EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
		public string DocumentInfo {
			get {
				DocumentIdentifier identifier = new DocumentIdentifier(DocumentTypeId, SerieId, Number);
				return identifier.StringIdentifier;
			}
		}

		/// <summary>
		/// DocumentGuid is not shown; the DocumentInfo link reads it to reach the
		/// ItemTransactionDocument.
		/// </summary>
		[Browsable(false)]
		public Guid DocumentGuid { get; set; }

		[DisplayNameLocalized(39596)]
		[EntityType(typeof(ItemBE), "ItemKeyId", true)]
		[EntityLinkCellTemplate(typeof(ItemBE))]
		public string ItemKeyId { get; set; }

		[DisplayNameLocalized(70)]
		[ColumnWidth(200)]
		public string ItemDescription { get; set; }

		[DisplayNameLocalized(39598)]
		public string AttributeHolder { get; set; }

		[DisplayNameLocalized(39597)]
		public string BatchKeyId { get; set; }

		[DisplayNameLocalized(39599)]
		public string BatchType { get; set; }

		[DisplayNameLocalized(39622)]
		public string SerialNumberType { get; set; }

		[DisplayNameLocalized(39619)]
		public string Identifier1 { get; set; }

		[DisplayNameLocalized(39620)]
		public string Identifier2 { get; set; }

		[DisplayNameLocalized(39621)]
		public string Identifier3 { get; set; }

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

		/// <summary>
		/// One per serial number row; StockFlow tells the direction.
		/// </summary>
		[DisplayNameLocalized(39603)]
		[QuantityCellTemplate(EDocumentType.Stock)]
		public decimal AvailableQuantity { get; set; }

		/// <summary>
		/// WarehouseId is hidden by its flag; the WarehouseDescription link reads it to reach the
		/// WarehouseBE.
		/// </summary>
		[BrowsableFlags(BrowsableFlagTypes.Hidden)]
		public int WarehouseId { get; set; }

		[DisplayNameLocalized(32191)]
		[EntityLinkCellTemplate(typeof(WarehouseBE), "WarehouseId")]
		public string WarehouseDescription { get; set; }

		/// <summary>
		/// Both templates here key on EntityKeyId: the link, and the sensitive-data cell that reads
		/// KeyId of that Entity. EntityName below uses the same key to read Name.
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
	}
}
