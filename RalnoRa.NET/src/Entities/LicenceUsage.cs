/*
 * Records which terminal number uses a licence number.
 */
namespace RalnoRa.Entities
{
    public class LicenceUsage
    {
        public LicenceUsage() { }

        public string LicenceNumber { get; set; }
        public int Terminal { get; set; }
    }
}
