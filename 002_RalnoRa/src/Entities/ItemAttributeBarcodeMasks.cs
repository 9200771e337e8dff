using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The barcode masks of items with attributes. A mask barcode is the item's own code (prefix
    /// and variable part) followed by one segment per attribute of the mask, each the attribute
    /// value's id padded with zeros to the attribute's BarcodeDigits, and an EAN check digit when
    /// the mask uses one (see ItemAttributeBarcodeMask.BarcodeMaskHolder).
    /// </summary>
    public class ItemAttributeBarcodeMasks
    {
        public ItemAttributeBarcodeMasks()
        {
            Masks = new List<ItemAttributeBarcodeMask>();
        }

        public List<ItemAttributeBarcodeMask> Masks { get; set; }

        /// <summary>
        /// The barcode of the item code with these attributes; the item code itself when no mask
        /// fits it (same length as the mask's item part, same prefix) or an attribute of the mask
        /// is missing.
        /// </summary>
        public string GetBarcode(string itemBarcode, List<ItemAttributeElement> attributes)
        {
            if (string.IsNullOrEmpty(itemBarcode) || attributes == null)
                return itemBarcode;

            ItemAttributeBarcodeMask mask = Masks.FirstOrDefault(m => m.ItemKeyLength == itemBarcode.Length
                && (string.IsNullOrWhiteSpace(m.Prefix) || itemBarcode.StartsWith(m.Prefix)));
            if (mask == null)
                return itemBarcode;

            mask.FillListAttributes();
            var barcode = new StringBuilder(itemBarcode);
            foreach (ItemAttribute attribute in mask.Attributes)
            {
                ItemAttributeElement element = attributes.FirstOrDefault(a => a.ItemAttributeId == attribute.Id);
                if (element == null)
                    return itemBarcode;
                string code = element.ItemAttributeValueId.ToString();
                if (code.Length > attribute.BarcodeDigits)
                    return itemBarcode;
                barcode.Append(code.PadLeft(attribute.BarcodeDigits, '0'));
            }

            if (mask.UseCheckDigit)
                barcode.Append(EanCheckDigit(barcode.ToString()));

            return barcode.ToString();
        }

        /// <summary>
        /// The EAN check digit: from the right, digits weigh 3 and 1 in turn; the digit brings the
        /// sum to a multiple of 10. Characters that are not digits count as 0.
        /// </summary>
        private static int EanCheckDigit(string code)
        {
            int sum = 0;
            bool three = true;
            for (int i = code.Length - 1; i >= 0; i--)
            {
                int digit = char.IsDigit(code[i]) ? code[i] - '0' : 0;
                sum += three ? digit * 3 : digit;
                three = !three;
            }
            return (10 - sum % 10) % 10;
        }
    }
}
