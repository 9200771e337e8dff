using System;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.ChartReports
{
    /// <summary>
    ///     Class holding the data of a chart report.
    /// </summary>
    public class TopLedgersByHeadingData
    {
        /// <summary>
        /// The key holds a display name, not an id, even though its name reads as an id.
        /// </summary>
        [DisplayNameLocalized(31456)]
        [AccountHeadingCellTemplate]
        [ColumnWidth(150)]
        public string KeyId { get; set; }

        [DisplayNameLocalized(14467)]
        [AmountCellTemplate]
        [ColumnWidth(75)]
        public decimal Total { get; set; }
    }
}
