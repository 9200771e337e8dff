/*
 * Row type for a totals-per-day report: one date with its quantity, discounts, credits, debits,
 * total, other debits, cost, profit, two margins, currency and terminal. Each property carries a
 * localized column title, and most carry a cell template that marks how the grid shows them: as an
 * amount, quantity, percentage, currency name or terminal link.
 */
using System;
using RalnoRa.Utils;
using RalnoRa.Entities;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31510)] // Totais por Dia
    public class TotalPerDayData
    {
        [DisplayNameLocalized(35103)] // Data
        public DateTime Date { get; set; }

        [DisplayNameLocalized(35147)] // Qtd
        [QuantityCellTemplate]
        public decimal Qnt { get; set; }

        [DisplayNameLocalized(35148)] // Descontos
        [AmountCellTemplate]
        public decimal TotalDiscounts { get; set; }

        [DisplayNameLocalized(30400)] // Créditos
        [AmountCellTemplate]
        public decimal TotalCredit { get; set; }

        [DisplayNameLocalized(40617)] // Débitos
        [AmountCellTemplate]
        public decimal TotalDebit { get; set; }

        [DisplayNameLocalized(35149)] // Total
        [AmountCellTemplate]
        public decimal Total { get; set; }

        [DisplayNameLocalized(46198)] // Outros débitos
        [AmountCellTemplate]
        public decimal OtherDebts { get; set; }

        [DisplayNameLocalized(35261)] // Custo
        [AmountCellTemplate]
        public decimal Cost { get; set; }

        [DisplayNameLocalized(35262)] // Lucro
        [AmountCellTemplate]
        public decimal Profit { get; set; }

        /// <summary>
        /// CostMargin and SalesMargin are plain settable decimals; nothing in this class derives
        /// them from Cost, Profit or Total.
        /// </summary>
        [DisplayNameLocalized(35263)] // Margem Custo
        [PercentageCellTemplate]
        public decimal CostMargin { get; set; }

        [DisplayNameLocalized(35264)] // Margem Venda
        [PercentageCellTemplate]
        public decimal SalesMargin { get; set; }
                
        /// <summary>
        /// Holds an integer currency id, marked to be shown through CurrencyNameCellTemplate in a
        /// column of width 60.
        /// </summary>
        [DisplayNameLocalized(35042)] // Moeda
        [CurrencyNameCellTemplate]
        [ColumnWidth(60)]
        public int CurrencyId { get; set; }

        /// <summary>
        /// Holds an integer terminal id, linked to TerminalBE through EntityLinkCellTemplate.
        /// </summary>
        [DisplayNameLocalized(35048)] // Terminal
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        [ColumnWidth(60)]
        public int Terminal { get; set; }
    }
}
