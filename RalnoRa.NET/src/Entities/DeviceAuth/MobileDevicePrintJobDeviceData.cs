/*
 * Groups the token, credential id and device id that a mobile print job uses to reach its device.
 */
namespace RalnoRa.Entities.DeviceAuth
{
    public class MobileDevicePrintJobDeviceData
    {
        public string Token { get; set; }
        public string CredentialId { get; set; }
        public string DeviceId { get; set; }

        public MobileDevicePrintJobDeviceData()
        {
        }
        /// <summary>
        /// Assigns the three values exactly as given, with no checks, so null or empty arguments
        /// are kept.
        /// </summary>
        public MobileDevicePrintJobDeviceData(string token, string credentialId, string deviceId)
        {
            Token = token;
            CredentialId = credentialId;
            DeviceId = deviceId;
        }
    }
}
