/*
 * Carries database, batch and customer identifiers as plain settable strings.
 */
namespace RalnoRa.Entities
{
    public class SyncConfirmation
    {
        public string DatabaseID { get; set; }
        public string BatchID { get; set; }
        public string CustomerID { get; set; }
    }
}
