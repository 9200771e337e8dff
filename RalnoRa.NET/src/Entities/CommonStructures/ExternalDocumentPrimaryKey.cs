namespace RalnoRa.Entities.CommonStructures
{
    using System;

    /// <summary>
    /// The reference of a document from outside the program, "KEYID SERIES/NUMBER". Setting
    /// ConcatenatedString splits it; text that does not have that form is kept as the Expression.
    /// </summary>
    public struct ExternalDocumentPrimaryKey
    {
        private string _raw;

        public string KeyId { get; set; }
        public string Series { get; set; }
        public int Number { get; set; }

        /// <summary>
        /// How the outside document was issued (a SourceBilling letter, e.g. "M" manual or "D"),
        /// and when; a document issued elsewhere keeps its own creation date.
        /// </summary>
        public string SourceBilling { get; set; }
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// True when the reference was read as "KEYID SERIES/NUMBER".
        /// </summary>
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(KeyId); }
        }

        public string ConcatenatedString
        {
            get { return Expression; }
            set
            {
                _raw = value;
                KeyId = null;
                Series = null;
                Number = 0;
                if (string.IsNullOrWhiteSpace(value))
                    return;
                var text = value.Trim();
                int space = text.IndexOf(' ');
                int slash = text.LastIndexOf('/');
                int number;
                if (space > 0 && slash > space && int.TryParse(text.Substring(slash + 1), out number))
                {
                    KeyId = text.Substring(0, space);
                    Series = text.Substring(space + 1, slash - space - 1).Trim();
                    Number = number;
                }
            }
        }

        public string Expression
        {
            get { return KeyId == null ? (_raw ?? string.Empty) : KeyId + " " + Series + "/" + Number; }
        }
    }
}
