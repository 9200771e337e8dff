namespace RalnoRa.Framework
{
    public enum MessageButton
    {
        /// <summary>
        /// Values follow the standard message box numbering; 2 is not used.
        /// </summary>
        OK = 0,
        // Result: OK //
        OKCancel = 1,
        // Results: OK, Cancel //
        // Summary:
        //     The message box displays Yes, No, and Cancel buttons.
        YesNoCancel = 3,
        // Results: Yes, No, Cancel //
        // Summary:
        //     The message box displays Yes and No buttons.
        YesNo = 4,
        // Results: Yes, No //
    }
}
