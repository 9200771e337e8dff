/*
 * Holds one row of a totals-by-terminal report: a terminal number with quantity, discount, credit,
 * debit, total, cost, profit and margin figures, plus a currency id. The class carries no logic,
 * and its attributes give every property a numeric display-name argument and most of them a cell
 * template.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31522)]
    public class TotalByTerminalData
    {
        [DisplayNameLocalized(35117)]
        public int Terminal { get; set; }

        [DisplayNameLocalized(35147)]
        [QuantityCellTemplate()]
        public decimal Qnt { get; set; }

        [DisplayNameLocalized(35148)]
        [AmountCellTemplate()]
        public decimal TotalDiscounts { get; set; }

        [DisplayNameLocalized(30400)]
        [AmountCellTemplate()]
        public decimal TotalCredit { get; set; }

        [DisplayNameLocalized(40617)]
        [AmountCellTemplate()]
        public decimal TotalDebit { get; set; }

        [DisplayNameLocalized(35149)]
        [AmountCellTemplate()]
        public decimal Total { get; set; }

        [DisplayNameLocalized(35261)]
        [AmountCellTemplate()]
        public decimal Cost { get; set; }
        
        [DisplayNameLocalized(35262)]
        [AmountCellTemplate()]
        public decimal Profit { get; set; }

        /// <summary>
        /// Both margins use the percentage template, unlike the amount-template columns above.
        /// </summary>
        [DisplayNameLocalized(35263)]
        [PercentageCellTemplate()]
        public decimal CostMargin { get; set; }

        [DisplayNameLocalized(35264)]
        [PercentageCellTemplate()]
        public decimal SalesMargin { get; set; }

        /// <summary>
        /// The currency id is an int but takes the currency-name template rather than a numeric
        /// one.
        /// </summary>
        [DisplayNameLocalized(35042)]
        [CurrencyNameCellTemplate()]
        public int CurrencyId { get; set; }

    }
}
