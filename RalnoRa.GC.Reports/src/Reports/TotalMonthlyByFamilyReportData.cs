/*
 * Holds one month's row for a five-year comparison: the month name, an amount for the current year
 * and for each of the four years before it, and the change between each adjacent pair of years.
 * Its attributes carry the localized captions, cell templates and widths used when columns are
 * generated. It only stores values and contains no logic.
 */
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(39394)]
    public class TotalMonthlyByFamilyReportData
    {
        string _month;
        decimal _year_n;
        decimal _year_n1;
        decimal _year_n2;
        decimal _year_n3;
        decimal _year_n4;

        decimal _variation_n4_n3;
        decimal _variation_n3_n2;
        decimal _variation_n2_n1;
        decimal _variation_n1_n;

        int _currencyId;

        [DisplayNameLocalized(39393)]
        public string Month
        {
            get { return _month; }
            set { _month = value; }
        }

        /// <summary>
        /// Properties are declared oldest year first, with each variation placed between the two
        /// years it compares.
        /// </summary>
        [AmountCellTemplate()]
        public decimal Year_n4
        {
            get => _year_n4;
            set => _year_n4 = value;
        }

        [PercentageCellTemplate()]
        [ColumnWidth(150)]
        public decimal Variation_n4_n3
        {
            get => _variation_n4_n3;
            set => _variation_n4_n3 = value;
        }

        [AmountCellTemplate()]
        public decimal Year_n3
        {
            get => _year_n3;
            set => _year_n3 = value;
        }

        [PercentageCellTemplate()]
        [ColumnWidth(150)]
        public decimal Variation_n3_n2
        {
            get => _variation_n3_n2;
            set => _variation_n3_n2 = value;
        }

        [AmountCellTemplate()]
        public decimal Year_n2
        {
            get => _year_n2;
            set => _year_n2 = value;
        }

        [PercentageCellTemplate()]
        [ColumnWidth(150)]
        public decimal Variation_n2_n1
        {
            get => _variation_n2_n1;
            set => _variation_n2_n1 = value;
        }

        [AmountCellTemplate()]
        public decimal Year_n1
        {
            get => _year_n1;
            set => _year_n1 = value;
        }

        [PercentageCellTemplate()]
        [ColumnWidth(150)]
        public decimal Variation_n1_n
        {
            get => _variation_n1_n;
            set => _variation_n1_n = value;
        }

        [AmountCellTemplate()]
        public decimal Year_n
        {
            get => _year_n;
            set => _year_n = value;
        }

        /// <summary>
        /// Kept for currency display, but its BrowsableFlags exclude it from report, visible and
        /// summary columns.
        /// </summary>
        [DisplayNameLocalized(35042)]
        [CurrencyNameCellTemplate()]
        [ColumnWidth(60)]
        [BrowsableFlags(BrowsableFlagTypes.ExcludeFromReportColumns | BrowsableFlagTypes.ExcludeFromVisibleColumns | BrowsableFlagTypes.ExcludeFromReportSummaryColumns)]
        public int CurrencyId
        {
            get { return _currencyId; }
            set { _currencyId = value; }
        }
    }
}
