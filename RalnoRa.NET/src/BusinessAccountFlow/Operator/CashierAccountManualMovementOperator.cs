/*
 * Records a manual cash movement on a cashier account, optionally paired with an extra account. It
 * rejects a missing account or an extra account equal to the cashier, authorizes the user on both
 * accounts, and checks the projected balance including the max limit. Next, the injected
 * ICashierSessionInitiator deals with the cashier session. Finally, the ledger entries for the
 * cashier and any extra account are saved in one transaction that rolls back and rethrows on an
 * exception.
 */
using System;
using RalnoRa.BusinessAccountFlow.Authorization;
using RalnoRa.BusinessAccountFlow.CashierSession;
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.Operator
{
  public class CashierAccountManualMovementOperator : BusinessAccountFlowOperator
  {
    private readonly BusinessAccountLedgerProvider _businessAccountLedgerProvider;
    /// <summary>
    /// The injected initiator decides whether a closed cashier is opened automatically, requested,
    /// or refused.
    /// </summary>
    private readonly ICashierSessionInitiator _cashierSessionInitiator;
    private readonly ISqlDA _dbContext;
    private readonly IBusinessAccountPasswordRequester _accountPasswordRequester;

    public CashierAccountManualMovementOperator(IBusinessAccountPasswordRequester passwordRequester, ICashierSessionInitiator sessionInitiator, BusinessAccountLedgerProvider ledgerProvider, ISqlDA dbContext) : base(passwordRequester)
    {
      _businessAccountLedgerProvider = ledgerProvider;
      _cashierSessionInitiator = sessionInitiator;
      _dbContext = dbContext;
      _accountPasswordRequester = passwordRequester;
    }

    public override FunctionResponse SaveBusinessAccountFlowOperation(BusinessAccountFlowOperation operation)
    {
      var response = new FunctionResponse(true) { CanShowErrorMessage = true };
      var accountManualOperation = ConvertBusinessAccountFlowOperation<CashierAccountManualOperation>(operation);

      if(accountManualOperation.BusinessAccount == null)
      {
        response.AppendError(Language.Translate(46360));
        return response;
      }

      if (accountManualOperation.ExtraBusinessAccount != null && accountManualOperation.BusinessAccount.Id == accountManualOperation.ExtraBusinessAccount.Id)
      {
        response.AppendError(Language.Translate(46760));
        return response;
      }

      FunctionResponse authorizationResponse = AuthorizeExtraAndCashierOperation(accountManualOperation);
      // Returns the authorization response itself, whose error names the account that failed.
      if(!authorizationResponse.Success) return authorizationResponse;

      string balanceResponseError;
      // Passing true enables the MaxBalance check; this call may also prompt the user about
      // WarningBalance.
      var isAmountOk = VerifyAccountBalance(accountManualOperation, out balanceResponseError, true);
      if (!isAmountOk)
      {
        response.AppendError(balanceResponseError);
        return response;
      }

      // Session handling runs before the transaction, and a null result keeps the earlier
      // successful response. With AutomaticCashierSessionInitiator, a session and a ledger entry
      // may already be written here, outside the transaction below.
      response = _cashierSessionInitiator.InitiateCashierSession(accountManualOperation.ToCashierAccountDestinationOpeningOperation()) ?? response;
      if (response != null && !response.Success)
        return response;

      try
      {
        // Both ledger entries commit together or not at all.
        _dbContext.StartTransaction();

        _businessAccountLedgerProvider.Save(accountManualOperation.GetCurrentBusinessAccountLedger());
        if (accountManualOperation.ExtraBusinessAccount != null)
          _businessAccountLedgerProvider.Save(accountManualOperation.GetExtraBusinessAccountLedger());

        _dbContext.CommitTransaction();
        return response;
      }
      catch (Exception)
      {
        _dbContext.RollbackTransaction();
        throw;
      }
    }

    /// <summary>
    /// Authorizes the cashier, then the extra account only when one is present; the first failure
    /// returns.
    /// </summary>
    private FunctionResponse AuthorizeExtraAndCashierOperation(CashierAccountManualOperation cashierOperation)
    {
      var response = new FunctionResponse(true) { CanShowErrorMessage = true };

      // Check for Cashier account password
      if (!AuthorizeAccount(cashierOperation))
      {
        response.AppendError(Language.Translate(46353, cashierOperation.BusinessAccount.ToString()));
        return response;
      }

      // Check for Extra account password
      if (cashierOperation.ExtraBusinessAccount != null)
      {
        var businessAccountAuthorizer = new BusinessAccountAuthorizer(new BusinessAccountAuthorizationSignature
        {
          BusinessAccount = cashierOperation.ExtraBusinessAccount,
          User = cashierOperation.User,
        });
        var authorizerResponse = businessAccountAuthorizer.AuthorizeUserToAccessAccount(_accountPasswordRequester);
        if (!authorizerResponse)
        {
          response.AppendError(Language.Translate(46353, cashierOperation.ExtraBusinessAccount.ToString()));
          return response;
        }
      }

      return response;
    }
  }
}
