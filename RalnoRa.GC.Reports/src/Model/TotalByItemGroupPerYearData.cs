/*
 * Holds one row of a report grouped by item group, with a quantity, one amount column per month,
 * an overall total and a terminal. Each shown property pairs a localized display name, looked up
 * by a numeric resource id, with attributes that set column width and cell rendering. The class
 * has no logic; its values are set and read by its callers.
 */
using System;

using System.ComponentModel;

using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(37304)]
    public class TotalByItemGroupPerYearData
    {
        /// <summary>
        /// The ItemGroupBE link template renders the id as a link to that entity rather than a
        /// plain number.
        /// </summary>
        [DisplayNameLocalized(35112, null)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(ItemGroupBE))]
        public int GroupId { get; set; }

        [DisplayNameLocalized(35113, null)]
        [ColumnWidth(100)]
        public string GroupDescription { get; set; }

        /// <summary>
        /// Qnt uses the quantity template, so it is formatted as a count, unlike the amount
        /// template on the month and total columns.
        /// </summary>
        [DisplayNameLocalized(35114, null)]
        [QuantityCellTemplateAttribute()]
        public decimal Qnt { get; set; }

        /// <summary>
        /// The twelve month columns take consecutive label ids 10356 to 10367 in calendar order,
        /// with Total_Set between Total_Aug and Total_Oct.
        /// </summary>
        [DisplayNameLocalized(10356, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Jan { get; set; }

        [DisplayNameLocalized(10357, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Feb { get; set; }

        [DisplayNameLocalized(10358, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Mar { get; set; }

        [DisplayNameLocalized(10359, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Apr { get; set; }

        [DisplayNameLocalized(10360, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_May { get; set; }

        [DisplayNameLocalized(10361, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Jun { get; set; }

        [DisplayNameLocalized(10362, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Jul { get; set; }

        [DisplayNameLocalized(10363, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Aug { get; set; }

        [DisplayNameLocalized(10364, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Set { get; set; }

        [DisplayNameLocalized(10365, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Oct { get; set; }

        [DisplayNameLocalized(10366, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Nov { get; set; }

        [DisplayNameLocalized(10367, null)]
        [AmountCellTemplateAttribute]
        public decimal Total_Dec { get; set; }

        /// <summary>
        /// Nothing in the class computes Total from the month columns, so whoever fills the row
        /// must keep them consistent.
        /// </summary>
        [DisplayNameLocalized(35116, null)]
        [AmountCellTemplateAttribute]
        public decimal Total { get; set; }

        /// <summary>
        /// Browsable(false) hides CurrencyId from components that honour System.ComponentModel
        /// browsability, while it stays on the row.
        /// </summary>
        [Browsable(false)]
        public int CurrencyId { get; set; }

        [DisplayNameLocalized(35048, null)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal { get; set; }

        /// <summary>
        /// ItemGroup holds the entity itself and carries only the Filter flag, with no label
        /// template for a grid cell.
        /// </summary>
        [DisplayNameLocalized(30130, null)]
        [BrowsableFlags(BrowsableFlagTypes.Filter)]
        public ItemGroupBE ItemGroup { get; set; }

    }
}
