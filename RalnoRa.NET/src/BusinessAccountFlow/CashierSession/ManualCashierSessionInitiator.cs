/*
 * Never opens a session itself: it only confirms that a cashier-type account already has an open
 * session, and returns a translated error otherwise.
 */
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.CashierSession
{
  public class ManualCashierSessionInitiator : ICashierSessionInitiator
  {
    private readonly CashierAccountSessionProvider _cashierAccountSessionProvider;

    public ManualCashierSessionInitiator(CashierAccountSessionProvider sessionProvider)
    {
      _cashierAccountSessionProvider = sessionProvider;
    }

    public FunctionResponse InitiateCashierSession(CashierAccountOpeningOperation openingCashierAccountOperation)
    {
      var response = new FunctionResponse(true);
      // A null account, a non-cashier account and an already open cashier all return success; only
      // a cashier account without an open session reaches the error.
      if(openingCashierAccountOperation.BusinessAccount == null || openingCashierAccountOperation.BusinessAccount.Type != AccountTypes.cashier || _cashierAccountSessionProvider.IsOpenCashier(openingCashierAccountOperation.BusinessAccount.Id)) return response;

      response.AppendError(Language.Translate(46356, openingCashierAccountOperation.BusinessAccount.ToString()));
      return response;
    }
  }
}
