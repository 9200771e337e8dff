/*
 * Holds PDF signing settings (a password, a flag for signing listings and a signing option) and
 * round-trips them as JSON with Newtonsoft.Json. Serialize writes the whole object. Deserialize
 * parses a string into a temporary instance and then copies its three settable values onto this
 * one.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PDFSignatureConfig : IConfig
    {
        private PDFSigningOption _PDFSigningOption;
        private bool _SignListings;

        public string Id
        {
            get
            {
                return "PDFSIGNING";
            }
        }

        public string SecondaryId
        {
            get
            {
                return "";
            }
        }

        public string Password { get; set; }

        public bool SignListings
        {
            get { return _SignListings; }
            set { _SignListings = value; }
        }


        public PDFSigningOption PDFSigningOption
        {
            get { return _PDFSigningOption; }
            set { _PDFSigningOption = value; }
        }
        
        #region IConfig Members
        
        public string Serialize()
        {
            return this != null ? Newtonsoft.Json.JsonConvert.SerializeObject(this) : "";
        }

        /// <summary>
        /// Returns true only when the JSON yields an object. Malformed input is caught and returns
        /// false, and a null parse result also returns false; in both cases the current values stay
        /// as they were. A property added to this class must also be copied here, or it will not be
        /// restored.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                PDFSignatureConfig p = Newtonsoft.Json.JsonConvert.DeserializeObject<PDFSignatureConfig>(objectString);
                if (p != null)
                {
                    Password = p.Password;
                    SignListings = p.SignListings;
                    PDFSigningOption = p.PDFSigningOption;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
        #endregion
    }
}
