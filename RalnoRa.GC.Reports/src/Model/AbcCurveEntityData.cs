/*
 * Describes one row of a report grid and a chart summary built from such rows. Each row property
 * carries attributes that give its column a localized caption, a width, a sort mode or a cell
 * template for amounts, percentages or sensitive data. The summary holds three series of decimal
 * pairs, each with its own label object. SetInterval fills a label's translated name and range by
 * series letter.
 */
using System;
using System.Collections.Generic;

using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(35332)]
    public class AbcCurveEntityData
    {
        /// <summary>
        /// Both this column and CustomerName pass EntityKeyId as the template's last argument, so
        /// the two cells refer to the same row key.
        /// </summary>
        [DisplayNameLocalized(35295)]
        [ColumnWidth(100)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Id)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "EntityKeyId")]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(35296)]
        [ColumnWidth(250)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string CustomerName { get; set; }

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
        public decimal ProfitValue { get; set; }

        /// <summary>
        /// The percentage columns set no ColumnWidth, unlike the amount columns above.
        /// </summary>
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
        public decimal AbcPercentage { get; set; }

        /// <summary>
        /// Plain text column with only a caption and no width or cell template.
        /// </summary>
        [DisplayNameLocalized(35335)]
        public string Group { get; set; }
    }

    public class AbcCurveEntitySummary
    {
        public class SerieLabel
        {
            public string Name { get; set; }
            /// <summary>
            /// The interval is derived and never stored. A label with IntervalStart 80 and
            /// IntervalEnd 95 reports 15, and the result goes negative when the end is below the
            /// start.
            /// </summary>
            public decimal Interval { get { return IntervalEnd - IntervalStart; } }
            public decimal IntervalStart { get; set; }
            public decimal IntervalEnd { get; set; }
        }

        /// <summary>
        /// All three labels and lists are created up front, so SetInterval and code that adds
        /// points can use them without null checks.
        /// </summary>
        public AbcCurveEntitySummary()
        {
            SerieALabel = new SerieLabel();
            SerieBLabel = new SerieLabel();
            SerieCLabel = new SerieLabel();

            SerieA = new List<KeyValuePair<decimal, decimal>>();
            SerieB = new List<KeyValuePair<decimal, decimal>>();
            SerieC = new List<KeyValuePair<decimal, decimal>>();
        }

        public SerieLabel SerieALabel { get; set; }

        public SerieLabel SerieBLabel { get; set; }

        public SerieLabel SerieCLabel { get; set; }

        /// <summary>
        /// These are lists of pairs rather than dictionaries, so points keep their order and
        /// repeated keys are allowed.
        /// </summary>
        public List<KeyValuePair<decimal, decimal>> SerieA { get; set; }

        public List<KeyValuePair<decimal, decimal>> SerieB { get; set; }

        public List<KeyValuePair<decimal, decimal>> SerieC { get; set; }

        /// <summary>
        /// Only the exact strings "A", "B" and "C" match, so any other value, such as "a" or null,
        /// changes no label. Each call translates the name again and overwrites both ends;
        /// SetInterval("B", 80, 95) leaves SerieBLabel with an Interval of 15.
        /// </summary>
        public void SetInterval(string serie, decimal start, decimal end)
        {
            switch (serie)
            {
                case "A":
                    SerieALabel.Name = Language.Translate(38899);
                    SerieALabel.IntervalStart = start;
                    SerieALabel.IntervalEnd = end;
                    break;

                case "B":
                    SerieBLabel.Name = Language.Translate(38900);
                    SerieBLabel.IntervalStart = start;
                    SerieBLabel.IntervalEnd = end;
                    break;

                case "C":
                    SerieCLabel.Name = Language.Translate(38901);
                    SerieCLabel.IntervalStart = start;
                    SerieCLabel.IntervalEnd = end;
                    break;
            }
        }
    }
}
