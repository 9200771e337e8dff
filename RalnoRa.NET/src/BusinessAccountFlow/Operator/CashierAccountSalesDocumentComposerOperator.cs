/*
 * Saves a sales document whose payments may reach several cashier accounts.
 * SaveBusinessAccountFlowOperation unwraps the composer and runs its checks in a fixed order:
 * every operation has an account, authorization, balance, then cashier session start. It returns
 * at the first failure. Only after that does it open a database transaction, delete the ledger
 * entries of a document being edited, write one ledger entry per operation, and commit or roll
 * back. The checks use the composer's subset of operations with different accounts, while the
 * ledger receives all of its operations.
 */
using System;
using RalnoRa.BusinessAccountFlow.Authorization;
using RalnoRa.BusinessAccountFlow.CashierSession;
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.Data;
using RalnoRa.Entities;
using System.Linq;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.Operator
{
    public class CashierAccountSalesDocumentComposerOperator<T> : BusinessAccountFlowOperator
        where T : CashierAccountSalesDocumentOperation
    {
        private readonly BusinessAccountLedgerProvider _businessAccountLedgerProvider;
        private readonly CashierSessionInitiatorFactory _cashierSessionInitiatorFactory;
        /// <summary>
        /// The shared data context; its transaction must wrap both the deletion and the saves
        /// below.
        /// </summary>
        private readonly ISqlDA _dbContext;

        public CashierAccountSalesDocumentComposerOperator(IBusinessAccountPasswordRequester passwordRequester,
            BusinessAccountLedgerProvider businessAccountLedgerProvider,
            CashierSessionInitiatorFactory cashierSessionInitiatorFactory,
            ISqlDA dbContext) : base(passwordRequester)
        {
            _businessAccountLedgerProvider = businessAccountLedgerProvider;
            _dbContext = dbContext;
            _cashierSessionInitiatorFactory = cashierSessionInitiatorFactory;
        }

        public override FunctionResponse SaveBusinessAccountFlowOperation(BusinessAccountFlowOperation operation)
        {
            var salesDocumentOperationComposer = ConvertBusinessAccountFlowOperation<CashierAccountSalesDocumentOperationsComposer<T>>(operation);

            // Runs before the steps that dereference BusinessAccount, since authorization messages
            // call ToString on it and session start reads its CashierControl.
            var response = ValidateForNonexistentCashiersInOperation(salesDocumentOperationComposer);
            if (response != null && !response.Success)
            {
                return response;
            }

            // This subset feeds authorization, balance checks and session start, while the saving
            // step below uses the full list from GetCashierAccountSalesDocumentOperations.
            var salesDocumentOperationsWithDifferentBusinesAccount = salesDocumentOperationComposer.GetSalesDocumentOperationsWithDifferentBusinessAccounts();

            var authorizedSaleDocumentResponse = AuthorizeSalesDocumentOperations(salesDocumentOperationsWithDifferentBusinesAccount);

            if (authorizedSaleDocumentResponse != null && !authorizedSaleDocumentResponse.Success)
            {
                return authorizedSaleDocumentResponse;
            }

            var verifyBalanceAccountResponse = VerifyAccountBalance(salesDocumentOperationComposer.GetSalesDocumentOperationsWithDifferentBusinessAccounts());

            if (verifyBalanceAccountResponse != null && !verifyBalanceAccountResponse.Success)
            {
                return verifyBalanceAccountResponse;
            }

            // Session start happens before the transaction begins, so the rollbacks below do not
            // cover it.
            var cashierSessionInitiatorResponse = InitiateSalesDocumentOperationsSession(salesDocumentOperationsWithDifferentBusinesAccount);

            if (cashierSessionInitiatorResponse != null && !cashierSessionInitiatorResponse.Success)
            {
                return cashierSessionInitiatorResponse;
            }

            try
            {
                _dbContext.StartTransaction();

                // When editing, the old entries are deleted inside the transaction, so a failed
                // save brings them back on rollback instead of leaving the document without
                // entries.
                if (!salesDocumentOperationComposer.IsNewSalesDocumentOperation)
                {
                    _businessAccountLedgerProvider.DeleteByDocumentGuid(salesDocumentOperationComposer.ExistingSalesDocumentOperationGuid);
                }

                var salesDocumentOperationsInAllBusinessAccount = salesDocumentOperationComposer.GetCashierAccountSalesDocumentOperations();

                var saveSalesDocumentOperationResponse = SaveSalesDocumentOperations(salesDocumentOperationsInAllBusinessAccount);

                if (saveSalesDocumentOperationResponse != null && !saveSalesDocumentOperationResponse.Success)
                {
                    _dbContext.RollbackTransaction();
                    return saveSalesDocumentOperationResponse;
                }

                _dbContext.CommitTransaction();
                return saveSalesDocumentOperationResponse;
            }
            catch (Exception)
            {
                // Rolls back on any exception, then rethrows with the original stack trace.
                _dbContext.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Stops at the first operation that AuthorizeAccount refuses and appends a translated
        /// message naming its account; an empty list yields the initial success response.
        /// </summary>
        private FunctionResponse AuthorizeSalesDocumentOperations(System.Collections.Generic.List<T> salesDocumentOperations)
        {
            var response = new FunctionResponse(true)
            {
                CanShowErrorMessage = true
            };
            foreach (var salesDocumentOperation in salesDocumentOperations)
            {
                if (!AuthorizeAccount(salesDocumentOperation))
                {
                    response.AppendError(Language.Translate(46353,salesDocumentOperation.BusinessAccount.ToString()));
                    return response;
                }
            }

            return response;
        }

        private FunctionResponse VerifyAccountBalance(System.Collections.Generic.List<T> salesDocumentOperations)
        {
            var response = new FunctionResponse(true)
            {
                CanShowErrorMessage = true
            };

            // Hands each operation to the base per-operation check and returns on the first
            // failure with that check's own message, so later operations are not checked.
            foreach (var salesDocumentOperation in salesDocumentOperations)
            {
                string balanceAccountVerificationResponseErrorMessage;
                if (!VerifyAccountBalance(salesDocumentOperation, out balanceAccountVerificationResponseErrorMessage))
                {
                    response.AppendError(balanceAccountVerificationResponseErrorMessage);
                    return response;
                }
            }

            return response;
        }

        private FunctionResponse InitiateSalesDocumentOperationsSession(System.Collections.Generic.List<T> salesDocumentOperations)
        {
            var response = new FunctionResponse(true)
            {
                CanShowErrorMessage = true
            };

            foreach (var salesDocumentOperation in salesDocumentOperations)
            {
                // The initiator is chosen per operation from its account's CashierControl. A null
                // result keeps the previous response: null then failure returns the failure, and
                // null then null returns the initial success.
                response = _cashierSessionInitiatorFactory
                    .Create(salesDocumentOperation.BusinessAccount.CashierControl)
                    .InitiateCashierSession(salesDocumentOperation.ToCashierAccountDestinationOpeningOperation()) ?? response;

                if (response != null && !response.Success)
                {
                    return response;
                }
            }

            return response;
        }

        private FunctionResponse SaveSalesDocumentOperations(System.Collections.Generic.List<T> salesDocumentOperations)
        {
            var response = new FunctionResponse(true)
            {
                CanShowErrorMessage = true
            };

            foreach (var salesDocumentOperation in salesDocumentOperations)
            {
                // Success is overwritten with each Save result on the same response object.
                // Entries already saved stay in place until the caller rolls back.
                response.Success = _businessAccountLedgerProvider.Save(salesDocumentOperation.ToBusinessAccountLedger());

                if (response != null && !response.Success)
                {
                    response.AppendError(Language.Translate(20350));
                    return response;
                }
            }

            return response;
        }

        /// <summary>
        /// Only the first operation without an account is detected, and one translated message is
        /// added however many operations lack one.
        /// </summary>
        private FunctionResponse ValidateForNonexistentCashiersInOperation(
            CashierAccountSalesDocumentOperationsComposer<T> salesDocumentOperationComposer)
        {
            var response = new FunctionResponse(true)
            {
                CanShowErrorMessage = true
            };
            // Each BusinessAccount read repeats the default lookup; null means no forced account,
            // default account or record account was found.
            var salesDocumentsWithInvalidCashier = 
                salesDocumentOperationComposer
                    .GetCashierAccountSalesDocumentOperations()
                    .FirstOrDefault(x => x.BusinessAccount == null);

            if (salesDocumentsWithInvalidCashier != null)
            {
                response.AppendError(Language.Translate(46354));
            }

            return response;
        }
    }
}
