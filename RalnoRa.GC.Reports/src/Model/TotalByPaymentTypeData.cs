/*
 * Holds one row of totals per payment type, with its id, description, checking-account flag, total
 * amount and terminal, each labelled by a localized resource id.
 */
using System;

using System.ComponentModel;

using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31521)]
    public class TotalByPaymentTypeData
    {
        [DisplayNameLocalized(35150, null)]
        [EntityLinkCellTemplate(typeof(PaymentTypeBE))]
        public long Id { get; set; }

        [DisplayNameLocalized(35151, null)]
        public string Description { get; set; }

        [DisplayNameLocalized(35152, null)]
        public bool SendToCheckingAccount { get; set; }

        [DisplayNameLocalized(35153, null)]
        [AmountCellTemplateAttribute]
        public decimal Total { get; set; }

        /// <summary>
        /// Terminal uses the same label id, width and TerminalBE link as in
        /// TotalByItemGroupPerYearData.
        /// </summary>
        [DisplayNameLocalized(35048, null)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal { get; set; }
    }
}
