/*
 * Reply to a transactional message. It carries the command text and type, the transaction Guid, a
 * Boolean Status, the answering server's identity and two separate Guid identifiers, and it can
 * produce a DeliverableMessage.
 */
using System;

namespace RalnoRa.Entities.SyncServer.TransactionalOperations
{
    public interface ITransactionalOperationMessageResponse
    {
        String Command { get; set; }
        String CommandType { get; set; }
        Guid Identifier { get; set; }
        Guid MessageIdentifier { get; set; }
        Boolean Status { get; set; }
        TransactionalOperationReturnType OperationReturnType { get; }
        TransactionalOperationType OperationType { get; }
        ServerIdentifier ServerIdentity { get; set; }
        Guid TransactionId { get; set; }
        DeliverableMessage MakeDeliverable();
    }
}
