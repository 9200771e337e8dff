namespace RalnoRa.Utils
{
    /// <summary>
    /// The audit of records (table RecordAudit): the operations an entry's OperationType names.
    /// </summary>
    public static class RecordAuditManager
    {
        public enum Operations
        {
            Insert,
            Update,
            Delete
        }
    }
}
