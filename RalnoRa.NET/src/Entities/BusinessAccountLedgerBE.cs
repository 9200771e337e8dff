/*
 * Records one movement of a business account: amount, currency and rate, payment type and date,
 * the document it came from, the terminal, shift and user, and whether it is manual or pending.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class BusinessAccountLedgerBE
    {
        public int AccountCategoryId { get; set; }
        public int AccountHeadingId { get; set; }
        public decimal Amount { get; set; }
        public DateTime ApplicationSessionDate { get; set; }
        /// <summary>
        /// Credit or debit for this account; BalanceTypesExtension.GetInverse turns it into the
        /// other side, so credit gives debit, debit gives credit and any other value gives none.
        /// </summary>
        public BalanceTypes BalanceType { get; set; }
        public int BusinessAccountId { get; set; }
        public string Comments { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public int CreationUserId { get; set; }
        public int CurrencyId { get; set; }
        public decimal CurrencyRate { get; set; }
        public string DocReferences { get; set; }
        public Guid DocumentGuid { get; set; }
        public int DocumentNumber { get; set; }
        public int DocumentSerieId { get; set; }
        public int DocumentTypeId { get; set; }
        public string EntityKeyId { get; set; }
        public int EntityType { get; set; }
        public int Id { get; set; }
        public bool IsManual { get; set; }
        public bool IsPending { get; set; }
        public CashierMovementType MovementType { get; set; }
        /// <summary>
        /// An int, 0 until set.
        /// </summary>
        public int OriginalTransferId { get; set; }
        public DateTime PaymentDate { get; set; }
        public int PaymentTypeId { get; set; }
        public int Shift { get; set; }
        public int Terminal { get; set; }
    }
}
