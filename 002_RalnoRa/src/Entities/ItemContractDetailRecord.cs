namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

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
        /// A line is used up when its quantity limit is reached (checked first) or its amount
        /// limit is; a limit of 0 means none.
        /// </summary>
        public ItemContractDetailState State
        {
            get
            {
                if (MaxQuantity != 0 && TotalQuantity >= MaxQuantity)
                    return ItemContractDetailState.ExpiredQuantity;
                if (MaxValue != 0 && TotalValue >= MaxValue)
                    return ItemContractDetailState.ExpiredAmount;
                return ItemContractDetailState.Valid;
            }
        }
    }
}
