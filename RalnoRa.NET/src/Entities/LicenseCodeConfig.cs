/*
 * Holds a list of LicenseCode entries and converts it to and from JSON through the IConfig
 * members, under the fixed Id "LicenseCodeConfig" and an empty SecondaryId. Deserialize parses
 * into a temporary instance and copies its Codes across, leaving this instance unchanged when
 * parsing throws or yields null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using RalnoRa.Framework;

namespace RalnoRa.Entities
{
    public class LicenseCodeConfig : IConfig
    {
        #region Properties

        public List<LicenseCode> Codes { get; set; }

        #endregion

        #region IConfig Members

        public string Id
        {
            get { return "LicenseCodeConfig"; }
        }

        public string SecondaryId
        {
            get { return ""; }
        }

        /// <summary>
        /// Returns false without touching Codes when the text cannot be parsed or parses to null. A
        /// JSON "Codes": null leaves Codes null afterwards.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            LicenseCodeConfig licenseCodeConfig;
            try
            {
                licenseCodeConfig = JsonConvert.DeserializeObject<LicenseCodeConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (licenseCodeConfig != null)
            {
                this.Codes = licenseCodeConfig.Codes;
                return true;
            }

            return false;

        }

        public string Serialize()
        {
            if (this != null)
            {
                return JsonConvert.SerializeObject(this);
            }

            return "";
        }

        #endregion

        /// <summary>
        /// Starts with an empty list so callers can add codes without a null check.
        /// </summary>
        public LicenseCodeConfig()
        {
            Codes = new List<LicenseCode>();
        }

    }
}
