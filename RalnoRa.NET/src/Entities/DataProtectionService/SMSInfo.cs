/*
 * Pairs a recipient phone number with the customer it belongs to.
 */
namespace RalnoRa.Entities.DataProtectionService
{
    public class SMSInfo
    {
        public string PhoneNumber { get; set; }
        public string CustomerID { get; set; }
        public SMSInfo() { }
    }
}
