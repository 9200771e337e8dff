using System;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// One month of AverageConsumptionByHeadReport: guests, money and the spend per guest.
    /// </summary>
    public class AverageConsumptionByHeadData
    {
        [DisplayNameLocalized("Year")]
        [ColumnWidth(60)]
        public Int32 Year { get; set; }

        [DisplayNameLocalized("Month")]
        [ColumnWidth(60)]
        public Int32 Month { get; set; }

        [DisplayNameLocalized("People")]
        [ColumnWidth(80)]
        [QuantityCellTemplate]
        public Decimal People { get; set; }

        [DisplayNameLocalized("Total")]
        [ColumnWidth(100)]
        [AmountCellTemplate]
        public Decimal Total { get; set; }

        /// <summary>
        /// Total divided by People; left at 0 when People is 0.
        /// </summary>
        [DisplayNameLocalized("Average")]
        [ColumnWidth(100)]
        [AmountCellTemplate]
        public Decimal Average { get; set; }
    }
}
