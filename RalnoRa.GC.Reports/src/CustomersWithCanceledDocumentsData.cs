/*
 * Plain data row describing a customer by key, name, VAT number and salesman, followed by six
 * decimal amount columns. The attributes on each property give the grid its localized header,
 * column width and cell template.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports
{
	[ClassTranslation(37818)]
	public class CustomersWithCanceledDocumentsData
	{
		/// <summary>
		/// Keys sort numerically in the grid. The sensitive-data templates of other columns find
		/// the entity through this property's name.
		/// </summary>
		[EntityType(typeof(Entity), "EntityKeyId", true)]
		[EntityLinkCellTemplate(typeof(Entity))]
		[ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Numeric)]
		[DisplayNameLocalized(35016, null)]
		[ColumnWidth(100)]
		public string EntityKeyId { get; set; }

		[DisplayNameLocalized(37402)]
		[ColumnWidth(250)]
		[SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
		public string EntityName { get; set; }

		[DisplayNameLocalized(35165, null)]
		[ColumnWidth(100)]
		[SensitiveDataCellTemplate(typeof(Entity), "Vat", "EntityKeyId")]
		public string Vat { get; set; }

		/// <summary>
		/// Stores the salesman as an int linked to UserBE, while its sensitive-data template reads
		/// the Entity's SalesMan field.
		/// </summary>
		[EntityType(typeof(UserBE), "EntitySalesMan", true)]
		[EntityLinkCellTemplate(typeof(UserBE))]
		[DisplayNameLocalized(37401)]
		[ColumnWidth(100)]
		[SensitiveDataCellTemplate(typeof(Entity), "SalesMan", "EntityKeyId")]
		public int EntitySalesMan { get; set; }

		[DisplayNameLocalized(35250)]
		[ColumnWidth(100)]
		[SensitiveDataCellTemplate(typeof(Entity), "SalesMan", "EntityKeyId")]
		public string EntitySalesManName { get; set; }

		/// <summary>
		/// All six amount columns share the same width and amount template. Each holds its own
		/// value, and no total is computed here.
		/// </summary>
		[DisplayNameLocalized(36465)]
		[ColumnWidth(100)]
		[AmountCellTemplate]
		public decimal Balance { get; set; }

		[DisplayNameLocalized(36466)]
		[ColumnWidth(100)]
		[AmountCellTemplate]
		public decimal Unexpired { get; set; }

		[DisplayNameLocalized(36463)]
		[ColumnWidth(100)]
		[AmountCellTemplate]
		public decimal Period1 { get; set; }

		[DisplayNameLocalized(36461)]
		[ColumnWidth(100)]
		[AmountCellTemplate]
		public decimal Period2 { get; set; }

		[DisplayNameLocalized(36462)]
		[ColumnWidth(100)]
		[AmountCellTemplate]
		public decimal Period3 { get; set; }

		[DisplayNameLocalized(36464)]
		[ColumnWidth(100)]
		[AmountCellTemplate]
		public decimal Period4 { get; set; }
	}
}
