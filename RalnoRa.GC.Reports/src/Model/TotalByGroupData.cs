/*
 * Holds one row of the per-item-group totals. TotalByGroupReport fills most properties from query
 * columns by position, then derives Profit and both margins. For goods receipts it removes the
 * credit, debit, cost, profit and margin columns by property name, so renaming those properties
 * keeps their columns.
 */
using System;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;


namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// Row type for totals by item group. The attributes set the localized caption, width and cell
    /// template of each column.
    /// </summary>
    [RalnoRa.Utils.ClassTranslation(31220)]
    public class TotalByGroupData
    {
        /// <summary>
        /// Read from column 0. The report's WHERE clause excludes group 0, and the report uses this
        /// id to look up ItemGroup.
        /// </summary>
        [Utils.DisplayNameLocalized(35112)]
        [Utils.ColumnWidth(80)]
        [Utils.EntityLinkCellTemplate(typeof(ItemGroupBE))]
        public int GroupId
        {
            get;
            set;
        }

        [Utils.DisplayNameLocalized(35113)]
        [Utils.ColumnWidth(200)]
        public string GroupDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Net quantity: CashierFlow 2 lines subtract, and goods receipts reverse the sign.
        /// </summary>
        [Utils.DisplayNameLocalized(35114)]
        [Utils.QuantityCellTemplate()]
        public decimal Qnt
        {
            get;
            set;
        }

        [Utils.DisplayNameLocalized(35115)]
        [Utils.AmountCellTemplate()]
        public decimal TotalDiscounts
        {
            get;
            set;
        }

        [Utils.DisplayNameLocalized(35116)]
        [Utils.AmountCellTemplate()]
        public decimal Total
        {
            get;
            set;
        }

        [Utils.DisplayNameLocalized(35042)]
        [Utils.CurrencyNameCellTemplate()]
        [Utils.ColumnWidth(60)]
        public int CurrencyId
        {
            get;
            set;
        }

        /// <summary>
        /// 0 in general mode, where the query selects a constant. In the other modes it is the
        /// line's terminal id.
        /// </summary>
        [Utils.DisplayNameLocalized(35048)]
        [Utils.ColumnWidth(60)]
        [Utils.EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal
        {
            get;
            set;
        }

        /// <summary>
        /// Hidden under the TestHidden browsable flag rather than shown as a column.
        /// </summary>
        [Utils.DisplayNameLocalized(30130)]
        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.TestHidden)]
        public ItemGroupBE ItemGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Sum of CashierFlow 1 lines only, as a positive amount; TotalDebit sums CashierFlow 2
        /// lines the same way.
        /// </summary>
        [Utils.AmountCellTemplate]
        [Utils.DisplayNameLocalized(30400)]
        public decimal TotalCredit
        {
            get;
            set;
        }

        [Utils.AmountCellTemplate]
        [Utils.DisplayNameLocalized(40617)]
        public decimal TotalDebit
        {
            get;
            set;
        }

        /// <summary>
        /// Not read from a query column: the report sets it to TotalWithoutTaxes minus Cost, so it
        /// ignores the tax choice.
        /// </summary>
        [Utils.DisplayNameLocalized(35256)]
        [Utils.AmountCellTemplate()]
        public decimal Profit
        {
            get;
            set;
        }

        [Utils.DisplayNameLocalized(35255)]
        [Utils.AmountCellTemplate()]
        public decimal Cost
        {
            get;
            set;
        }

        /// <summary>
        /// Shown with a percentage template. The value is taken as given, and nothing here derives
        /// it from Cost or Profit.
        /// </summary>
        [Utils.DisplayNameLocalized(35257)]
        [Utils.PercentageCellTemplate()]
        public decimal CostMargin
        {
            get;
            set;
        }

        /// <summary>
        /// Profit over Total times 100. It stays 0 when Total is 0.
        /// </summary>
        [Utils.DisplayNameLocalized(35258)]
        [Utils.PercentageCellTemplate()]
        public decimal SalesMargin
        {
            get;
            set;
        }
    }
}
