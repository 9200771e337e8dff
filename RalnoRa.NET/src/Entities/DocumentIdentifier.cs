/*
 * Holds a document's type id, series and number, and converts between them and the text "KEYID
 * SERIES/NUMBER". The string constructor splits the trimmed text at its last space and last slash,
 * parses the two numbers, and finds the type id by looking up the key in
 * GlobalVars.GlobalListXConfigDocumentsTypes. TypeEntity and StringIdentifier search that same
 * list by Type. Both directions depend on the list being loaded: without it, parsed text keeps
 * Type 0 and the output shows the numeric type.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Linq;

    using RalnoRa.Utils;

    /// <summary>
    /// Type, series and number of a document, shown as "KEYID SERIES/NUMBER" (for example
    /// "FT 1/25"), where KEYID is the document type's key.
    /// </summary>
    public class DocumentIdentifier
    {
        public DocumentIdentifier()
        {
        }

        public DocumentIdentifier(int type, int series, int number)
        {
            Type = type;
            Series = series;
            Number = number;
        }

        /// <summary>
        /// Reads an identifier in the form GetIdentifier writes; an unknown type key leaves Type 0
        /// and TypeEntity null.
        /// </summary>
        public DocumentIdentifier(string identifier)
        {
            // Null, empty or blank text leaves every member at its default: Type, Series and
            // Number 0.
            if (string.IsNullOrWhiteSpace(identifier))
                return;
            var text = identifier.Trim();
            int space = text.LastIndexOf(' ');
            int slash = text.LastIndexOf('/');
            // The slash must come after the last space; for "FT 1/25 X" the space is at 7 and the
            // slash at 4, so nothing is read.
            if (space < 0 || slash < space)
                return;
            // The key is everything before the last space, so a key that itself contains spaces
            // stays whole.
            var keyId = text.Substring(0, space).Trim();
            int series, number;
            // For "FT 1/25" the space is at 2 and the slash at 4, giving "1" for the series and
            // "25" for the number. A part that fails to parse stays 0 while the other is still
            // set.
            if (int.TryParse(text.Substring(space + 1, slash - space - 1), out series))
                Series = series;
            if (int.TryParse(text.Substring(slash + 1), out number))
                Number = number;
            // The first type whose KeyId matches exactly is used; a null list or no match leaves
            // Type 0.
            var documentType = GlobalVars.GlobalListXConfigDocumentsTypes?.FirstOrDefault(x => x.KeyId == keyId);
            if (documentType != null)
                Type = documentType.Id;
        }

        public int Type { get; set; }
        public int Series { get; set; }
        public int Number { get; set; }
        public DateTime CreationDate { get; set; }

        public XConfigDocumentsTypesBE TypeEntity
        {
            get { return GlobalVars.GlobalListXConfigDocumentsTypes?.FirstOrDefault(x => x.Id == Type); }
        }

        public string StringIdentifier
        {
            get
            {
                var documentType = TypeEntity;
                // An unknown Type still prints, with its number in place of the key: Type 7,
                // series 1, number 25 gives "7 1/25".
                return documentType == null ? Type + " " + Series + "/" + Number : GetIdentifier(documentType, Series, Number);
            }
        }

        public static string GetIdentifier(XConfigDocumentsTypesBE documentType, int series, int number)
        {
            // documentType is dereferenced directly, so callers pass a type that was found.
            return documentType.KeyId + " " + series + "/" + number;
        }

        public override string ToString()
        {
            return StringIdentifier;
        }
    }
}
