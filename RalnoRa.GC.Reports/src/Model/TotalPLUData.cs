/*
 * Holds one row of item totals for a report as plain get/set properties with no logic of their
 * own. Each property carries attributes that attach a localized display name, a column width and a
 * cell template, with typed templates for amounts, quantities and percentages and entity links for
 * the item, group and terminal keys.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31519)]
    public class TotalPLUData
    {
        /// <summary>
        /// The key is a string, yet its link template is typed to ItemBE, the same entity the Item
        /// property at the end holds whole.
        /// </summary>
        [DisplayNameLocalized(35124)]
        [ColumnWidth(150)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(35125)]
        [ColumnWidth(250)]
        public string ItemDescription { get; set; }

        [DisplayNameLocalized(35128)]
        [QuantityCellTemplate]
        public decimal Quantity { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(30400)]
        public decimal TotalCredit { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(40617)]
        public decimal TotalDebit { get; set; }

        [DisplayNameLocalized(46198)]
        [AmountCellTemplate]
        public decimal OtherDebts { get; set; }

        /// <summary>
        /// Nothing here derives Total, Profit or the margins, so no relation such as Profit equal
        /// to Total minus Cost is enforced by this class.
        /// </summary>
        [DisplayNameLocalized(35132)]
        [AmountCellTemplate]
        public decimal Total { get; set; }

        [DisplayNameLocalized(35276)]
        [AmountCellTemplate]
        public decimal TotalTaxes { get; set; }

        [DisplayNameLocalized(35274)]
        [AmountCellTemplate]
        public decimal TotalGrossAmount { get; set; }

        [DisplayNameLocalized(35273)]
        [AmountCellTemplate]
        public decimal TotalDiscounts { get; set; }

        [DisplayNameLocalized(35261)]
        [AmountCellTemplate]
        public decimal Cost { get; set; }

        [DisplayNameLocalized(35262)]
        [AmountCellTemplate]
        public decimal Profit { get; set; }

        [DisplayNameLocalized(35126)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(ItemGroupBE))]
        public int GroupId { get; set; }

        [DisplayNameLocalized(35127)]
        [ColumnWidth(150)]
        public string GroupDescription { get; set; }

        /// <summary>
        /// Margins are plain decimals shown by a percentage template; the class does not fix
        /// whether they hold fractions or whole percentages.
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
        /// The currency stays an integer identifier, and only the currency name template turns it
        /// into a name for display.
        /// </summary>
        [DisplayNameLocalized(35042)]
        [CurrencyNameCellTemplate]
        [ColumnWidth(60)]
        public int CurrencyId { get; set; }

        [DisplayNameLocalized(35048)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal { get; set; }

        /// <summary>
        /// Unlike the key columns, Item holds the full ItemBE object rather than an identifier, and
        /// is marked with BrowsableFlags ExceptChilds.
        /// </summary>
        [DisplayNameLocalized(30129)]
        [BrowsableFlags(BrowsableFlagTypes.ExceptChilds)]
        public ItemBE Item { get; set; }
    }
}
