/*
 * Identifies a point-of-sale install by hardware id, licence number, terminal number and series
 * number, as plain properties without validation.
 */
namespace RalnoRa.Entities
{
    public class PosIdentification
    {
        private string hardwareId;
        private string licenceNumber;
        private int terminal;
        private int series;

        public string HardwareId { get => hardwareId; set => hardwareId = value; }
        public string LicenceNumber { get => licenceNumber; set => licenceNumber = value; }
        public int Terminal { get => terminal; set => terminal = value; }
        public int Series { get => series; set => series = value; }
    }
}
