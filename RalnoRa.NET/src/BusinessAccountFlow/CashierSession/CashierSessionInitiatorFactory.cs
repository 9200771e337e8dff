using System;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace RalnoRa.BusinessAccountFlow.CashierSession
{
  /// <summary>
  /// Chooses how a closed cashier is opened before a movement, from the account's cashier
  /// control: by hand, by asking the user through the opening requester, or automatically.
  /// </summary>
  public class CashierSessionInitiatorFactory
  {
    private readonly ICashierOpeningRequester _cashierOpeningRequester;
    private readonly BusinessAccountLedgerProvider _ledgerProvider;
    private readonly CashierAccountSessionProvider _sessionProvider;

    public CashierSessionInitiatorFactory(ICashierOpeningRequester cashierOpeningRequester, BusinessAccountLedgerProvider ledgerProvider, CashierAccountSessionProvider sessionProvider)
    {
      _cashierOpeningRequester = cashierOpeningRequester;
      _ledgerProvider = ledgerProvider;
      _sessionProvider = sessionProvider;
    }

    public ICashierSessionInitiator Create(CashierControl cashierControl)
    {
      switch (cashierControl)
      {
        case CashierControl.AutomaticOpening:
          return new AutomaticCashierSessionInitiator(_ledgerProvider, _sessionProvider);
        case CashierControl.RequestOpening:
          return new RequestOpeningCashierSessionInitiator(_cashierOpeningRequester, _sessionProvider);
        default:
          return new ManualCashierSessionInitiator(_sessionProvider);
      }
    }
  }
}
