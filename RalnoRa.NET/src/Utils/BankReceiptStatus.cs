using RalnoRa.Resources;

namespace RalnoRa.Utils {
    /// <summary>
    /// Estados de um recibo de multibanco 
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum BankReceiptStatus {
        /// <summary>
        /// All = -1 lies outside the statuses 0 to 6 and has no display name, unlike every other
        /// member.
        /// </summary>
        All = -1,
        [EnumDisplayName(33890)]
        Issued = 0,
        [EnumDisplayName(33891)]
        Remitted = 1,
        [EnumDisplayName(33892)]
        Paid = 2,
        [EnumDisplayName(33893)]
        Returned = 3,
        [EnumDisplayName(33894)]
        Void = 4,
        [EnumDisplayName(38607)]
        ManuallyPaid = 5,
        [EnumDisplayName(38856)]
        ReturnedWithError = 6,
        // Other names of the same statuses, paired by the phrase that labels them in the lists.
        Ignored = Issued,
        Pending = Remitted,
        Included = Paid,
        Expired = Returned,
        Waiting = ManuallyPaid,
        Cancelled = ReturnedWithError,
    }
}
