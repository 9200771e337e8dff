/*
 * Holds one month's aggregates as mapped from the report query, plus the fields the report derives
 * in Refresh: daily averages, year-on-year differences and ratios, month progress and a projected
 * total. Its property names are the same as the Name values in the widget's value configuration.
 */
using System;

using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class MonthAnalysisData
    {
        public DateTime start_date { get; set; }

        public decimal TotalAmount { get; set; }

        public decimal TotalNetamount { get; set; }

        public decimal TotalTaxAmount { get; set; }

        public decimal TotalHoldingTaxes { get; set; }

        public decimal TotalDiscounts { get; set; }

        public decimal total_items { get; set; }

        public int transactions { get; set; }

        public int NumberPersons { get; set; }

        /// <summary>
        /// Count of days with sales in the month as returned by the query; Refresh raises 0 to 1
        /// before dividing by it.
        /// </summary>
        public int NumberDays { get; set; }

        public int NumberTables { get; set; }

        public int dailyTransactions { get; set; }

        public int dailyItems { get; set; }

        public decimal v_sales { get; set; }

        /// <summary>
        /// Ratios are current over year-earlier minus 1, so 0.2 means 20% higher; a ratio that
        /// Refresh does not compute stays 0.
        /// </summary>
        public decimal v_sales_ratio { get; set; }

        public decimal v_trans { get; set; }

        public decimal v_trans_ratio { get; set; }

        public decimal v_items { get; set; }

        public decimal v_items_ratio { get; set; }

        public int v_daily_trans { get; set; }

        public decimal v_daily_trans_ratio { get; set; }

        public int v_daily_items { get; set; }

        public decimal v_daily_items_ratio { get; set; }

        public decimal v_prediction { get; set; }

        public decimal v_prediction_ratio { get; set; }

        /// <summary>
        /// Whole-number percentage of the month elapsed, set only outside comparison mode.
        /// </summary>
        public decimal month_progress { get; set; }

        public decimal salesPrediction { get; set; }
    }
}
