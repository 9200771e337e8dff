namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    using RalnoRa.Business;
    using RalnoRa.Utils;

    /// <summary>
    /// A contract sold to a customer (table ItemContractRecord): the item and document line it
    /// came from, how long it runs, how much it may be worth and how much was used (TotalValue),
    /// with the use of each component in Details.
    /// </summary>
    public class ItemContractRecord
    {
        public ItemContractRecord()
        {
            Details = new List<ItemContractDetailRecord>();
        }

        public Guid Guid { get; set; }
        public string ItemKeyId { get; set; }
        public string EntityKeyId { get; set; }
        public Guid DocumentGuid { get; set; }
        public Guid DocumentDetailGuid { get; set; }
        public DateTime RecordDate { get; set; }
        public PeriodicityUnity ExpireTimeUnit { get; set; }
        public int ExpireTime { get; set; }
        public DateTime ExpiredDate { get; set; }
        public decimal MaxValue { get; set; }
        public bool TaxInclude { get; set; }
        public decimal TotalValue { get; set; }
        public bool Credited { get; set; }
        public bool FullyCharged { get; set; }
        public bool Inactive { get; set; }
        /// <summary>The contract is used up by its first sale, whatever its lines have left.</summary>
        public bool CloseOnFirstUse { get; set; }
        public List<ItemContractDetailRecord> Details { get; set; }

        /// <summary>
        /// Where the contract stands, by the rule of ItemContractManagerHelper.ContractState.
        /// </summary>
        public ItemContractState State
        {
            get { return ItemContractManagerHelper.ContractState(ExpiredDate, FullyCharged, Inactive, MaxValue, TotalValue); }
        }
    }
}
