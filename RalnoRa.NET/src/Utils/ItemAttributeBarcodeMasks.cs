using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// The barcode masks of items with attributes (GlobalVars.ItemAttributeMaskManager). A mask
    /// reads: prefix, the item's own code (VariableLength digits), one segment per attribute of
    /// BarcodeDigits digits holding the chosen value's id, and an optional check digit.
    /// </summary>
    public class ItemAttributeBarcodeMasks
    {
        public List<ItemAttributeBarcodeMask> Masks { get; set; } = new List<ItemAttributeBarcodeMask>();

        /// <summary>
        /// The barcode of an item with the given attribute values: the item's barcode followed by
        /// the values' segments of the mask that fits it (its length is the mask's ItemKeyLength
        /// and it starts with the mask's prefix), plus the EAN check digit when the mask uses one.
        /// With no fitting mask, or no attributes, the item's barcode is returned unchanged.
        /// </summary>
        public string GetBarcode(string itemBarcode, List<ItemAttributeElement> attributes)
        {
            if (string.IsNullOrEmpty(itemBarcode) || attributes == null || attributes.Count == 0)
                return itemBarcode;

            var mask = Masks.FirstOrDefault(m => m.ItemKeyLength == itemBarcode.Length
                && (string.IsNullOrWhiteSpace(m.Prefix) || itemBarcode.StartsWith(m.Prefix)));
            if (mask == null)
                return itemBarcode;

            if (mask.Attributes == null || mask.Attributes.Count == 0)
                mask.FillListAttributes();

            string barcode = itemBarcode;
            foreach (ItemAttribute attribute in mask.Attributes)
            {
                var element = attributes.FirstOrDefault(x => x.ItemAttributeId == attribute.Id);
                string segment = element == null ? string.Empty : element.ItemAttributeValueId.ToString();
                // The value id fills the segment from the right; a longer id keeps its last digits.
                if (segment.Length > attribute.BarcodeDigits)
                    segment = segment.Substring(segment.Length - attribute.BarcodeDigits);
                barcode += segment.PadLeft(attribute.BarcodeDigits, '0');
            }

            if (mask.UseCheckDigit)
                barcode += CheckDigit(barcode);

            return barcode;
        }

        /// <summary>
        /// EAN/UPC check digit: from the right, digits weigh 3 and 1 in turn; the digit brings the
        /// sum to a multiple of 10. Characters that are not digits count as 0.
        /// </summary>
        private static int CheckDigit(string code)
        {
            int sum = 0;
            for (int i = 0; i < code.Length; i++)
            {
                char c = code[code.Length - 1 - i];
                int digit = char.IsDigit(c) ? c - '0' : 0;
                sum += (i % 2 == 0) ? digit * 3 : digit;
            }
            return (10 - sum % 10) % 10;
        }
    }
}
