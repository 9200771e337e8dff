/*
 * Saves a single cashier transaction produced inside a sales operation. For that one operation it
 * runs the same checks as the composer operator: the account is present, authorized and
 * balance-verified, and a cashier session is started through the injected initiator. It returns an
 * error response at the first failure. It then writes one ledger entry inside a transaction.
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
    public class CashierAccountTransactionInSalesOperationOperator : BusinessAccountFlowOperator
    {
        private readonly BusinessAccountLedgerProvider _businessAccountLedgerProvider;
        private readonly ICashierSessionInitiator _cashierSessionInitiator;
        private readonly ISqlDA _dbContext;

        public CashierAccountTransactionInSalesOperationOperator(IBusinessAccountPasswordRequester passwordRequester,
            ICashierSessionInitiator sessionInitiator,
            BusinessAccountLedgerProvider ledgerProvider,
            ISqlDA dbContext) : base(passwordRequester)
        {
            _businessAccountLedgerProvider = ledgerProvider;
            _cashierSessionInitiator = sessionInitiator;
            _dbContext = dbContext;
        }

        public override FunctionResponse SaveBusinessAccountFlowOperation(BusinessAccountFlowOperation operation)
        {
            var response = new FunctionResponse(true)
            {
                CanShowErrorMessage = true
            };

            var transactionInSalesOperation = ConvertBusinessAccountFlowOperation<CashierAccountTransactionInSalesOperation>(operation);

            // Checked before the steps that use the account.
            if (transactionInSalesOperation.BusinessAccount == null)
            {
                response.AppendError(Language.Translate(46354));
                return response;
            }

            if (!AuthorizeAccount(transactionInSalesOperation))
            {
                response.AppendError(Language.Translate(46353,operation.BusinessAccount.ToString()));
                return response;
            }

            string balanceAccountVerificationResponseErrorMessage;
            if (!VerifyAccountBalance(transactionInSalesOperation, out balanceAccountVerificationResponseErrorMessage))
            {
                response.AppendError(balanceAccountVerificationResponseErrorMessage);
                return response;
            }

            // A null result from the initiator keeps the initial success response, which is then
            // returned after saving.
            response = _cashierSessionInitiator.InitiateCashierSession(transactionInSalesOperation.ToCashierAccountDestinationOpeningOperation()) ?? response;

            if (response != null && !response.Success)
            {
                return response;
            }

            try
            {
                // Only the ledger save runs inside the transaction; the session start above does
                // not.
                _dbContext.StartTransaction();

                _businessAccountLedgerProvider.Save(transactionInSalesOperation.ToBusinessAccountLedger());

                _dbContext.CommitTransaction();
                // Returns the response from session start, or the initial success response if the
                // initiator returned null.
                return response;
            }
            catch (Exception)
            {
                // Any exception from the save or the commit triggers a rollback and is rethrown
                // unchanged.
                _dbContext.RollbackTransaction();
                throw;
            }
        }
    }
}
