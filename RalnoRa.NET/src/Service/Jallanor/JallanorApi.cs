using RalnoRa.Entities;

namespace RalnoRa.Service.Jallanor
{
    /// <summary>
    /// Jallanor DocumentType has values 0 to 2 only. The Saphety DocumentType adds values 3 and 4.
    /// </summary>
    public enum DocumentProcessingStatus
    {
        Finished = 0,
        Error = 1
    }

    public enum DocumentType
    {
        Invoice = 0,
        CreditNote = 1,
        DebitNote = 2
    }
}
