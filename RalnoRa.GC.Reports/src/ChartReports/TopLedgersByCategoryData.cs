/*
 * One chart row pairing a category key with its decimal total; attributes give each column a
 * localized title, cell template and width.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.ChartReports
{
	public class TopLedgersByCategoryData
	{
        [DisplayNameLocalized(31456)]
        [AccountCategoryCellTemplate]
        [ColumnWidth(150)]
        public string KeyId { get; set; }

        [DisplayNameLocalized(14467)]
        [AmountCellTemplate]
        [ColumnWidth(75)]
        public decimal Total { get; set; }
    }
}
