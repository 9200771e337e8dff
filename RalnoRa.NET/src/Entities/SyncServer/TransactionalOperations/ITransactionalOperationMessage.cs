/*
 * Outgoing transactional message: the command and its type as strings, the transaction Guid, a
 * manager identifier, and read-only operation and return kinds. MakeDeliverable produces a
 * DeliverableMessage from it.
 */
using System;

namespace RalnoRa.Entities.SyncServer.TransactionalOperations
{
    public interface ITransactionalOperationMessage : ISynchronousNetworkMessage
    {
        String Command { get; set; }
        String CommandType { get; set; }
        TransactionalOperationReturnType OperationReturnType { get; }
        TransactionalOperationType OperationType { get; }
        Guid TransactionId { get; set; }
        DeliverableMessage MakeDeliverable();
        String ManagerIdentifier { get; set; }
    }
}
