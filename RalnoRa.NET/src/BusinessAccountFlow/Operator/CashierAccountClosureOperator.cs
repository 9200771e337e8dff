/*
 * Closes a cashier session. It rejects a missing account and a destination equal to the cashier,
 * authorizes the user on the cashier and on any destination cashier, requires an open session, and
 * runs the blind closure validator. Then, in one transaction, it inserts the card, other and
 * currency declarations, saves the cashier's ledger entry and any destination's entry, and saves
 * the closed session. Any exception rolls the transaction back and is rethrown.
 */
using System;
using RalnoRa.BusinessAccountFlow.Authorization;
using RalnoRa.BusinessAccountFlow.BlindClosure;
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.BusinessAccountFlow.Utils;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.Operator
{
  public class CashierAccountClosureOperator : BusinessAccountFlowOperator
  {
    private readonly ISqlDA _dbContext;
    private readonly IBusinessAccountPasswordRequester _accountPasswordRequester;
    private readonly BlindCashierClosureValidator _blindCashierClosureValidator;
    private readonly CashierAccountSessionProvider _cashierAccountSessionProvider;
    private readonly BusinessAccountLedgerProvider _businessAccountLedgerProvider;
    private readonly CashierAccountSessionDeclarationProvider _cashierAccountSessionDeclarationProvider;

    public CashierAccountClosureOperator(IBusinessAccountPasswordRequester passwordRequester, ISqlDA dbContext, BusinessAccountLedgerProvider ledgerProvider, CashierAccountSessionProvider sessionProvider, CashierAccountSessionDeclarationProvider sessionDeclarationProvider, BlindCashierClosureValidator blindClosureValidator) : base(passwordRequester)
    {
      _dbContext = dbContext;
      // A copy is kept here as well because the destination authorization below builds its own
      // authorizer and needs the requester.
      _accountPasswordRequester = passwordRequester;
      _cashierAccountSessionProvider = sessionProvider;
      _businessAccountLedgerProvider = ledgerProvider;
      _cashierAccountSessionDeclarationProvider = sessionDeclarationProvider;
      _blindCashierClosureValidator = blindClosureValidator;
    }

    public override FunctionResponse SaveBusinessAccountFlowOperation(BusinessAccountFlowOperation operation)
    {
      var cashierClosureOperation = ConvertBusinessAccountFlowOperation<CashierAccountClosureOperation>(operation);
      var response = new CashierCloseOperationResponse(true) { CanShowErrorMessage = true };
     
      if(cashierClosureOperation.BusinessAccount == null)
      {
        response.AppendError(Language.Translate(46360));
        return response;
      }

      // Closing a cashier into itself is rejected before any authorization prompt.
      if (cashierClosureOperation.DestinationCashierAccount != null && cashierClosureOperation.BusinessAccount.Id == cashierClosureOperation.DestinationCashierAccount.Id)
      {
        response.AppendError(Language.Translate(46760));
        return response;
      }
      
      var authorizationResponse = AuthorizeDestinationAndCashierClosureOperation(cashierClosureOperation);
      // Success is read from the merged response, so an authorization error stops the closure
      // here.
      response.Merge(authorizationResponse);
      if (response != null && !response.Success)
        return response;

      // Only a cashier with an open session can be closed.
      if (!_cashierAccountSessionProvider.IsOpenCashier(cashierClosureOperation.BusinessAccount.Id))
      {
        response.AppendError(Language.Translate(46372));
        return response;
      }

      // The validator's result replaces the response built so far, and it is what a successful
      // closure returns.
      response = _blindCashierClosureValidator.ValidateCashierClosureRequest(cashierClosureOperation);
      if (response != null && !response.Success)
        return response;
      try
      {
        // The declarations, the ledger entries and the closed session are written as one unit.
        _dbContext.StartTransaction();
        cashierClosureOperation.CashierSessionClosureDeclaration.CardDeclarations.ForEach(c => { _cashierAccountSessionDeclarationProvider.Insert(c); });
        cashierClosureOperation.CashierSessionClosureDeclaration.OthersDeclarations.ForEach(o => { _cashierAccountSessionDeclarationProvider.Insert(o); });
        cashierClosureOperation.CashierSessionClosureDeclaration.CurrencyDeclarations.ForEach(c => { _cashierAccountSessionDeclarationProvider.Insert(c); });

        _businessAccountLedgerProvider.Save(cashierClosureOperation.GetCurrentBusinessAccountLedger());
        if (cashierClosureOperation.DestinationCashierAccount != null)
          _businessAccountLedgerProvider.Save(cashierClosureOperation.GetDestinationBusinessAccountLedger());

        _cashierAccountSessionProvider.Save(cashierClosureOperation.GetClosedCashierAccountSession(), false);
        _dbContext.CommitTransaction();
        return response;
      }
      catch (Exception)
      {
        // Undoes any partial writes, then rethrows the exception unchanged to the caller.
        _dbContext.RollbackTransaction();
        throw;
      }
    }

    /// <summary>
    /// Checks the cashier first and stops at the first failure; without a destination, only the
    /// cashier is checked.
    /// </summary>
    private FunctionResponse AuthorizeDestinationAndCashierClosureOperation(CashierAccountClosureOperation cashierClosureOperation)
    {
      var response = new FunctionResponse(true) { CanShowErrorMessage = true };
      
      // Check for Cashier account password
      if (!AuthorizeAccount(cashierClosureOperation))
      {
        response.AppendError(Language.Translate(46353, cashierClosureOperation.BusinessAccount.ToString()));
        return response;
      }

      if (cashierClosureOperation.DestinationCashierAccount == null)
      {
        return response;
      }

      var businessAccountAuthorizer = new BusinessAccountAuthorizer(new BusinessAccountAuthorizationSignature
      {
        BusinessAccount = cashierClosureOperation.DestinationCashierAccount,
        User = cashierClosureOperation.User,
      });
      var authorizerResponse = businessAccountAuthorizer.AuthorizeUserToAccessAccount(_accountPasswordRequester);
      if (!authorizerResponse)
      {
        response.AppendError(Language.Translate(46353, cashierClosureOperation.DestinationCashierAccount.ToString()));
        return response;
      }

      return response;
    }
  }
}
