/*
 * Use of one component line of a sold contract: its limits, MaxQuantity and MaxValue, set against
 * what has been used so far, TotalQuantity and TotalValue.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Business;
    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ItemContractDetailRecord
    {
        public Guid Guid { get; set; }
        public string ComponentKeyId { get; set; }
        public string ComponentStringHolder { get; set; }
        public ItemContractDetailType DetailType { get; set; }
        public decimal MaxQuantity { get; set; }
        public decimal MaxValue { get; set; }
        public Guid RecordGuid { get; set; }
        public decimal TotalQuantity { get; set; }
        public decimal TotalValue { get; set; }

        /// <summary>
        /// Whether the line is used up, by the rule of ItemContractManagerHelper.ContractDetailState.
        /// </summary>
        public ItemContractDetailState State
        {
            // Computed on every read from the four numbers and never stored, so updating a total
            // changes State at once.
            get { return ItemContractManagerHelper.ContractDetailState(MaxQuantity, TotalQuantity, MaxValue, TotalValue); }
        }
    }
}
