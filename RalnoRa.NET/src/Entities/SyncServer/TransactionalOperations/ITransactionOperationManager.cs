/*
 * Contract for running transactional operations. Commands are wrapped into messages tagged with a
 * transaction Guid and then sent. Replies are built either from a command's result or from an
 * error string. SetReceiver takes an untyped object.
 */
using System;
using RalnoRa.Interfaces;

namespace RalnoRa.Entities.SyncServer.TransactionalOperations
{
    public interface ITransactionOperationManager
    {
        void Execute(ITransactionalOperationMessage message);
        void SetReceiver(object value);
        /// <summary>
        /// T links the returned value's type to the command's result type.
        /// </summary>
        T SendCommandWithResult<T>(ICommandWithResult<T> command, Guid transactionId);
        void SendCommand(System.Windows.Input.ICommand command, Guid transactionId);
        ITransactionalOperationMessageResponse BuildErrorResponse(ITransactionalOperationMessage operationMessage, string message);
        ITransactionalOperationMessageResponse BuildResponseFromCommandResult<R>(ITransactionalOperationMessage operationMessage, ICommandWithResult<R> command);
        ITransactionalOperationMessage BuildMessageFromCommand(System.Windows.Input.ICommand command, Guid transactionId);
        ITransactionalOperationMessage BuildMessageFromCommandWithResult<R>(ICommandWithResult<R> command, Guid transactionId);
    }
}
