/*
 * Holds one row of a sales-by-zone report: the zone's identifier and name, its sales, cost and
 * profit totals, and two margins, with attributes setting each column's translated header, width
 * and cell template.
 */
using System;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	[ClassTranslation(35322)]
	public class SalesBySalesZoneData
	{
		/// <summary>
		/// The identifier column uses an entity link template tied to SalesZone.
		/// </summary>
		[DisplayNameLocalized(35323)]
		[ColumnWidth(100)]
		[EntityLinkCellTemplate(typeof(Entities.SalesZone), null)]
		public int SaleZoneId { get; set; }

		[DisplayNameLocalized(35324)]
		[ColumnWidth(250)]
		public string SaleZoneName { get; set; }

		[DisplayNameLocalized(35299)]
		[ColumnWidth(100)]
		[AmountCellTemplate]
		public decimal TotalSales { get; set; }

		[DisplayNameLocalized(35300)]
		[ColumnWidth(100)]
		[AmountCellTemplate]
		public decimal TotalCost { get; set; }

		[DisplayNameLocalized(35301)]
		[ColumnWidth(100)]
		[AmountCellTemplate]
		public decimal TotalProfit { get; set; }

		/// <summary>
		/// Both margins use the percentage cell template and set no column width.
		/// </summary>
		[DisplayNameLocalized(35263)]
		[PercentageCellTemplate]
		public decimal CostMargin { get; set; }

		[DisplayNameLocalized(35264)]
		[PercentageCellTemplate]
		public decimal SalesMargin { get; set; }
	}
}
