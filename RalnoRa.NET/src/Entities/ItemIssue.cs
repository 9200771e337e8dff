/*
 * Holds one issue of an item, keyed by a Guid, with the week and year it is due back, a quantity
 * and a warehouse. Attributes mark which properties appear in lists and quick searches and give
 * their localized display names, while Guid, IsNew and WarehouseId are hidden from property
 * browsing.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [UniqueKeyId("Guid")]
    [ClassTranslation("Edições")]
    public class ItemIssue
    {
        [System.ComponentModel.Browsable(false)]
        public Guid Guid { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(XTranslationN.T.ID)]
        public string ItemKeyId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(XTranslationN.T.IDCapa)]
        public string IssueId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(XTranslationN.T.SemanaEntrega)]
        public int ReturnWeek { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(XTranslationN.T.AnoEntrega)]
        public int ReturnYear { get; set; }

        [System.ComponentModel.Browsable(false)]
        public bool IsNew { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(XTranslationN.T.Quantidade)]
        public decimal Quantity { get; set; }

        [System.ComponentModel.Browsable(false)]
        public int WarehouseId { get; set; }

        /// <summary>
        /// Joins week and year with a slash and no zero padding, so week 7 gives "7/" followed by
        /// the year's digits.
        /// </summary>
        public string ReturnWeekHolder { get { return ReturnWeek.ToString()+"/"+ReturnYear.ToString(); } }

        public ItemIssue()
        {
            // Each new instance gets a fresh Guid, which the UniqueKeyId attribute names as the
            // key.
            Guid = Guid.NewGuid();
            // IsNew starts true, and nothing in this class clears it.
            IsNew = true;
        }
    }
}
