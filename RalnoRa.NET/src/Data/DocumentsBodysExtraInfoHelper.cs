namespace RalnoRa.Data
{
    /// <summary>
    /// Helper for the extra values of document lines (table DocumentsBodysExtraInfo) that
    /// SalesDocumentProvider holds. Its callers use none of its members yet: the provider reads
    /// and removes those rows itself.
    /// </summary>
    public class DocumentsBodysExtraInfoHelper
    {
    }
}
