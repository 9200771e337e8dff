/*
 * Describes grid columns through attributes on plain properties: localized header ids, widths,
 * sort mode and cell templates; the class has no logic of its own.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    public class TotalPurchasesAndSalesData
    {
        /// <summary>
        /// Sorted as an entity number and shown through an entity link template, with the
        /// sensitive-data template reading the linked Entity's KeyId.
        /// </summary>
        [DisplayNameLocalized(35295)]
        [ColumnWidth(100)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.EntityNumber)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "Entity")]
        public string EntityKeyId { get; set; }

        /// <summary>
        /// Uses the same header id, 35296, as the Entity property below, and shows the linked
        /// entity's Name through the sensitive-data template.
        /// </summary>
        [DisplayNameLocalized(35296)]
        [ColumnWidth(250)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "Entity")]
        public string CustomerName { get; set; }

        [DisplayNameLocalized(46394)]
        [QuantityCellTemplate]
        public decimal QuantityPurchases { get; set; }

        [DisplayNameLocalized(46395)]
        [ColumnWidth(100)]
        [AmountCellTemplate]
        public decimal TotalCostPurchases { get; set; }

        [DisplayNameLocalized(46396)]
        [QuantityCellTemplate]
        public decimal QuantitySales { get; set; }

        [DisplayNameLocalized(46397)]
        [ColumnWidth(100)]
        [AmountCellTemplate]
        public decimal TotalCostSales { get; set; }

        [DisplayNameLocalized(35299)]
        [ColumnWidth(100)]
        [AmountCellTemplate]
        public decimal TotalSales { get; set; }

        /// <summary>
        /// Holds a percentage that this class never computes; whichever code fills the rows must
        /// set it.
        /// </summary>
        [DisplayNameLocalized(35263)]
        [PercentageCellTemplate]
        [ColumnWidth(80)]
        public decimal CostMargin { get; set; }

        [DisplayNameLocalized(35264)]
        [PercentageCellTemplate]
        [ColumnWidth(80)]
        public decimal SalesMargin { get; set; }

        /// <summary>
        /// Marked JustToForm, and it is the Entity that the sensitive-data templates above refer
        /// to.
        /// </summary>
        [DisplayNameLocalized(35296)]
        [BrowsableFlags(BrowsableFlagTypes.JustToForm)]
        public Entity Entity { get; set; }
    }
}
