/*
 * Describes one row of a report of item sales per salesman. Each property carries attributes that
 * set its localized header, column width and cell template, and some make the cell a link to a
 * user, item, item group or terminal entity. The properties are plain auto-properties with no
 * logic, so margins and profit hold whatever the filling code computed.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(35318)]
    public class TotalSalesPluBySalesmanData
    {
        /// <summary>
        /// The entity link and the sensitive-data template both resolve the user through the
        /// "UserId" member, the same key that UserName uses below.
        /// </summary>
        [DisplayNameLocalized(35145), ColumnWidth(80), EntityLinkCellTemplate(typeof(UserBE)), SensitiveDataCellTemplate(typeof(UserBE), "Id", "UserId")]
        public int UserId { get; set; }

        [DisplayNameLocalized(35146), ColumnWidth(200), SensitiveDataCellTemplate(typeof(UserBE), "Name", "UserId")]
        public string UserName { get; set; }

        [DisplayNameLocalized(35124), ColumnWidth(150), EntityLinkCellTemplate(typeof(ItemBE))]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(35125), ColumnWidth(250)]
        public string ItemDescription { get; set; }

        [DisplayNameLocalized(35128), QuantityCellTemplate(EDocumentType.Invoicing)]
        public decimal Quantity { get; set; }

        [DisplayNameLocalized(35132), AmountCellTemplate()]
        public decimal Total { get; set; }

        [DisplayNameLocalized(35276), AmountCellTemplate()]
        public decimal TotalTaxes { get; set; }

        [DisplayNameLocalized(35274), AmountCellTemplate()]
        public decimal TotalGrossAmount { get; set; }

        [DisplayNameLocalized(35273), AmountCellTemplate()]
        public decimal TotalDiscounts { get; set; }

        [DisplayNameLocalized(35261), AmountCellTemplate()]
        public decimal Cost { get; set; }

        [DisplayNameLocalized(35262), AmountCellTemplate()]
        public decimal Profit { get; set; }

        [DisplayNameLocalized(35126), ColumnWidth(60), EntityLinkCellTemplate(typeof(ItemGroupBE))]
        public int GroupId { get; set; }

        [DisplayNameLocalized(35127), ColumnWidth(150)]
        public string GroupDescription { get; set; }

        /// <summary>
        /// CostMargin and SalesMargin are shown with a percentage template, so they hold percentage
        /// figures rather than fractions.
        /// </summary>
        [DisplayNameLocalized(35263), PercentageCellTemplate(), ColumnWidth(80)]
        public decimal CostMargin { get; set; }

        [DisplayNameLocalized(35264), PercentageCellTemplate(), ColumnWidth(80)]
        public decimal SalesMargin { get; set; }

        [DisplayNameLocalized(35042), CurrencyNameCellTemplate(), ColumnWidth(60)]
        public int CurrencyId { get; set; }

        /// <summary>
        /// The terminal number links to its terminal entity through the entity link template.
        /// </summary>
        [DisplayNameLocalized(35048), ColumnWidth(60), EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal { get; set; }
    }
}
