/*
 * Maps a cashier movement to a ledger balance direction: opening and inlet are credits; outlet,
 * depletion and closing are debits; any other value gives none.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.BusinessAccountFlow.Utils
{
  public static class CashierMovementTypeExtension
  {
    public static BalanceTypes GetCorrespondingBalanceType(this CashierMovementType movementType)
    {
      switch (movementType)
      {
        case CashierMovementType.Opening:
          return BalanceTypes.credit;
        case CashierMovementType.Inlet:
          return BalanceTypes.credit;
        case CashierMovementType.Outlet:
          return BalanceTypes.debit;
        case CashierMovementType.Depletion:
          return BalanceTypes.debit;
        case CashierMovementType.Closing:
          return BalanceTypes.debit;
      }
      // Reached by any value not listed above, including undefined values cast from integers.
      return BalanceTypes.none;
    }
  }
}
