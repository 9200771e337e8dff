/*
 * Holds one row of the business account totals report: account name, type and two balances, with
 * attributes giving localized header keys, a column width and cell templates.
 */
namespace RalnoRa.GC.Reports.Model
{
    using RalnoRa.Utils;

    public class BusinessAccountData
    {
        [RalnoRa.Utils.DisplayNameLocalized(31236)]
        [ColumnWidth(150)]
        public string Name { get; set; }            //BA Name

        [RalnoRa.Utils.AccountTypeCellTemplate]
        [RalnoRa.Utils.DisplayNameLocalized(322)]
        public int Type { get; set; }             //BA Type

        /// <summary>
        /// Filled from the report query, which counts only ledger rows that are neither pending nor
        /// dated in the future.
        /// </summary>
        [RalnoRa.Utils.DisplayNameLocalized(33538)]
        [RalnoRa.Utils.AmountCellTemplate(true)]
        public decimal EffectiveBalance { get; set; }       //Target Balance (cash balance)
        
        [RalnoRa.Utils.DisplayNameLocalized(33541)]
        [RalnoRa.Utils.AmountCellTemplate(true)]
        public decimal ProjectedBalance { get; set; }
    }
}
