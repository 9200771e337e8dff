/*
 * Identifies a mobile device registration by configuration, device, alias, application and
 * credentials ids. These are plain strings, and nothing here links or checks them.
 */
using System;

namespace RalnoRa.Entities
{
    public class MyXDMobileId
    {
        private string configurationId;
        private string deviceId;
        /// <summary>
        /// The @ prefix only makes this a verbatim identifier; the field is named alias.
        /// </summary>
        private string @alias;
        private string applicationId;
        private string credentialsId;

        public string ConfigurationId { get => configurationId; set => configurationId = value; }
        public string DeviceId { get => deviceId; set => deviceId = value; }
        public string Alias { get => @alias; set => @alias = value; }
        public string ApplicationId { get => applicationId; set => applicationId = value; }
        public string CredentialsId { get => credentialsId; set => credentialsId = value; }
    }
}
