/*
 * Validates a cashier closure when the terminal has blind closing enabled, and otherwise accepts
 * it unchanged. The total in the closure declaration is compared with the operation amount within
 * the terminal's margin. A mismatch writes a CXLogBE record with declared, sales, movement and
 * difference values, then spends one of the terminal's remaining tries and saves the count back
 * through the terminal provider. On a terminal set to block, requests made with zero tries left
 * are refused outright. A response that still reports success clears the global blind-pending
 * flag.
 */
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.BusinessAccountFlow.Utils;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System;
using System.Linq;
using System.Text;

namespace RalnoRa.BusinessAccountFlow.BlindClosure
{
    public class BlindCashierClosureValidator
    {
        private readonly IEntityProvider<CXLogBE> _cashierLogProvider;
        private readonly IEntityProvider<TerminalBE> _terminalProvider;
        private readonly BusinessAccountLedgerProvider _businessAccountLedgerProvider;

        public BlindCashierClosureValidator(IEntityProvider<CXLogBE> cashierLogProvider, IEntityProvider<TerminalBE> terminalProvider, BusinessAccountLedgerProvider businessAccountLedgerProvider)
        {
            _cashierLogProvider = cashierLogProvider;
            _terminalProvider = terminalProvider;
            _businessAccountLedgerProvider = businessAccountLedgerProvider;
        }

        public CashierCloseOperationResponse ValidateCashierClosureRequest(CashierAccountClosureOperation cashierClosureOperation)
        {
            // The response starts as a success with error display enabled; the steps below only
            // add errors or warnings to it.
            var response = new CashierCloseOperationResponse(true) { CanShowErrorMessage = true };
            var terminal = cashierClosureOperation.Terminal.Clone();
            if (!terminal.BlindClose)
            {
                return response;
            }
            if (HasNoMoreRemainingTriesToCloseCashier(terminal))
            {
                // The terminal is blocked and has no tries left, so the request is rejected at
                // once, without comparing totals or writing a log.
                response.AppendError(Language.Translate(12264));
                return response;
            }
            
            if (DeclaredTotalIsDifferentOfCalculatedTotal(cashierClosureOperation))
            {
                CXLogBE newCxLog = CreateCXLogByClosureOperation(cashierClosureOperation);
                // The log is saved before the try counter changes, so every mismatch is recorded
                // whatever happens to the counter.
                _cashierLogProvider.Save(newCxLog, true);
                if (terminal.CxRemainingTries > 0)
                {
                    // Example: with 2 tries left, a mismatch leaves 1, which is saved to the
                    // terminal and shown at the end of the error message.
                    terminal.CxRemainingTries -= 1;
                    DataOperationsManager.Save(_terminalProvider, terminal, false);
                    var errorMessage = new StringBuilder();
                    errorMessage.Append(Language.Translate(46388));
                    errorMessage.AppendLine(Language.Translate(12262));
                    errorMessage.AppendLine(Language.Translate(12263) + terminal.CxRemainingTries);
                    response.AppendError(errorMessage.ToString());
                }
                else
                {
                    // Reached with no tries left on a terminal that does not block, since a
                    // blocking one was rejected earlier: the counter is refilled from CxTries and
                    // only a warning is added.
                    terminal.CxRemainingTries = terminal.CxTries;
                    DataOperationsManager.Save(_terminalProvider, terminal, false);
                    response.AddWarning(Language.Translate(11002));
                }
            }

            if (response != null && response.Success)
            {
                GlobalVars.GlobalCXBlindPending = false;
            }
            return response;
        }

        private bool DeclaredTotalIsDifferentOfCalculatedTotal(CashierAccountClosureOperation cashierClosureOperation)
        {
            // Credit balances are negated before the comparison. Example: a debit amount of 100, a
            // declared total of 95 and a margin of 3 give an accepted range of 92 to 98, so 100 is
            // a mismatch; a margin of 5 would accept it.
            var calculatedTotal = cashierClosureOperation.BalanceType == BalanceTypes.credit ? -cashierClosureOperation.Amount : cashierClosureOperation.Amount;
            var declaredTotal = cashierClosureOperation.CashierSessionClosureDeclaration.GetTotalDeclared();
            var terminal = cashierClosureOperation.Terminal;
            return calculatedTotal < declaredTotal - (decimal)terminal.CxMargin ||
                   calculatedTotal > declaredTotal + (decimal)terminal.CxMargin;
        }

        private CXLogBE CreateCXLogByClosureOperation(CashierAccountClosureOperation cashierClosureOperation)
        {
            var totalDeclared = cashierClosureOperation.CashierSessionClosureDeclaration.GetTotalDeclared();
            var terminal = cashierClosureOperation.Terminal;
            var cashierAccountSession = cashierClosureOperation.GetClosedCashierAccountSession();
            
            var totalSales = _businessAccountLedgerProvider.GetTotalSalesFromCashierAccountSession(cashierAccountSession);
            var totalSuplyOrSangria = _businessAccountLedgerProvider.GetTotalMovementsFromCashierAccountSession(cashierAccountSession, terminal.TerminalMisc.HideCashierOpeningValue);
            // Difference is declared minus movements minus sales, so 500 declared, 200 in
            // movements and 280 in sales gives 20. Date comes from the application session, while
            // Time is read from the clock.
            var newCxLog = new CXLogBE
            {
                CashierAccountSessionId = cashierAccountSession.Id,
                CloseUser = cashierClosureOperation.User.Id,
                Date = cashierClosureOperation.ApplicationSessionDate,
                Time = DateTime.Now.ToString("HH:mm:ss"),
                Declared = (double)totalDeclared,
                Difference = (double)(totalDeclared - totalSuplyOrSangria - totalSales),
                MovTerminal = terminal.Id,
                CXMovs = (double)totalSuplyOrSangria,
                Sales = (double)totalSales
            };
            return newCxLog;
        }

        private bool HasNoMoreRemainingTriesToCloseCashier(TerminalBE terminal)
        {
            // A null terminal counts as still having tries left.
            return terminal != null && terminal.CxRemainingTries == 0 && terminal.BlockCashier;
        }
    }
}
