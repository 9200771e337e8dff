/*
 * Plain data holder for one year of amounts. It has twelve monthly values, M1 to M12, and a Total.
 * Each amount has the same debit/credit cell template with "D" and "C", and every property has its
 * own localized caption, so the display depends on the attributes and not on any logic here.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    public class HeadingTableData
    {
        [DisplayNameLocalized(10346)]
        public Int32 Year { get; set; }

        /// <summary>
        /// Nothing in this class links M1 to M12 with Total. Whoever fills an instance must set
        /// each month and the Total separately.
        /// </summary>
        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10356)]
        public decimal M1 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10357)]
        public decimal M2 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10358)]
        public decimal M3 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10359)]
        public decimal M4 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10360)]
        public decimal M5 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10361)]
        public decimal M6 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10362)]
        public decimal M7 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10363)]
        public decimal M8 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10364)]
        public decimal M9 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10365)]
        public decimal M10 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10366)]
        public decimal M11 { get; set; }

        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10367)]
        public decimal M12 { get; set; }

        /// <summary>
        /// Total is set on its own like the months. It is not computed from M1 to M12 when those
        /// are assigned.
        /// </summary>
        [AmountWithDebitCreditCellTemplateAttribute("D", "C")]
        [DisplayNameLocalized(10202)]
        public decimal Total { get; set; }
    }
}
