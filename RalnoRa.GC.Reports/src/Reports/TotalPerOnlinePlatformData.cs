/*
 * Row type for a report of totals per day and online platform. Each property carries a localized
 * column title, and some also carry a cell template. The monetary columns are formatted against
 * the row's CurrencyId.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Reports;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    public class TotalPerOnlinePlatformData 
    {
        [DisplayNameLocalized(35103)]
        public DateTime Date { get; set; }

        [DisplayNameLocalized(43236)]
        public string Plataform { get; set; }

        [QuantityCellTemplate]
        [DisplayNameLocalized(35147)]
        public decimal Qnt { get; set; }

        /// <summary>
        /// The "CurrencyId" argument names the property that supplies each amount's currency, so
        /// CurrencyId must stay on this type under that name.
        /// </summary>
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35148)]
        public decimal TotalDiscounts { get; set; }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(30400)]
        public decimal TotalCredit { get; set; }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(40617)]
        public decimal TotalDebit { get; set; }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35149)]
        public decimal Total { get; set; }

        [DisplayNameLocalized(35261)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal Cost { get; set; }
        
        [DisplayNameLocalized(35262)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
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

        [DisplayNameLocalized(35048)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal { get; set; }
    }
}
