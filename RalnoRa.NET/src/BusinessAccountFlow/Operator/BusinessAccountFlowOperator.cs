/*
 * Base for operators that save business account flow operations. Subclasses implement
 * SaveBusinessAccountFlowOperation and use the protected helpers to cast the incoming operation to
 * its concrete type and to check the user's access to an account through the password requester. A
 * third helper checks the balance the operation would leave against the account's limits. That
 * balance check can show a yes/no prompt, so it blocks on user input.
 */
using System;
using RalnoRa.BusinessAccountFlow.Authorization;
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.Operator
{
  public abstract class BusinessAccountFlowOperator
  {
    private readonly IBusinessAccountPasswordRequester _passwordRequester;
    public abstract FunctionResponse SaveBusinessAccountFlowOperation(BusinessAccountFlowOperation operation);

    protected BusinessAccountFlowOperator(IBusinessAccountPasswordRequester passwordRequester)
    {
      _passwordRequester = passwordRequester;
    }

    /// <summary>
    /// Throws instead of returning null, so callers can use the result without checking it.
    /// </summary>
    protected T ConvertBusinessAccountFlowOperation<T>(BusinessAccountFlowOperation operation) where T : BusinessAccountFlowOperation
    {
      if (operation == null) throw new ArgumentNullException("operation");

      if(!(operation is T)) throw new ArgumentException("T is invalid here!");

      return operation as T;
    }

    /// <summary>
    /// Builds an authorizer for the operation's own account and user only; other accounts, such as
    /// a destination, need their own signature.
    /// </summary>
    protected bool AuthorizeAccount(BusinessAccountFlowOperation operation)
    {
      var businessAccountAuthorizer = new BusinessAccountAuthorizer(new BusinessAccountAuthorizationSignature
      {
        BusinessAccount = operation.BusinessAccount,
        User = operation.User,
      });
      return businessAccountAuthorizer.AuthorizeUserToAccessAccount(_passwordRequester);
    }
    
    /// <summary>
    /// Projects the balance after the operation: a credit adds Amount to the stored total, and any
    /// other balance type subtracts it. For example, a total of 500 with a debit of 200 gives 300.
    /// </summary>
    protected bool VerifyAccountBalance(BusinessAccountFlowOperation operation, out string balanceAccountError, bool verifyMaxBalance = false)
    {
      var businessAccountLedgerProvider = new BusinessAccountLedgerProvider();
      var messageResult = MessageResult.None;
      decimal totalBalance;
      if (operation.BalanceType == BalanceTypes.credit)
        totalBalance = businessAccountLedgerProvider.GetTotalBalanceOfAccount(operation.BusinessAccount.Id) + operation.Amount;
      else
        totalBalance = businessAccountLedgerProvider.GetTotalBalanceOfAccount(operation.BusinessAccount.Id) - operation.Amount;

      // A MaxBalance of zero means no limit. The limit is enforced only when verifyMaxBalance is
      // true, and reaching it exactly already fails: MaxBalance 1000 with a projected 1000 is
      // rejected.
      if (verifyMaxBalance && (totalBalance >= operation.BusinessAccount.MaxBalance && operation.BusinessAccount.MaxBalance != decimal.Zero))
      {
        balanceAccountError = Language.Translate(34341);
        return false;
      }
      // A non-zero WarningBalance that is reached or exceeded asks the user a yes/no question;
      // otherwise messageResult stays None.
      if (totalBalance >= operation.BusinessAccount.WarningBalance && operation.BusinessAccount.WarningBalance != decimal.Zero)
        messageResult = MessageDispatcher.Show(Language.Translate(34337), Language.Translate(34336), MessageButton.YesNo, MessageImage.Question);

      // Only an explicit No rejects the operation. For example, WarningBalance 1000, projected
      // 1200 and the answer No returns false with the account named in the error; Yes lets it
      // proceed.
      if (messageResult == MessageResult.No && (totalBalance >= operation.BusinessAccount.WarningBalance && operation.BusinessAccount.WarningBalance != decimal.Zero))
      {
        balanceAccountError = Language.Translate(46505, operation.BusinessAccount.ToString());
        return false;
      }
      // The out parameter must be assigned on every path, so success returns an empty message.
      balanceAccountError = string.Empty;
      return true;
    }
  }
}
