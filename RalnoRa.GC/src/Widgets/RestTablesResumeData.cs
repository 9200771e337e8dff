/*
 * Holds one flat set of table-summary figures: integer counts of open tables, closed tables and
 * customers, and decimal totals for items, table average, amount paid and amount still to pay.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class RestTablesResumeData
    {
        public int open_tables { get; set; }

        public int closed_tables { get; set; }

        public int customers { get; set; }

        public decimal total_items { get; set; }
        public decimal table_average { get; set; }
        public decimal total_paid { get; set; }
        public decimal total_to_pay { get; set; }
        
    }
}
