namespace RalnoRa.Utils
{
    /// <summary>
    /// Barcode symbologies of an item barcode (ItemBarcodeBE.BarcodeType).
    /// </summary>
    public enum BarcodeType
    {
        EAN13 = 0,
        Code39 = 1,
        UPCA = 2,
        ITF14 = 3
    }
}
