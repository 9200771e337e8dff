/*
 * Holds one ledger row: creation and payment dates, comments, a balance type, an amount with
 * revenue and expense amounts, and a document type id. Attributes give each property a localized
 * display name, and give the amounts and balance type a cell template.
 */
using System;

using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    public class LedgerData
    {
        [DisplayNameLocalized(8656)]
        public DateTime CreationDate { get; set; }

        [DisplayNameLocalized(5048)]
        public DateTime PaymentDate { get; set; }

        [DisplayNameLocalized(20051)]
        public string Comments { get; set; }

        [BalanceTypeCellTemplateAttribute]
        [DisplayNameLocalized(35196)]
        public int BalanceType { get; set; }

        [AmountCellTemplateAttribute]
        [DisplayNameLocalized(14467)]
        public decimal Amount { get; set; }

        [AmountCellTemplateAttribute]
        [DisplayNameLocalized(35315)]
        public decimal RevenueAmount { get; set; }

        [AmountCellTemplateAttribute]
        [DisplayNameLocalized(35314)]
        public decimal ExpenseAmount { get; set; }

        /// <summary>
        /// Flagged so that it is not offered among the combo grid column filters.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.DoNotUseInComboGridColumnFilters)]
        public int DocumentTypeId { get; set; }
    }
}
