/*
 * Holds one terminal's sales figures for a day as plain settable properties. The figures fall into
 * three groups: amounts still to pay, amounts already paid, and overall totals with a customer
 * count.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Widgets.Standard;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class DayTerminalSalesData
    {
        public int terminal { get; set; }
        public string terminal_name { get; set; }
        public decimal total_to_pay { get; set; }
        public decimal totalNet_to_pay { get; set; }
        public decimal taxes_to_pay { get; set; }
        public decimal discounts_to_apply { get; set; }
        /// <summary>
        /// Item counts are stored as decimal, like the money amounts, so a fractional quantity fits
        /// without conversion.
        /// </summary>
        public decimal items_to_pay { get; set; }
        public decimal total_paid { get; set; }
        public decimal totalNet_paid { get; set; }
        public decimal taxes_paid { get; set; }
        public decimal discounts_applied { get; set; }
        public decimal items_paid { get; set; }

        /// <summary>
        /// These totals are stored separately, and nothing in this class derives them from the paid
        /// or to-pay fields.
        /// </summary>
        public decimal total_sales { get; set; }
        public decimal total_taxes { get; set; }
        public decimal total_discounts { get; set; }
        public decimal total_items { get; set; }
        public decimal customers { get; set; }
    }
}
