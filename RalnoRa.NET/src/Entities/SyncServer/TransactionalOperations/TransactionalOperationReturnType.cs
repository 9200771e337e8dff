/*
 * Kinds of value an operation returns, numbered from one; zero is unnamed.
 */
namespace RalnoRa.Entities.SyncServer.TransactionalOperations
{
    public enum TransactionalOperationReturnType
    {
        StringReturnType = 1,
        IntReturnType = 2,
        VoidReturnType = 3,
        BoolReturnType = 4
    }
}
