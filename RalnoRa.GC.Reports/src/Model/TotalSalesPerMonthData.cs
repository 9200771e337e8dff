/*
 * Holds one report row of sales figures for one year and month, with a currency and a terminal.
 * Attributes on each property attach a localized column name and a cell template that sets how the
 * value is shown. DateHolder builds a date from Year and Month.
 */
using System;
using System.Runtime.CompilerServices;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(40523)]
	public class TotalSalesPerMonthData
	{
        [DisplayNameLocalized(10346)]
        public Int32 Year { get; set; }

        [DisplayNameLocalized(31594)]
        public Int32 Month { get; set; }

        [QuantityCellTemplate]
        [DisplayNameLocalized(35147)]
        public decimal Qnt { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(35148)]
        public decimal TotalDiscounts { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(30400)]
        public decimal TotalCredit { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(40617)]
        public decimal TotalDebit { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(35149)]
        public decimal Total { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(35261)]
        public decimal Cost { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(35262)]
        public decimal Profit { get; set; }

        /// <summary>
        /// Both margins are set from outside, not computed here from Cost, Profit or Total.
        /// </summary>
        [PercentageCellTemplate]
        [DisplayNameLocalized(35263)]
        public decimal CostMargin { get; set; }

        [PercentageCellTemplate]
        [DisplayNameLocalized(35264)]
        public decimal SalesMargin { get; set; }

        /// <summary>
        /// The template shows this id as a currency name.
        /// </summary>
        [DisplayNameLocalized(35042)]
        [CurrencyNameCellTemplate]
        [ColumnWidth(60)]
        public int CurrencyId { get; set; }

        /// <summary>
        /// This holds a TerminalBE id, shown as a link to that entity.
        /// </summary>
        [DisplayNameLocalized(35048)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal { get; set; }

        /// <summary>
        /// Rebuilt on each read with the day fixed at 1, so it throws if Month is outside 1 to 12.
        /// A new row, with Month still 0, throws.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.BrowsableOnlyOnCode)]
        [DisplayNameLocalized(41947)]
        public DateTime DateHolder => new DateTime(Year, Month, 1);

    }
}
