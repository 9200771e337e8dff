/*
 * Pairs a licence number with an associated data string.
 */
namespace RalnoRa.Entities
{
    public class LicenceDescriptor
    {
        public string LicenceNumber { get; set; }
        public string Data { get; set; }
    }
}
