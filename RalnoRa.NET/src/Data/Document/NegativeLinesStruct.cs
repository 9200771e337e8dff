namespace RalnoRa.Data.Document
{
    /// <summary>
    /// Identifies a document that holds a line with a negative net amount (see
    /// SaftDocumentProvider.GetNegativeLines).
    /// </summary>
    public struct NegativeLinesStruct
    {
        public int DocumentTypeId;
        public int SerieId;
        public int Number;
    }
}
