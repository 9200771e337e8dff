/*
 * Holds a device's authentication state for one application: token, alias, terminal, credential
 * and a resync flag.
 */
using System;

namespace RalnoRa.Entities.DeviceAuth
{
    [Serializable]
    public class DeviceAuthentication
    {
        public string DeviceId { get; set; }
        public int ApplicationId { get; set; }
        public string Token { get; set; }
        public string Alias { get; set; }
        public int Terminal { get; set; }
        public string CredentialId { get; set; }
        public bool NeedsResync { get; set; }

        /// <summary>
        /// MemberwiseClone copies each field, and every field here is a string, int or bool, so
        /// setting properties on the copy leaves the original unchanged.
        /// </summary>
        public DeviceAuthentication Clone()
        {
            return (DeviceAuthentication)MemberwiseClone();
        }
    }
}
