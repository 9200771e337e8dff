/*
 * Opens a cashier session when one is needed. If the account has no open session, it saves a new
 * session built from the opening operation and then records the matching ledger entry. A
 * translated error is added only when the ledger save returns false.
 */
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.CashierSession
{
  public class AutomaticCashierSessionInitiator : ICashierSessionInitiator
  {
    private readonly CashierAccountSessionProvider _cashierAccountSessionProvider;
    private readonly BusinessAccountLedgerProvider _businessAccountLedgerProvider;

    public AutomaticCashierSessionInitiator(BusinessAccountLedgerProvider ledgerProvider, CashierAccountSessionProvider sessionProvider)
    {
      _cashierAccountSessionProvider = sessionProvider;
      _businessAccountLedgerProvider = ledgerProvider;
    }

    public FunctionResponse InitiateCashierSession(CashierAccountOpeningOperation openingCashierAccountOperation)
    {
      var response = new FunctionResponse(true);
      // If the cashier is already open, nothing is written and the caller still gets a successful
      // response.
      if (_cashierAccountSessionProvider.IsOpenCashier(openingCashierAccountOperation.BusinessAccount.Id)) return response;
      
      // The session is written before the ledger entry; only the ledger save's boolean result can
      // turn into an error.
      _cashierAccountSessionProvider.Save(openingCashierAccountOperation.ToCashierAccountSession());
      if (!_businessAccountLedgerProvider.Save(openingCashierAccountOperation.ToBusinessAccountLedger())) response.AppendError(Language.Translate(46355, openingCashierAccountOperation.BusinessAccount.ToString()));

      return response;
    }
  }
}
