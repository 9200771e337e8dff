/*
 * Tracks a cashier account's session from StartDate to an optional EndDate, with its balance,
 * salesman ids and an ownership flag.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class CashierAccountSession
    {
        public decimal Balance { get; set; }
        public int CashierAccountId { get; set; }
        public int CloseSalesmanId { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Each new instance gets a fresh Guid, so a session filled from storage keeps a new one
        /// unless it is overwritten; declarations refer to the session by this Guid.
        /// </summary>
        public Guid Guid { get; set; } = Guid.NewGuid();
        public int Id { get; set; }
        public bool IsSessionOwner { get; set; }
        public int OpenSalesmanId { get; set; }
        public int SalesmanId { get; set; }
        public DateTime StartDate { get; set; }
    }
}
