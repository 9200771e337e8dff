using System;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// The state of an item contract and of its details, worked out from their limits and what was
    /// used of them.
    /// </summary>
    public static class ItemContractManagerHelper
    {
        /// <summary>
        /// Inactive first, then past its expiry date (none: DateTime.MinValue), then its maximum
        /// value spent (no maximum: 0); a contract still in force is Valid once fully charged and
        /// TemporaryValid until then.
        /// </summary>
        public static ItemContractState ContractState(DateTime expiredDate, bool fullyCharged, bool inactive, decimal maxValue, decimal spentAmount)
        {
            if (inactive)
            {
                return ItemContractState.Inactive;
            }
            if (expiredDate != DateTime.MinValue && expiredDate.Date < DateTime.Today)
            {
                return ItemContractState.ExpiredDate;
            }
            if (maxValue > 0 && spentAmount >= maxValue)
            {
                return ItemContractState.ExpiredAmount;
            }
            return fullyCharged ? ItemContractState.Valid : ItemContractState.TemporaryValid;
        }

        /// <summary>
        /// A detail whose quantity or amount limit (0: none) is used up has expired by that limit.
        /// </summary>
        public static ItemContractDetailState ContractDetailState(decimal limitQuantity, decimal spentQuantity, decimal limitAmount, decimal spentAmount)
        {
            if (limitQuantity > 0 && spentQuantity >= limitQuantity)
            {
                return ItemContractDetailState.ExpiredQuantity;
            }
            if (limitAmount > 0 && spentAmount >= limitAmount)
            {
                return ItemContractDetailState.ExpiredAmount;
            }
            return ItemContractDetailState.Valid;
        }
    }
}
