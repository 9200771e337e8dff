/*
 * Defines a report row type whose properties each carry a localized caption, column width or cell
 * template; the values marked HideTree support links and lookups. The DocTypeHolder link template
 * names DocumentTypeId, SerieId and DocNumber by string, so those strings must stay in step with
 * the property names.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
	[ClassTranslation(38342)]
	public class PurchasePendingReportData
	{
		[DisplayNameLocalized(35213)]
		[BrowsableFlags(BrowsableFlagTypes.HideTree)]
		public int Id { get; set; }

		[DisplayNameLocalized(35268)]
		[ColumnWidth(120)]
		[EntityLinkCellTemplate("DocumentTypeId", DocTypeField.Description, "SerieId", "DocNumber")]
		public string DocTypeHolder { get; set; }

		[DisplayNameLocalized(35003)]
		[ColumnWidth(80)]
		[EntityLinkCellTemplate(typeof(XConfigDocumentsSeriesBE))]
		public int SerieId { get; set; }

		[DisplayNameLocalized(35002)]
		[ColumnWidth(80)]
		public int DocNumber { get; set; }

		[DisplayNameLocalized(35000)]
		[ColumnWidth(80)]
		public string TypeKeyId { get; set; }

		[DisplayNameLocalized(35009)]
		[ColumnWidth(120)]
		public DateTime CreationDate { get; set; }

		/// <summary>
		/// The EntityType attribute names this property by string, and the sensitive-data template
		/// names the Entity property by string.
		/// </summary>
		[DisplayNameLocalized(31913)]
		[EntityType(typeof(Entity), "EntityKeyId", true)]
		[EntityLinkCellTemplate(typeof(Entity))]
		[ColumnWidth(120)]
		[ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Alphabetic)]
		[SensitiveDataCellTemplate(typeof(Entity), "KeyId", "Entity")]
		public string EntityKeyId { get; set; }

		[DisplayNameLocalized(31914)]
		[ColumnWidth(150)]
		public string EntityDescription { get; set; }

		[DisplayNameLocalized(35222)]
		[AmountCellTemplate]
		[ColumnWidth(120)]
		public decimal Total { get; set; }

		[BrowsableFlags(BrowsableFlagTypes.HideTree)]
		public int DocumentTypeId { get; set; }

		[BrowsableFlags(BrowsableFlagTypes.HideTree)]
		public Entity Entity { get; set; }

		/// <summary>
		/// Derived from Entity and never stored; it returns 0 whenever Entity is null.
		/// </summary>
		[BrowsableFlags(BrowsableFlagTypes.HideTree)]
		public int EntityType
		{
			get
			{
				if (Entity != null)
				{
					return Entity.EntityType;
				}

				return 0;
			}
		}

		[DisplayNameLocalized(35042)]
		[CurrencyNameCellTemplate]
		[BrowsableFlags(BrowsableFlagTypes.HideTree)]
		public int CurrencyId { get; set; }

		[BrowsableFlags(BrowsableFlagTypes.HideTree)]
		public XConfigDocumentsTypesBE TypeEntity { get; set; }

		[BrowsableFlags(BrowsableFlagTypes.HideTree)]
		public Guid Guid { get; set; }

		[DisplayNameLocalized(30156)]
		public bool Closed { get; set; }
	}
}
