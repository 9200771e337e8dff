namespace RalnoRa.Entities
{
    /// <summary>
    /// A record of an extra table (ExtraFieldRegistryId) that a document, or one of its lines
    /// (DetailGuid), refers to (table DocumentExtraFieldReference); BaseTypeName names the
    /// document class.
    /// </summary>
    public class DocumentExtraFieldReference
    {
        public int Id { get; set; }
        public string DocGuid { get; set; }
        public string DetailGuid { get; set; }
        public string BaseTypeName { get; set; }
        public int ExtraFieldRegistryId { get; set; }
    }
}
