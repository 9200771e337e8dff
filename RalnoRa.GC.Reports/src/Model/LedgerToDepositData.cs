/*
 * Holds one row of ledger-to-deposit data; each property carries a localized display name,
 * CreationDate and BalanceType are marked for filtering, and BalanceType and Amount are shown
 * through their own cell templates.
 */
using System;
using System.Collections.Concurrent;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using System.Dynamic;
using RalnoRa.Framework;



namespace RalnoRa.GC.Reports.Model
{
    public class LedgerToDepositData
    {
        [DisplayNameLocalized(20051)]
        public String Comments { get; set; }
        
        [DisplayNameLocalized(8656)]
        [BrowsableFlags(BrowsableFlagTypes.Filter)]
        public DateTime CreationDate { get; set; }

        [DisplayNameLocalized(5048)]
        public DateTime PaymentDate { get; set; }

        [BalanceTypeCellTemplate]
        [DisplayNameLocalized(35196)]
        [BrowsableFlags(BrowsableFlagTypes.Filter)]
        public Int32 BalanceType { get; set; }


        [AmountCellTemplate]
        [DisplayNameLocalized(14467)]
        public Decimal Amount { get; set; }
    }
}
