namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A barcode symbology an item barcode can have.
    /// </summary>
    public class ItemBarcodeTypeBE
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
