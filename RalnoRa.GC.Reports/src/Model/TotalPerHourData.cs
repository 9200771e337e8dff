/*
 * Row type for a per-hour totals report. Each property carries a localized display-name attribute,
 * and most also carry a cell-template attribute that picks how the value is rendered: as a
 * quantity, an amount, a percentage, a currency name or a link to a terminal entity.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(35312)]
    public class TotalPerHourData
    {
        [DisplayNameLocalized(35103)]
        public DateTime Date { get; set; }
        [DisplayNameLocalized(35310)]
        public int Hour { get; set; }
        [DisplayNameLocalized(35147)]
        [QuantityCellTemplate]
        public decimal Qnt { get; set; }
        [DisplayNameLocalized(35148)]
        [AmountCellTemplate]
        public decimal TotalDiscounts { get; set; }
        [DisplayNameLocalized(35149)]
        [AmountCellTemplate]
        public decimal Total { get; set; }
        [DisplayNameLocalized(35261)]
        [AmountCellTemplate]
        public decimal Cost { get; set; }
        [DisplayNameLocalized(35262)]
        [AmountCellTemplate]
        public decimal Profit { get; set; }
        [DisplayNameLocalized(35263)]
        [PercentageCellTemplate]
        public decimal CostMargin { get; set; }
        [DisplayNameLocalized(35264)]
        [PercentageCellTemplate]
        public decimal SalesMargin { get; set; }
        [DisplayNameLocalized(35042)]
        [CurrencyNameCellTemplate]
        [ColumnWidth(60)]
        public int CurrencyId { get; set; }
        /// <summary>
        /// Rendered through EntityLinkCellTemplate as a link to TerminalBE, with the same 60-unit
        /// column width as CurrencyId.
        /// </summary>
        [DisplayNameLocalized(35048)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(Entities.TerminalBE))]
        public int Terminal { get; set; }
    }
}
