/*
 * Holds one row of a per-item yearly report: the item's code, description and entity, five yearly
 * amounts, the four percentage changes between neighbouring years, and a currency id. The
 * attributes on each property control how the value is shown, with amount or percentage templates,
 * widths and list visibility.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Data;
using System.Xml.Serialization;

namespace RalnoRa.GC.Reports.Reports
{
	/// <summary>
    /// Report Data for Total By Item
	/// </summary>
	[ClassTranslation(39401)] //Vendas por Artigo
	public class TotalYearlyByItemReportData
	{
		#region Private Variables
		private string _itemKeyId;
		private string _itemDescription;

		/// <summary>
		/// Plain stored amounts; Year_n4 and Year_n are the ends of the five-year series.
		/// </summary>
		private decimal _year_n;
		private decimal _year_n1;
		private decimal _year_n2;
		private decimal _year_n3;
		private decimal _year_n4;

		/// <summary>
		/// Nothing in this class derives these changes from the yearly amounts, so whoever fills a
		/// row must also set them; each one is declared between the two years it compares.
		/// </summary>
		private decimal _variation_n4_n3;
		private decimal _variation_n3_n2;
		private decimal _variation_n2_n1;
		private decimal _variation_n1_n;

		/// <summary>
		/// An id rather than an entity; it is shown through a currency-name template and hidden
		/// from the column list by its BrowsableFlags.
		/// </summary>
		private int _currencyId;

		private ItemBE _item;
		#endregion
		#region Public Variables
		[DisplayNameLocalized(39402), EntityType(typeof(ItemBE), "ItemKeyId", true), EntityLinkCellTemplate(typeof(ItemBE)), ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.ByUnboundedExpression)] //Código
		public string ItemKeyId
		{
			get { return _itemKeyId; }
			set { _itemKeyId = value; }
		}

		/// <summary>
		/// A fixed width of 250 suits long descriptions, while the variation columns use 150.
		/// </summary>
		[ColumnWidth(250)]
		[DisplayNameLocalized(39397)] //Descrição do Artigo
		public string ItemDescription
		{
			get { return _itemDescription; }
			set { _itemDescription = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.NotVisibleForecolunList)]
		[DisplayNameLocalized(39403)]	//Artigo (Objeto)
		public ItemBE Item
		{
			get { return _item; }
			set { _item = value; }
		}

		//years

		//n4
		[AmountCellTemplate]
		public decimal Year_n4
		{
			get { return _year_n4; }
			set { _year_n4 = value; }
		}
		//n3
	    [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n4_n3
		{
			get { return _variation_n4_n3; }
			set { _variation_n4_n3 = value; }
		}

		[AmountCellTemplate]
		public decimal Year_n3
		{
			get { return _year_n3; }
			set { _year_n3 = value; }
		}
		//n2

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n3_n2
		{
			get { return _variation_n3_n2; }
			set { _variation_n3_n2 = value; }
		}

		[AmountCellTemplate]
		public decimal Year_n2
		{
			get { return _year_n2; }
			set { _year_n2 = value; }
		}

		//n1

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n2_n1
		{
			get { return _variation_n2_n1; }
			set { _variation_n2_n1 = value; }
		}

		[AmountCellTemplate]
		public decimal Year_n1
		{
			get { return _year_n1; }
			set { _year_n1 = value; }
		}

		//n

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n1_n
		{
			get { return _variation_n1_n; }
			set { _variation_n1_n = value; }
		}

		[AmountCellTemplate]
		public decimal Year_n
		{
			get { return _year_n; }
			set { _year_n = value; }
		}
		

		//Auxiliary
		[DisplayNameLocalized(35042), CurrencyNameCellTemplate, ColumnWidth(60), BrowsableFlags(BrowsableFlagTypes.NotVisibleForecolunList)] //Moeda
		public int CurrencyId
		{
			get { return _currencyId; }
			set { _currencyId = value; }
		}
		#endregion
	}
}
