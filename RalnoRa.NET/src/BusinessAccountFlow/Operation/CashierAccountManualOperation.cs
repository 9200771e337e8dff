/*
 * Represents a manual inlet, outlet or depletion on a cashier account. The movement type fixed at
 * construction drives the balance type, through GetCorrespondingBalanceType, and the default
 * comment, through its display name. The account comes from the default getter using the user and
 * terminal, or else from the record's cashier account.
 */
using System.Linq;
using RalnoRa.BusinessAccountFlow.Utils;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public class CashierAccountManualOperation : CashierAccountOperation
    {
        private readonly CashierMovementType _cashierMovementType;

        public CashierAccountManualOperation(CashierMovementType cashierMovementType, CashierAccountOperationRecord cashierOperationRecord, BusinessAccountGetterByDefaultEntityConfiguration defaultAccountGetter)
            : base(cashierOperationRecord, defaultAccountGetter)
        {
            // Any other movement type is rejected at construction, so MovementType always holds
            // one of the three manual movements the ledger extension and the balance type know.
            if (!new[] { CashierMovementType.Inlet, CashierMovementType.Outlet, CashierMovementType.Depletion }.Contains(cashierMovementType))
            {
                throw new System.ArgumentException("cashierMovementType is invalid here!");
            }

            this._cashierMovementType = cashierMovementType;
        }

        public BusinessAccount ExtraBusinessAccount { get; set; }
        public int Id { get; set; }

        public override BalanceTypes BalanceType
        {
            get
            {
                return this._cashierMovementType.GetCorrespondingBalanceType();
            }
        }
        public override CashierMovementType MovementType
        {
            get
            {
                return _cashierMovementType;
            }
        }

        public AccountHeadingBE AccountHeading { get; set; }
        public AccountCategoriesBE AccountCategory { get; set; }

        protected override string GetDefaultOperationComment()
        {
            // The default comment is the movement type's display name, so any explicit Comments
            // value replaces it entirely.
            return Extensions.GetEnumDisplayName(_cashierMovementType);
        }

        protected override BusinessAccount GetDefaultBusinessAccount()
        {
            // Uses the base configuration, whose constructor flag is false, instead of the global
            // offline flag that the closure and destination opening pass.
            return DefaultBusinessAccountEntityConfigurationInOperation != null ? DefaultBusinessAccountGetter.GetDefaultBusinessAccount(this.DefaultBusinessAccountEntityConfigurationInOperation) : null;
        }
    }
}
