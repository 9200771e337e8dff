namespace RalnoRa.Framework
{
    /// <summary>
    /// One field of a table import: the model property it fills, its caption, and the column of
    /// the source that feeds it (null when not mapped).
    /// </summary>
    public class ImportDataField
    {
        public string Name { get; set; }

        public string Caption { get; set; }

        public string SourceColumn { get; set; }

        /// <summary>
        /// The field identifies an existing record (rows with a known key update it).
        /// </summary>
        public bool IsKey { get; set; }

        public bool Required { get; set; }
    }
}
