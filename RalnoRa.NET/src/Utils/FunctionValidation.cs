using System;
using Newtonsoft.Json;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Small checks and conversions shared by documents and the licence reporting.
    /// </summary>
    public static class FunctionValidation
    {
        /// <summary>
        /// Options that depend on the licence (reporting used modules...) only work under a licence
        /// whose signature verified.
        /// </summary>
        public static bool LicenseCanUseOption()
        {
            return XDLicence.ValidLicense;
        }

        /// <summary>
        /// The address kept in a document's load or unload place description: the JSON of an
        /// Address, or free text, which becomes the first line. An empty description gives an
        /// empty address, never null.
        /// </summary>
        public static Address GetAddress(string description)
        {
            if (string.IsNullOrWhiteSpace(description))
                return new Address();

            string text = description.Trim();
            if (text.StartsWith("{"))
            {
                try
                {
                    Address address = JsonConvert.DeserializeObject<Address>(text);
                    if (address != null)
                        return address;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }

            return new Address { Line1 = text };
        }
    }
}
