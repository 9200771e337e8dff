/*
 * Operation kinds: start, commit or an ordinary operation, numbered from one.
 */
namespace RalnoRa.Entities.SyncServer.TransactionalOperations
{
    public enum TransactionalOperationType
    {
        StartTransaction = 1,
        Commit = 2,
        BaseOperation = 3
    }
}
