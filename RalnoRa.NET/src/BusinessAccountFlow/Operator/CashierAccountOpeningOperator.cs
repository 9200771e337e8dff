/*
 * Opens a cashier account, optionally funded from an origin cashier operation. It rejects a
 * missing account or an origin with the same account, then authorizes the user on the destination
 * and on any origin account. In one transaction it creates a session only if none is open, then
 * saves the destination ledger entry and any origin entry, each with its IsNewOpening flag. An
 * exception rolls back and is rethrown.
 */
using System;
using RalnoRa.BusinessAccountFlow.Authorization;
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.Operator
{
  public class CashierAccountOpeningOperator : BusinessAccountFlowOperator
  {
    private readonly ISqlDA _dbContext;
    private readonly CashierAccountSessionProvider _cashierAccountSessionProvider;
    private readonly BusinessAccountLedgerProvider _businessAccountLedgerProvider;

    public CashierAccountOpeningOperator(IBusinessAccountPasswordRequester passwordRequester, BusinessAccountLedgerProvider ledgerProvider, CashierAccountSessionProvider sessionProvider, ISqlDA dbContext) : base(passwordRequester)
    {
      _cashierAccountSessionProvider = sessionProvider;
      _businessAccountLedgerProvider = ledgerProvider;
      _dbContext = dbContext;
    }

    public override FunctionResponse SaveBusinessAccountFlowOperation(BusinessAccountFlowOperation operation)
    {
      var destinationOpening = ConvertBusinessAccountFlowOperation<CashierAccountDestinationOpeningOperation>(operation);
      var response = new FunctionResponse(true) { CanShowErrorMessage = true };
      if (destinationOpening.BusinessAccount == null)
      {
        response.AppendError(Language.Translate(46360));
        return response;
      }

      // The origin operation or its account may be null, so the equality check applies only when
      // both are present.
      if (destinationOpening.OriginOpeningOperation != null && destinationOpening.OriginOpeningOperation.BusinessAccount != null && destinationOpening.BusinessAccount.Id == destinationOpening.OriginOpeningOperation.BusinessAccount.Id)
      {
        response.AppendError(Language.Translate(46760));
        return response;
      }

      // The authorization response replaces the initial one and is returned on success.
      response =  AuthorizeDestinationAndOriginOpeningOperations(destinationOpening);
      if (response != null && !response.Success)
        return response;

      try
      {
        _dbContext.StartTransaction();
        // This check runs inside the transaction, so an already open cashier keeps its session and
        // only receives the ledger entry.
        if (!_cashierAccountSessionProvider.IsOpenCashier(destinationOpening.BusinessAccount.Id))
          _cashierAccountSessionProvider.Save(destinationOpening.ToCashierAccountSession());

        // Each entry is saved with its own operation's IsNewOpening result as the second argument.
        _businessAccountLedgerProvider.Save(destinationOpening.ToBusinessAccountLedger(), destinationOpening.IsNewOpening());
        if (destinationOpening.OriginOpeningOperation != null)
          _businessAccountLedgerProvider.Save(destinationOpening.OriginOpeningOperation.ToBusinessAccountLedger(), destinationOpening.OriginOpeningOperation.IsNewOpening());

        _dbContext.CommitTransaction();
        return response;
      }
      catch (Exception)
      {
        _dbContext.RollbackTransaction();
        throw;
      }
    }

    private FunctionResponse AuthorizeDestinationAndOriginOpeningOperations(CashierAccountDestinationOpeningOperation destinationOpening)
    {
      var response = new FunctionResponse(true) { CanShowErrorMessage = true };

      // Check for Destination Cashier password
      if (!AuthorizeAccount(destinationOpening))
      {
        response.AppendError(Language.Translate(46353, destinationOpening.BusinessAccount.ToString()));
        return response;
      }

      // Check for Origin Cashier password
      if (destinationOpening.OriginOpeningOperation != null)
      {
        // The origin is itself an operation, so the base AuthorizeAccount is reused with the
        // origin's account and user.
        var authorizerResponse = AuthorizeAccount(destinationOpening.OriginOpeningOperation);
        if (!authorizerResponse)
        {
          response.AppendError(Language.Translate(46353, destinationOpening.OriginOpeningOperation.BusinessAccount.ToString()));
          return response;
        }
      }

      return response;
    }
  }
}
