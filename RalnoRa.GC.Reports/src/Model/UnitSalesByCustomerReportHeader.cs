/*
 * Plain data holders for per-year summaries broken down by month. Each YearData carries a year
 * label, twelve monthly decimal amounts and a total, and UnitSalesByCustomerReportHeader holds a
 * year range plus two lists of YearData, exposed as TotalSummary and QuantitySummary.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The month amounts start at 0 and can be set one by one. Total is not computed from them, so
    /// whatever fills the object must set it explicitly.
    /// </summary>
    public class YearData
    {
        /// <summary>
        /// The year is kept as a string, so the type does not limit the label to a number.
        /// </summary>
        private string _year;

        private decimal _january;
        private decimal _february;
        private decimal _march;
        private decimal _april;
        private decimal _may;
        private decimal _june;
        private decimal _july;
        private decimal _august;
        private decimal _september;
        private decimal _october;
        private decimal _november;
        private decimal _december;

        private decimal _total;

        public string Year { get { return _year; } set { _year = value; } }
        public decimal January { get { return _january; } set { _january = value; } }
        public decimal February { get { return _february; } set { _february = value; } }
        public decimal March { get { return _march; } set { _march = value; } }
        public decimal April { get { return _april; } set { _april = value; } }
        public decimal May { get { return _may; } set { _may = value; } }
        public decimal June { get { return _june; } set { _june = value; } }
        public decimal July { get { return _july; } set { _july = value; } }
        public decimal August { get { return _august; } set { _august = value; } }
        public decimal September { get { return _september; } set { _september = value; } }
        public decimal October { get { return _october; } set { _october = value; } }
        public decimal November { get { return _november; } set { _november = value; } }
        public decimal December { get { return _december; } set { _december = value; } }
        public decimal Total { get { return _total; } set { _total = value; } }

        /// <summary>
        /// Sets only the label; every amount stays 0 until assigned.
        /// </summary>
        public YearData(string year)
        {
            _year = year;
        }
    }

    /// <summary>
    /// InitialYear and FinalYear are not checked against each other or against the years found in
    /// the lists.
    /// </summary>
    public class UnitSalesByCustomerReportHeader
    {
        private int _initialYear;
        private int _finalYear;

        /// <summary>
        /// _valuesSummary is exposed through the TotalSummary property. Both lists are null until a
        /// caller assigns them.
        /// </summary>
        private List<YearData> _valuesSummary;
        private List<YearData> _quantitySummary;

        public int FinalYear { get { return _finalYear; } set { _finalYear = value; } }
        public int InitialYear { get { return _initialYear; } set { _initialYear = value; } }

        public List<YearData> TotalSummary { get { return _valuesSummary; } set { _valuesSummary = value; } }
        public List<YearData> QuantitySummary { get { return _quantitySummary; } set { _quantitySummary = value; } }

    }
}
