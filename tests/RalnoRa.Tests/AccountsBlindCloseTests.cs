/*
 * Tests a blind cashier close end to end. The constructor opens a session for cashier account 4
 * and books an opening of 50 and sales of 30. SetBlindClose arms terminal 1 with a margin of 2 and
 * a count of tries. Close builds a closure of 80 with one cash declaration and runs it through
 * CashierAccountClosureOperator with a BlindCashierClosureValidator. The tests then read back the
 * session, the terminal's remaining tries, the CX log and GlobalVars.GlobalCXBlindPending to see
 * what a refused or an accepted declaration leaves behind.
 */
using System;
using System.Collections.Generic;
using RalnoRa.BusinessAccountFlow;
using RalnoRa.BusinessAccountFlow.Authorization;
using RalnoRa.BusinessAccountFlow.BlindClosure;
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.BusinessAccountFlow.Operator;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// A blind cashier close (terminal set to BlindClose) through CashierAccountClosureOperator and
    /// its BlindCashierClosureValidator, on a database of the program's own schema.
    /// </summary>
    [Collection("IniFile")]
    public class AccountsBlindCloseTests : DocsSalesDatabase
    {
        private readonly TerminalProvider _terminals;
        private readonly CashierAccountSessionProvider _sessions;
        private readonly BusinessAccountLedgerProvider _ledger;
        /// <summary>
        /// Cashier account 4 is the account the constructor's session and ledger rows belong to,
        /// and Close passes it as the operation's account.
        /// </summary>
        private readonly BusinessAccount _cashier = new BusinessAccount { Id = 4, Type = AccountTypes.cashier };

        public AccountsBlindCloseTests()
        {
            _terminals = new TerminalProvider(_db);
            _sessions = new CashierAccountSessionProvider(_db);
            _ledger = new BusinessAccountLedgerProvider(_db);

            // One session started an hour ago stays open, so GetOpenSession(4) in Close has a
            // session to close and IsOpenCashier(4) starts true.
            _sessions.Save(new CashierAccountSession { CashierAccountId = 4, SalesmanId = 1, OpenSalesmanId = 1, IsSessionOwner = true, StartDate = DateTime.Now.AddHours(-1) });
            // The opening (50) and one sale (30), both credits, make up the 80 the closure is
            // measured against; only the sales row's 30 shows up as the log's Sales.
            _ledger.Save(new BusinessAccountLedgerBE { BusinessAccountId = 4, Amount = 50m, BalanceType = BalanceTypes.credit, MovementType = CashierMovementType.Opening, PaymentTypeId = 1, CreationDate = DateTime.Now.AddMinutes(-50) });
            _ledger.Save(new BusinessAccountLedgerBE { BusinessAccountId = 4, Amount = 30m, BalanceType = BalanceTypes.credit, MovementType = CashierMovementType.sales, PaymentTypeId = 1, CreationDate = DateTime.Now.AddMinutes(-40) });
        }

        /// <summary>
        /// Saves terminal 1 with blind close on, a margin of 2, three tries in all and the given
        /// tries left. The block flag decides whether a cashier who has run out of tries is held
        /// back, as the second test shows with 0 left.
        /// </summary>
        private void SetBlindClose(int remainingTries, bool block)
        {
            var terminal = _terminals.Get(1);
            terminal.BlindClose = true;
            terminal.CxMargin = 2;
            terminal.CxTries = 3;
            terminal.CxRemainingTries = remainingTries;
            terminal.BlockCashier = block;
            _terminals.Save(terminal, false);
        }

        /// <summary>
        /// Closes the 80 counted in the drawer (opening 50 + sales 30) with the cash the cashier declared.
        /// </summary>
        private FunctionResponse Close(decimal declared)
        {
            // The terminal is read again on each call, so the tries that SetBlindClose or an
            // earlier refused close left are what the validator sees.
            var operation = new CashierAccountClosureOperation(new CashierAccountOperationRecord(_cashier, new UserBE { Id = 1, Name = "admin" }, _terminals.Get(1)),
                _sessions.GetOpenSession(4), new BusinessAccountGetterByDefaultEntityConfiguration(new BusinessAccountProvider(_db)))
            {
                Amount = 80m,
                ApplicationSessionDate = DateTime.Today,
                DocumentCurrency = new DocumentCurrencyBE { Id = 1, EuroConvertionRate = 1m },
                CashierSessionClosureDeclaration = new CashierSessionClosureDeclaration
                {
                    CardDeclarations = new List<CashierAccountSessionDeclaration>(),
                    OthersDeclarations = new List<CashierAccountSessionDeclaration>(),
                    CurrencyDeclarations = new List<CashierAccountSessionDeclaration> { new CashierAccountSessionDeclaration { Amount = declared, CurrencyId = 1, PaymentGroupId = 1 } }
                }
            };
            // The validator shares _terminals and _ledger with the test, so its changes to the
            // tries count and balance are read back through the same providers.
            var validator = new BlindCashierClosureValidator(new CXLogProvider(_db), _terminals, _ledger);
            return new CashierAccountClosureOperator(new AccountOperationWithoutNeedPasswordRequester(), _db.Connection(), _ledger, _sessions, new CashierAccountSessionDeclarationProvider(_db), validator)
                .SaveBusinessAccountFlowOperation(operation);
        }

        [Fact]
        public void DeclaredCashOutsideTheMarginIsLoggedAndCostsATryThenACloseWithinItClosesTheSession()
        {
            // Three tries are left and blocking is on. The pending flag is set so the test can see
            // it survive a refusal and be cleared by a success.
            SetBlindClose(3, true);
            GlobalVars.GlobalCXBlindPending = true;

            // Declaring 70 against the 80 expected gives a difference of -10, past the margin of
            // 2, so the close fails, the session stays open and one try is spent (3 to 2).
            Assert.False(Close(70m).Success);
            Assert.True(_sessions.IsOpenCashier(4));
            Assert.Equal(2, _terminals.Get(1).CxRemainingTries);
            var log = new CXLogProvider(_db).GetAll();
            Assert.Single(log);
            Assert.Equal(70d, log[0].Declared);
            Assert.Equal(30d, log[0].Sales);
            Assert.Equal(-10d, log[0].Difference);
            Assert.True(GlobalVars.GlobalCXBlindPending);

            // Declaring 78 is -2 off, inside the margin, so this close succeeds, takes the
            // account's balance to 0 and closes the session. The log still holds one row, so a
            // close within the margin is not logged.
            var response = Close(78m);
            Assert.True(response.Success, string.Join(" | ", response.ErrorList));
            Assert.False(_sessions.IsOpenCashier(4));
            Assert.Equal(0m, _ledger.GetTotalBalanceOfAccount(4));
            Assert.Single(new CXLogProvider(_db).GetAll());
            Assert.False(GlobalVars.GlobalCXBlindPending);
        }

        [Fact]
        public void BlockedCashierWithNoTriesLeftIsRefusedEvenWithTheRightCount()
        {
            // With no tries left and blocking on, even the exact 80 is refused, and nothing is
            // written to the log.
            SetBlindClose(0, true);

            Assert.False(Close(80m).Success);
            Assert.True(_sessions.IsOpenCashier(4));
            Assert.Empty(new CXLogProvider(_db).GetAll());
        }
    }
}
