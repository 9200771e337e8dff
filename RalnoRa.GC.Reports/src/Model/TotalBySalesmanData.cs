/*
 * Describes one row of a sales report grouped by salesman, with one grid column per property. The
 * attributes supply each column's localized header, width and cell template, and they tie UserId
 * to user records through the db.CreationUserId column.
 */
using System;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Entities;

namespace RalnoRa.GC.Reports.Model
{
	[ClassTranslation(31523)]
	public class TotalBySalesmanData
	{
		/// <summary>
		/// The user Id and name are both shown through sensitive-data templates that look up the
		/// user by UserId.
		/// </summary>
		[DisplayNameLocalized(35145)]
		[ColumnWidth(80)]
		[SensitiveDataCellTemplateAttribute(typeof(UserBE), "Id", "UserId")]
		[EntityLinkCellTemplateAttribute(typeof(UserBE))]
		[EntityType(typeof(UserBE), "db.CreationUserId", true)]
		public Int32 UserId
		{
			get;
			set;
		}

		[DisplayNameLocalized(35146)]
		[ColumnWidth(200)]
		[SensitiveDataCellTemplateAttribute(typeof(UserBE), "Name", "UserId")]
		public String UserName
		{
			get;
			set;
		}

		[DisplayNameLocalized(35147)]
		[QuantityCellTemplateAttribute]
		public Decimal Qnt
		{
			get;
			set;
		}

		[DisplayNameLocalized(35148)]
		[AmountCellTemplateAttribute]
		public Decimal TotalDiscounts
		{
			get;
			set;
		}

		[DisplayNameLocalized(30400)]
		[AmountCellTemplateAttribute]
		public Decimal TotalCredit
		{
			get;
			set;
		}

		[DisplayNameLocalized(40617)]
		[AmountCellTemplateAttribute]
		public Decimal TotalDebit
		{
			get;
			set;
		}

		[DisplayNameLocalized(35149)]
		[AmountCellTemplateAttribute]
		public Decimal Total
		{
			get;
			set;
		}

		[DisplayNameLocalized(35261)]
		[AmountCellTemplateAttribute]
		public Decimal Cost
		{
			get;
			set;
		}

		/// <summary>
		/// Amounts use the amount template and the two margins use the percentage template.
		/// </summary>
		[DisplayNameLocalized(35262)]
		[AmountCellTemplateAttribute]
		public Decimal Profit
		{
			get;
			set;
		}

		[DisplayNameLocalized(35263)]
		[PercentageCellTemplateAttribute]
		public Decimal CostMargin
		{
			get;
			set;
		}

		[DisplayNameLocalized(35264)]
		[PercentageCellTemplateAttribute]
		public Decimal SalesMargin
		{
			get;
			set;
		}

		[DisplayNameLocalized(35042)]
		[CurrencyNameCellTemplateAttribute]
		[ColumnWidth(60)]
		public Int32 CurrencyId
		{
			get;
			set;
		}

		/// <summary>
		/// Links to the terminal record by Id.
		/// </summary>
		[DisplayNameLocalized(35048)]
		[ColumnWidth(50)]
		[EntityLinkCellTemplateAttribute(typeof(TerminalBE))]
		public Int32 Terminal
		{
			get;
			set;
		}
	}
}
