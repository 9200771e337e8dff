/*
 * Holds the SAF-T sending options (a target directory, four product export flags and three
 * delivery switches) and round-trips them as JSON with Newtonsoft.Json under the constant key in
 * Id.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.Entities;

namespace RalnoRa.Business
{
    public class SendSaftSettings : IConfig 
    {
        public string Id => "SendSaftSettings";

        public string SecondaryId => null;

        public string Directory { get; set; }

        public bool XDGc { get; set; }

        public bool XDPos { get; set; }

        public bool XDRetail { get; set; }

        public bool XDRest { get; set; }

        public bool IsCloudExportEnabled { get; set; }

        public bool IsSendByEmailEnabled { get; set; }

        public bool IsSubmissionEnabled { get; set; }

        /// <summary>
        /// Parses into a temporary object and copies the properties only after parsing succeeds.
        /// When it returns false, for bad JSON or a JSON null, this instance is unchanged.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                SendSaftSettings settings = JsonConvert.DeserializeObject<SendSaftSettings>(objectString);
                Directory = settings.Directory;
                XDGc = settings.XDGc;
                XDPos = settings.XDPos;
                XDRetail = settings.XDRetail;
                XDRest = settings.XDRest;
                IsCloudExportEnabled = settings.IsCloudExportEnabled;
                IsSendByEmailEnabled = settings.IsSendByEmailEnabled;
                IsSubmissionEnabled = settings.IsSubmissionEnabled;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public string Serialize()
        {
            // The output includes the getter-only Id and SecondaryId, which Deserialize ignores.
            return JsonConvert.SerializeObject(this);
        }
    }
}
