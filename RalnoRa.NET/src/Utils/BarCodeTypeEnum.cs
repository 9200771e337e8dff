using RalnoRa.Resources;

namespace RalnoRa.Utils
{
    /// <summary>
    /// How an item's barcode is read (ItemBE.BarcodeType).
    /// </summary>
    public enum EBarcodeType
    {
        [EnumDisplayName(4188)]
        Normal = 0,
        [EnumDisplayName(4189)]
        Value = 1,
        [EnumDisplayName(4190)]
        Quantity = 2,
        [EnumDisplayName(14415)]
        Total = 3,
        /// <summary>
        /// Attributes has the same display argument as Normal, so the two show the same name.
        /// </summary>
        [EnumDisplayName(4188)]
        Attributes = 4,
        /// <summary>
        /// Another name for Attributes: the barcode is the item's mask filled from the line's
        /// attributes.
        /// </summary>
        ItemMask = Attributes,
        [EnumDisplayName(46606)]
        Issue = 5
    }
}
