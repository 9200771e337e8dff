/*
 * Carries what a device sends to ask for authentication: alias, device id, application id and an
 * authorization code.
 */
namespace RalnoRa.Entities.DeviceAuth
{
    public class DeviceAuthenticationRequest
    {
        public string Alias { get; set; }
        public string DeviceId { get; set; }
        public int ApplicationId { get; set; }
        public string AuthorizationCode { get; set; }
    }
}
