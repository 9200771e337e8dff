/*
 * Records a manual cash-in or cash-out on a cashier business account. The constructor reads the
 * configuration row once from the given database context, and Transact takes the shift and session
 * date from it. Transact builds an operation record from the current user and terminal, fills in a
 * default payment type, and builds the movement flow. It then checks that an account was resolved
 * and that its cashier may take the movement. Finally it picks a session initiator from the
 * account's cashier control and hands the flow to an operator that saves it.
 */
using System;
using System.Linq;
using RalnoRa.BusinessAccountFlow;
using RalnoRa.BusinessAccountFlow.CashierSession;
using RalnoRa.BusinessAccountFlow.Authorization;
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.BusinessAccountFlow.Operator;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Business
{
    public class CashRegisterTransactionManager
    {
        /// <summary>
        /// Loaded in the constructor using IniFile.ConfigID; Transact copies its Shift and
        /// SessionDate into every flow it builds.
        /// </summary>
        private readonly XConfigBE _xconfig;

        private readonly DbUniversal _dbContext;

        /// <summary>
        /// Uses Db.CurrentDatabase as the context.
        /// </summary>
        public CashRegisterTransactionManager() : this(Db.CurrentDatabase) { }
        public CashRegisterTransactionManager(DbUniversal dbContext)
        {
            _dbContext = dbContext;
            _xconfig = new XConfigMemoryHelper(dbContext).Get(IniFile.ConfigID);
        }

        /// <summary>
        /// The response starts out successful and can show error messages. A missing account or a
        /// closed cashier appends an error and returns before anything is saved. ResponseData is
        /// set only on the save path. Any operation other than MoneyIn or MoneyOut throws
        /// NotSupportedException while the flow is built, before these checks run.
        /// </summary>
        public FunctionResponse<CashierAccountManualOperation> Transact(CROperation operation, decimal amount, string comments, BusinessAccount cashierAccount = null, PaymentTypeBE paymentType = null)
        {
            var response = new FunctionResponse<CashierAccountManualOperation>(true)
            {
                CanShowErrorMessage = true
            };

            var accountLedgerProvider = new BusinessAccountLedgerProvider(_dbContext);
            var cashierAccountSessionProvider = new CashierAccountSessionProvider(_dbContext);
            var terminalProvider = new TerminalProvider(_dbContext);
            var businessAccountGetter = new BusinessAccountGetterByDefaultEntityConfiguration(new BusinessAccountProvider(_dbContext));

            var cashierAccountOperationRecord = new CashierAccountOperationRecord(cashierAccount, SystemSettings.CurrentUser, terminalProvider.Get(IniFile.Terminal));

            // With no payment type given, the first global type with mechanism "NU" in the current
            // currency is used; it stays null if none matches.
            if (paymentType == null)
            {
                paymentType = GlobalVars.GlobalListPaymentType.FirstOrDefault(x => x.PaymentMechanism.Equals("NU")
                                                                                    && x.CurrencyId == GlobalVars.GlobalActualCurrency.Id);
            }

            CashierAccountManualOperation flow = new CashierAccountManualOperation(
                GetCashierMovementTypeByCROperation(operation),
                cashierAccountOperationRecord,
                businessAccountGetter
            )
            {
                Shift = _xconfig.Shift,
                Amount = amount,
                ApplicationSessionDate = _xconfig.SessionDate,
                PaymentTypeBE = paymentType,
                Comments = comments,
            };

            // The flow resolves BusinessAccount through the default-configuration getter; null
            // means no account was found.
            if (flow.BusinessAccount == null)
            {
                response.AppendError(Language.Translate(46378));
                return response;
            }

            // Rejected only when all three hold: the account is a cashier-type account, has no
            // open session, and its cashier is not opened automatically. Any other account, or one with an
            // open session, passes on.
            if (!cashierAccountSessionProvider.IsOpenCashier(flow.BusinessAccount.Id)
                && flow.BusinessAccount?.CashierControl != CashierControl.AutomaticOpening
                && flow.BusinessAccount?.Type == AccountTypes.cashier)
            {
                response.AppendError(Language.Translate(46356, new string[] { flow.BusinessAccount.ToString() }));
                return response;
            }

            var cashierSessionInitiatorFactory = new CashierSessionInitiatorFactory(null, accountLedgerProvider, cashierAccountSessionProvider);
            // The initiator depends on the account's CashierControl, so automatic-opening accounts
            // that passed the check above get their session handled here.
            ICashierSessionInitiator initiator = cashierSessionInitiatorFactory.Create((CashierControl)flow.BusinessAccount.CashierControl);
            // No password is asked for this movement.
            var withoutPasswordRequester = new AccountOperationWithoutNeedPasswordRequester();

            BusinessAccountFlowOperator @operator = new CashierAccountManualMovementOperator(
                withoutPasswordRequester,
                initiator,
                accountLedgerProvider,
                _dbContext.Connection()
            );

            // Operator errors are merged into the response, and the flow is returned even when
            // saving failed.
            var responseFromOperator = @operator.SaveBusinessAccountFlowOperation(flow);
            response.Merge(responseFromOperator);

            response.ResponseData = flow;

            return response;
        }

        /// <summary>
        /// Opening, Empty, Sale and Closure have no movement type and reach the throw.
        /// </summary>
        private CashierMovementType GetCashierMovementTypeByCROperation(CROperation cROperation)
        {
            switch (cROperation)
            {
                case CROperation.MoneyIn: return CashierMovementType.Inlet;
                case CROperation.MoneyOut: return CashierMovementType.Outlet;
            }

            throw new NotSupportedException("Operation not implemented in CashRegisterTransactionManager");
        }

        /// <summary>
        /// Only MoneyIn and MoneyOut are accepted by Transact.
        /// </summary>
        public enum CROperation
        {
            Opening = 1,
            MoneyIn = 2,
            MoneyOut = 3,
            Empty = 4,
            Sale = 5,
            Closure = 6,
        }
    }
}
