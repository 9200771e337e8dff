/*
 * Holds two integer day counts with no checks on sign or order.
 */
namespace RalnoRa.Entities
{
    public class VoucherSettings
    {
        public int ExpiresAfterNumberOfDays { get; set; }

        public int ActiveAfterNumberOfDays { get; set; }
    }
}
