/*
 * Holds one report row of totals per item and customer, adding credit, debit, cost, profit and two
 * margin values to what TotalByItemAndEntity provides. Attributes give each column its localized
 * header, cell template and position 10 through 15. Nothing here computes the values, so whatever
 * fills the row must set them consistently.
 */
using System;
using RalnoRa.Utils;
using RalnoRa.Framework;
using RalnoRa.Data;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Business;
using RalnoRa.Entities;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation( 45608 )]
    public class TotalByItemAndCustomer : TotalByItemAndEntity
    {
        #region Properties

        [AmountCellTemplate]
        [DisplayNameLocalized( 30400 )]
        [ColumnVisibleIndex( 10 )]
        public decimal TotalCredit
        { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized( 40617 )]
        [ColumnVisibleIndex( 11 )]
        public decimal TotalDebit
        { get; set; }

        [DisplayNameLocalized( 35261 )]
        [AmountCellTemplate]
        [ColumnVisibleIndex( 12 )]
        public decimal Cost
        { get; set; }

        [DisplayNameLocalized( 35262 )]
        [AmountCellTemplate( 4 )]
        [ColumnVisibleIndex( 13 )]
        public decimal Profit
        { get; set; }

        /// <summary>
        /// Only the two margin columns use the percentage template and a fixed width of 80.
        /// </summary>
        [DisplayNameLocalized( 35263 )]
        [PercentageCellTemplate]
        [ColumnWidth( 80d )]
        [ColumnVisibleIndex( 14 )]
        public decimal CostMargin
        { get; set; }

        [DisplayNameLocalized( 35264 )]
        [PercentageCellTemplate]
        [ColumnWidth( 80d )]
        [ColumnVisibleIndex( 15 )]
        public decimal SalesMargin
        { get; set; }

        #endregion
    }
}
