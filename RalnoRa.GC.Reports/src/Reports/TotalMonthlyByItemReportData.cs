/*
 * Row model for a monthly, five-year comparison: a month label, five yearly amounts from Year_n4
 * to Year_n, four percentage variations and a currency id. The type holds values only and computes
 * nothing, so whatever fills a row must set the variations itself. Attributes on each property
 * choose its caption, cell template, column width or default visibility. The properties are
 * declared with each variation placed between the two years it compares.
 */
using System;
using System.Data.SqlClient;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(39400)] //"Vue d'enseble des achats par article"
    public class TotalMonthlyByItemReportData
    {
        public TotalMonthlyByItemReportData()
        {
        }

        
        /// <summary>
        /// Plain text, so the month is stored as a label rather than a month number.
        /// </summary>
        private string _month;
        [DisplayNameLocalized(39393)] //"Mois"
        public string Month
        {
            get
            {
                return _month;
            }
            set
            {
                _month = value;
            }

        }

        /// <summary>
        /// Backing fields for the yearly amounts; the suffix counts years back from n.
        /// </summary>
        private decimal _year_n;
        private decimal _year_n1;
        private decimal _year_n2;
        private decimal _year_n3;
        private decimal _year_n4;

        /// <summary>
        /// Backing fields for the four variations. Each one links two neighbouring years, following
        /// the order of its name.
        /// </summary>
        private decimal _variation_n4_n3;
        private decimal _variation_n3_n2;
        private decimal _variation_n2_n1;
        private decimal _variation_n1_n;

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
        /// Shown with the percentage template and a width of 150. The value is stored as given;
        /// nothing in this class scales it.
        /// </summary>
        [PercentageCellTemplate]
        [ColumnWidth(150)] //"Variation Year_n4 - Year_n3"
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
        [PercentageCellTemplate]
        [ColumnWidth(150)] //"Variation Year_n3 - Year_n2"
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
        [PercentageCellTemplate]
        [ColumnWidth(150)] //"Variation Year_n2 - Year_n1"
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
        [PercentageCellTemplate]
        [ColumnWidth(150)] //"Variation Year_n1 - Year_n"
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
        /// Hidden by default through BrowsableFlags. When shown, the currency name template
        /// displays the id in a 60-wide column.
        /// </summary>
        private int _currencyId;
        [DisplayNameLocalized(35042)] //"Currency"
        [CurrencyNameCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.DefaultHidden)]
        [ColumnWidth(60)]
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
    }
}
