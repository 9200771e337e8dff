/*
 * Implicit values start from None at 0; several come as request and result pairs, such as
 * TableSync and TableSyncResult.
 */
namespace RalnoRa.Entities
{
    public enum CloudMessageKind
    {
        None,
        SyncStarted,
        SyncEnded,
        SyncError,
        RequestSync,
        TableSync,
        TableSyncResult,
        EntitiesSync,
        EntitiesSyncResult,
        RequestEntity,
        SendEntity,
        AlreadyConnected,
        ValidateEntity
    }
}
