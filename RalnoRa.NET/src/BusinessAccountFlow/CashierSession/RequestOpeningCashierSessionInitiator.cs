/*
 * Hands the opening of a cashier to an ICashierOpeningRequester. When the account's cashier is not
 * already open, it asks the requester to open it and turns a false answer into a translated error.
 * Its responses are flagged so callers may display that error.
 */
using System;
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.CashierSession
{
  public class RequestOpeningCashierSessionInitiator : ICashierSessionInitiator
  {
    private readonly ICashierOpeningRequester _cashierOpeningRequester;
    private readonly CashierAccountSessionProvider _cashierAccountSessionProvider;

    public RequestOpeningCashierSessionInitiator(ICashierOpeningRequester cashierOpeningRequester, CashierAccountSessionProvider sessionProvider)
    {
      // The requester is required up front, so InitiateCashierSession can call it without a null
      // check; the session provider is not checked here.
      if(cashierOpeningRequester == null) throw new ArgumentNullException("cashierOpeningRequester");
      _cashierOpeningRequester = cashierOpeningRequester;
      _cashierAccountSessionProvider = sessionProvider;
    }

    public FunctionResponse InitiateCashierSession(CashierAccountOpeningOperation openingCashierAccountOperation)
    {
      var response = new FunctionResponse(true) { CanShowErrorMessage = true };
      // An open cashier returns success without asking the requester.
      if (_cashierAccountSessionProvider.IsOpenCashier(openingCashierAccountOperation.BusinessAccount.Id)) return response;
      var businessAccount = openingCashierAccountOperation.BusinessAccount;
      if (!_cashierOpeningRequester.RequestOpening(openingCashierAccountOperation))
        response.AppendError(Language.Translate(46357, businessAccount.ToString()));

      return response;
    }
  }
}
