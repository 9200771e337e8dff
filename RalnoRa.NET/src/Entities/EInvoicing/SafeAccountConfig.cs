/*
 * Stores safe accounts keyed by Guid as an IConfig whose saved form is JSON encrypted with the
 * client VAT from the licence. Serialize writes this object that way, and Deserialize decrypts,
 * parses and then replaces the dictionary only when parsing produced an object. A false result
 * leaves the current accounts untouched.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalnoRa.Service.FA;
using RalnoRa.Utils;

namespace RalnoRa.Entities.EInvoicing
{
    public class SafeAccountConfig : IConfig
    {
        public string Id => "SafeAccountConfig";
        public string SecondaryId => "";

        public Dictionary<Guid, SafeAccount> SafeAccounts { get; set; }


        /// <summary>
        /// Starts with an empty dictionary so SafeAccounts is not null before any Deserialize.
        /// </summary>
        public SafeAccountConfig()
        {
            SafeAccounts = new Dictionary<Guid, SafeAccount>();
        }
        public string Serialize()
        {
            return SimpleCrypt.Encrypt(JsonConvert.SerializeObject(this), XDLicence.ClientVat);
        }

        public bool Deserialize(string objectString)
        {
            // Decryption sits outside the try, so if Decrypt throws, the exception leaves this
            // method instead of turning into false.
            var decryptedString = SimpleCrypt.Decrypt(objectString, XDLicence.ClientVat);
            SafeAccountConfig config;
            try
            {
                config = JsonConvert.DeserializeObject<SafeAccountConfig>(decryptedString);
            }
            catch (Exception)
            {
                return false;
            }

            // JSON text "null" parses to a null object; that counts as failure and keeps the
            // existing accounts.
            if (config == null)
                return false;

            // Takes the parsed dictionary as is; an explicit JSON null for SafeAccounts makes the
            // property null here.
            SafeAccounts = config.SafeAccounts;
            return true;

        }
    }
}
