/*
 * Defines the row and chart-summary types for an item ABC curve. AbcCurveItemData carries one
 * item's quantity, sales, cost, profit, margins, share, cumulative share and group letter, and its
 * attributes supply the localized headers, widths, sorting and cell templates. AbcCurveItemSummary
 * holds three lists of (x, y) points, one per group, plus a label per group that records its name
 * and the range it covers on the value axis.
 */
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;


namespace RalnoRa.GC.Reports.Model
{

    [ClassTranslation(38898)]
    public class AbcCurveItemData
    {

        #region Public Properties

        [DisplayNameLocalized(36908)]
        [ColumnWidth(100)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Text)]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(36909)]
        [ColumnWidth(250)]
        public string ItemDescription { get; set; }

        [DisplayNameLocalized(10302)]
        [ColumnWidth(80)]
        [QuantityCellTemplate]
        public decimal ItemQuantity { get; set; }

        [DisplayNameLocalized(35299)]
        [ColumnWidth(100)]
        [AmountCellTemplate]
        public decimal TotalSales { get; set; }

        [DisplayNameLocalized(35300)]
        [ColumnWidth(100)]
        [AmountCellTemplate]
        public decimal TotalCost { get; set; }

        [DisplayNameLocalized(35301)]
        [ColumnWidth(100)]
        [AmountCellTemplate]
        public decimal TotalProfit { get; set; }

        [DisplayNameLocalized(35263)]
        [PercentageCellTemplate]
        public decimal CostMargin { get; set; }

        [DisplayNameLocalized(35264)]
        [PercentageCellTemplate]
        public decimal SalesMargin { get; set; }

        [DisplayNameLocalized(35333)]
        [PercentageCellTemplate]
        public decimal Percentage { get; set; }

        [DisplayNameLocalized(35334)]
        [PercentageCellTemplate]
        public decimal AccPercentage { get; set; }

        [DisplayNameLocalized(35335)]
        public string Group { get; set; }

        #endregion

        #region Contructors

        public AbcCurveItemData()
        {

        }

        #endregion

    }

    public class AbcCurveItemSummary
    {
        public class SerieLabel
        {
            public string Name { get; set; }

            /// <summary>
            /// Width of the group's range; a group set from 75 to 95 covers 20.
            /// </summary>
            public decimal Interval => IntervalEnd - IntervalStart;

            public decimal IntervalStart { get; set; }

            public decimal IntervalEnd { get; set; }
        }

        /// <summary>
        /// All labels and series are created up front, so callers can add points and call
        /// SetInterval without null checks.
        /// </summary>
        public AbcCurveItemSummary()
        {
            SerieALabel = new SerieLabel();
            SerieBLabel = new SerieLabel();
            SerieCLabel = new SerieLabel();

            SerieA = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<decimal, decimal>>();
            SerieB = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<decimal, decimal>>();
            SerieC = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<decimal, decimal>>();
        }

        public SerieLabel SerieALabel { get; set; }
        public SerieLabel SerieBLabel { get; set; }
        public SerieLabel SerieCLabel { get; set; }

        /// <summary>
        /// Each point is a key/value pair of decimals; the key is the x coordinate and the value
        /// the y coordinate.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<decimal, decimal>> SerieA { get; set; }
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<decimal, decimal>> SerieB { get; set; }
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<decimal, decimal>> SerieC { get; set; }

        /// <summary>
        /// Sets the localized name and the bounds of one group's label. Only "A", "B" and "C"
        /// match, case-sensitively; any other string changes nothing. The start and end are stored
        /// as given, so nothing here checks that start ≤ end.
        /// </summary>
        public void SetInterval(string serie, decimal start, decimal end)
        {
            switch (serie)
            {
                case "A":
                    SerieALabel.Name = RalnoRa.Utils.Localization.Language.Translate(38899);
                    SerieALabel.IntervalStart = start;
                    SerieALabel.IntervalEnd = end;
                    break;
                case "B":
                    SerieBLabel.Name = RalnoRa.Utils.Localization.Language.Translate(38900);
                    SerieBLabel.IntervalStart = start;
                    SerieBLabel.IntervalEnd = end;
                    break;
                case "C":
                    SerieCLabel.Name = RalnoRa.Utils.Localization.Language.Translate(38901);
                    SerieCLabel.IntervalStart = start;
                    SerieCLabel.IntervalEnd = end;
                    break;
            }
        }
    }
}
