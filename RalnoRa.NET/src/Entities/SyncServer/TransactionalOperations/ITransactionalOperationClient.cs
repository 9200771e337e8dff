/*
 * Client contract with StartTransaction and Commit, each returning a Boolean outcome.
 */
using System;

namespace RalnoRa.Entities.SyncServer.TransactionalOperations
{
    public interface ITransactionalOperationClient
    {
        Boolean StartTransaction();
        Boolean Commit();
    }
}
