/*
 * Ties an operation detail to one transaction through its Guid.
 */
using System;

namespace RalnoRa.Entities.SyncServer.TransactionalOperations
{
    public interface IOperationDetail
    {
        Guid TransactionId { get; set; }
    }
}
