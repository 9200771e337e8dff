namespace RalnoRa.Data
{
    /// <summary>
    /// Helper for the extra information of the document lines (table DocumentsBodysExtraInfo:
    /// per line, its extra cost). SalesDocumentProvider holds one but calls nothing on it; the
    /// rows are written and removed by the provider itself.
    /// </summary>
    public class DocumentsBodysExtraInfoHelper
    {
    }
}
