/*
 * Holds one row of a per-day comparison across five years: a day number, five yearly amounts, four
 * variation values between neighbouring years, a currency id and a terminal id. Each property only
 * stores and returns its backing field, with no checks and no derived values. Attributes on the
 * properties carry display names, cell templates and column widths.
 */
using System;

using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(39388)]
    public class TotalPerDayByYearData
    {
        /// <summary>
        /// Backing fields default to zero, so any value never set reads as 0.
        /// </summary>
        private int _day;
        private decimal _year_n;
        private decimal _year_n1;
        private decimal _year_n2;
        private decimal _year_n3;
        private decimal _year_n4;
        private decimal _variation_n4_n3;
        private decimal _variation_n3_n2;
        private decimal _variation_n2_n1;
        private decimal _variation_n1_n;
        private int _currencyId;
        private int _terminal;

        [DisplayNameLocalized(39404)]
        public int Day
        {
            get
            {
                return _day;
            }
            set
            {
                _day = value;
            }
        }

        /// <summary>
        /// Properties are declared from the oldest year onward, each year followed by the variation
        /// between it and the next newer year, ending with Year_n.
        /// </summary>
        [AmountCellTemplate]
        public decimal Year_n4
        {
            get
            {
                return _year_n4;
            }
            set
            {
                _year_n4 = value;
            }
        }

        /// <summary>
        /// Variation values are stored as given; nothing in this class computes them from the
        /// yearly amounts.
        /// </summary>
        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n4_n3
        {
            get
            {
                return _variation_n4_n3;
            }
            set
            {
                _variation_n4_n3 = value;
            }
        }

        [AmountCellTemplate]
        public decimal Year_n3
        {
            get
            {
                return _year_n3;
            }
            set
            {
                _year_n3 = value;
            }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n3_n2
        {
            get
            {
                return _variation_n3_n2;
            }
            set
            {
                _variation_n3_n2 = value;
            }
        }

        [AmountCellTemplate]
        public decimal Year_n2
        {
            get
            {
                return _year_n2;
            }
            set
            {
                _year_n2 = value;
            }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n2_n1
        {
            get
            {
                return _variation_n2_n1;
            }
            set
            {
                _variation_n2_n1 = value;
            }
        }

        [AmountCellTemplate]
        public decimal Year_n1
        {
            get
            {
                return _year_n1;
            }
            set
            {
                _year_n1 = value;
            }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n1_n
        {
            get
            {
                return _variation_n1_n;
            }
            set
            {
                _variation_n1_n = value;
            }
        }

        [AmountCellTemplate]
        public decimal Year_n
        {
            get
            {
                return _year_n;
            }
            set
            {
                _year_n = value;
            }
        }

        /// <summary>
        /// The only property here that carries the ReportsGroupBy browsable flag.
        /// </summary>
        [DisplayNameLocalized(35042)]
        [CurrencyNameCellTemplate, ColumnWidth(60), BrowsableFlags(BrowsableFlagTypes.ReportsGroupBy)]
        public int CurrencyId
        {
            get
            {
                return _currencyId;
            }
            set
            {
                _currencyId = value;
            }
        }

        /// <summary>
        /// Stores an id that its cell template attribute links to TerminalBE.
        /// </summary>
        [DisplayNameLocalized(35048)]
        [ColumnWidth(60), EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal
        {
            get
            {
                return _terminal;
            }
            set
            {
                _terminal = value;
            }
        }

    }
}
