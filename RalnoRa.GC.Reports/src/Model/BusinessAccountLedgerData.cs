/*
 * Defines the data shapes for business-account ledger reporting. BusinessAccountLedgerData is one
 * ledger row, and its attributes decide how each property is labelled, hidden, sized and rendered.
 * BusinessAccountSummary groups an account with its expense and revenue totals and balances.
 * Neither class holds any logic, so whatever fills and reads them depends on the property names
 * and attribute arguments staying exactly as written.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using static RalnoRa.Utils.Localization.Language;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(35321)]
    [SchedulerReportMapping(subjectPropertyName: "Comments", startTimePropertyName: "CreationDate", endTimePropertyName: "PaymentDate")]
    public class BusinessAccountLedgerData
    {
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int Id { get; set; }

        [DisplayNameLocalized(32859)]
        public bool IsPending { get; set; }

        [DisplayNameLocalized(32680)]
        [BrowsableFlags(BrowsableFlagTypes.NoMainEdit)]
        public int BusinessAccountId { get; set; }

        [DisplayNameLocalized(33463)]
        [BrowsableFlags(BrowsableFlagTypes.NoMainEdit)]
        public string BusinessAccountDescription { get; set; }

        [DisplayNameLocalized(8656)]
        public DateTime CreationDate { get; set; }

        [DisplayNameLocalized(5048)]
        public DateTime PaymentDate { get; set; }

        [AccountHeadingCellTemplateAttribute()]
        [DisplayNameLocalized(31456)]
        public int AccountHeadingId { get; set; }

        /// <summary>
        /// These hidden holder strings sit beside AccountHeadingId and AccountCategoryId, whose own
        /// visible columns use dedicated cell templates.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public string AccountHeadingHolder { get; set; }

        [AccountCategoryCellTemplateAttribute()]
        [DisplayNameLocalized(30537)]
        public int AccountCategoryId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public string AccountCategoryHolder { get; set; }

        [DisplayNameLocalized(20051)]
        public string Comments { get; set; }

        [AmountCellTemplateAttribute()]
        [DisplayNameLocalized(14467)]
        public decimal Amount { get; set; }

        [BalanceTypeCellTemplateAttribute()]
        [DisplayNameLocalized(35196)]
        public int BalanceType { get; set; }

        /// <summary>
        /// The literals C and D are passed to the debit/credit template, and ProjectedBalance below
        /// passes the same pair, so the two columns render alike.
        /// </summary>
        [AmountWithDebitCreditCellTemplateAttribute("C", "D")]
        [DisplayNameLocalized(35195)]
        public decimal Balance { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("C", "D")]
        [DisplayNameLocalized(33541)]
        public decimal ProjectedBalance { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public decimal DueValue { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int DocumentTypeId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public string DocAcronym { get; set; }

        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate("DocAcronym", DocTypeField.Acronym, "DocSerieId", "DocNumber")]
        public string DocShortName { get; set; }

        [DisplayNameLocalized(35218)]
        [ColumnWidth(50)]
        [EntityLinkCellTemplate(typeof(XConfigDocumentsSeriesBE), null)]
        public int DocSerieId { get; set; }

        [DisplayNameLocalized(35219)]
        [ColumnWidth(70)]
        public int DocNumber { get; set; }

        [DisplayNameLocalized(31913)]
        [EntityType(typeof(Entity), "BusinessAccountLedger.EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity), null)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Sortable)]
        public string CustomerKeyId { get; set; }

        [DisplayNameLocalized(31914)]
        [ColumnWidth(250)]
        public string CustomerName { get; set; }

    }

    /// <summary>
    /// Holds one account with its totals; both dictionaries are keyed by string, and nothing here
    /// creates them, so they stay null until a caller assigns them.
    /// </summary>
    public class BusinessAccountSummary
    {
        public BusinessAccount Account { get; set; }

        public Dictionary<string, decimal> TotalExpensesbyHeading { get; set; }

        public Dictionary<string, decimal> TotalRevenuesbyHeading { get; set; }

        public decimal EffectiveBalance { get; set; }

        public decimal EffectiveExpenseBalance { get; set; }

        public decimal EffectiveRevenueBalance { get; set; }

        public decimal ProjectedExpenseBalance { get; set; }

        public decimal ProjectedRevenueBalance { get; set; }

        public decimal ProjectedBalance { get; set; }
    }

}
