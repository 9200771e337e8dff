/*
 * Turns a JSON licence into a LicenceData object. Each field is RSA-decrypted with
 * Constant.MyXDPublicKey, the decrypted values are concatenated in a fixed order and checked
 * against the signature, and the module list is parsed from a semicolon-separated string. Get
 * reads the JSON from a file path and GetFromJson takes it as text, and both hand the deserialized
 * object to JsonLicenseToLicenceData. Errors inside that conversion are absorbed and produce a
 * LicenceData whose ValidLicense is false.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RalnoRa.License;

namespace RalnoRa.Utils
{
    public class LicenceProvider
    {
        /// <summary>
        /// Deserialization errors are rethrown to the caller, unlike in Get. Conversion errors
        /// never reach this catch because JsonLicenseToLicenceData absorbs them.
        /// </summary>
        internal LicenceData GetFromJson(string licenceText)
        {
            try
            {
                JsonLicense jsonLic = JsonConvert.DeserializeObject<JsonLicense>(licenceText);
                return JsonLicenseToLicenceData(jsonLic);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be read or parsed as JSON. A file that
        /// parses but fails decryption or verification returns a LicenceData with ValidLicense
        /// false instead. JSON text of just null gives a null object, whose first field access
        /// throws inside the conversion, so that case is also an invalid LicenceData.
        /// </summary>
        public LicenceData Get(string licencePath)
        {
            try
            {
                if (File.Exists(licencePath) == false)
                {
                    return null;
                }

                string licenceText = File.ReadAllText(licencePath);

                JsonLicense jsonLic = JsonConvert.DeserializeObject<JsonLicense>(licenceText);
                return JsonLicenseToLicenceData(jsonLic);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                return null;
            }
        }

        /// <summary>
        /// Decrypts first, then verifies. The signature covers the decrypted values, so any change
        /// to which fields are appended, their order or their formatting makes every existing
        /// licence fail verification.
        /// </summary>
        private LicenceData JsonLicenseToLicenceData(JsonLicense jsonLic)
        {
            XDLicenseVersions licVersion = XDLicenseVersions.Base;
            LicenceData licData = new LicenceData();
            try
            {
                licData.Number = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.Number);
                licData.CreationDate = Convert.ToDateTime(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.CreationDate));
                // A licence without a Product field counts as product 0.
                licData.Product = (XDProducts)Convert.ToInt32(
                    jsonLic.Product == null ? "0" : RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.Product)
                    );
                licData.DateWork = Convert.ToDateTime(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.XDDateWork));
                licData.ActiveProtectionDate = Convert.ToDateTime(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.XDActiveProtectionDate));
                licData.ActiveProtectionType = Convert.ToInt32(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.XDActiveProtectionType));
                licData.MaxTerminalNumber = Convert.ToInt32(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.MaxTerminalNumber));
                licData.MaxTableNumber = Convert.ToInt32(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.MaxTableNumber));
                licData.ComercialName = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.ClientComercialName);
                licData.FiscalName = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.ClientFiscalName);
                licData.Address = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.ClientAddress);
                licData.PostalCode = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.ClientPostalCode);
                licData.City = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.ClientCity);
                licData.State = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.ClientState);
                licData.CountryCode = Convert.ToInt32(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.ClientCountryCode));
                licData.Vat = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.ClientVat);
                // A missing phone or e-mail is passed to Decrypt as an empty string instead of
                // null.
                licData.PhoneNumber = RSAEncryption.Decrypt(Constant.MyXDPublicKey, string.IsNullOrEmpty(jsonLic.ClientPhoneNumber) ? "" : jsonLic.ClientPhoneNumber);
                licData.Email = RSAEncryption.Decrypt(Constant.MyXDPublicKey, string.IsNullOrEmpty(jsonLic.ClientEmail) ? "" : jsonLic.ClientEmail);
                licData.ModulesString = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.Modules);
                licData.IsDemo = Convert.ToBoolean(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.IsDemo));
                licData.PartnerKeyId = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.AgentKeyId);
                licData.PartnerName = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.AgentName);
                licData.SubPartnerKeyId = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.SubAgentKeyId);
                licData.SubPartnerName = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.SubAgentName);

                // The version is detected from optional fields, and each later check overrides the
                // earlier one. BusinessModel gives Version1, XDLicenseVersion gives Version2 and
                // ParentLicenseNumber gives Version3.
                if (jsonLic.BusinessModel != null)
                {
                    licVersion = XDLicenseVersions.Version1;
                    licData.BusinessModel = Convert.ToInt32(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.BusinessModel));
                    licData.Revision = Convert.ToInt32(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.Revision));
                    licData.RevisionDate = Convert.ToDateTime(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.RevisionDate));
                }
                if (jsonLic.XDLicenseVersion != null)
                {
                    licVersion = XDLicenseVersions.Version2;
                    licData.XDLicenseVersion = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.XDLicenseVersion);
                    licData.VersionKey = new System.Guid(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.VersionKey));
                }
                if (jsonLic.ParentLicenseNumber != null)
                {
                    licVersion = XDLicenseVersions.Version3;
                    licData.ParentLicenseNumber = RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.ParentLicenseNumber);
                    licData.Boot004 = Convert.ToBoolean(RSAEncryption.Decrypt(Constant.MyXDPublicKey, jsonLic.Boot004));
                }

                // Builds the signed payload. Values are appended with no separators, dates as
                // yyyy-MM-dd HH:mm:ss, the product as its integer and booleans through ToString.
                // Phone and e-mail come after the partner fields, not where they were decrypted.
                StringBuilder str = new StringBuilder();
                str.Append(licData.Number);
                str.Append(licData.CreationDate.ToString("yyyy-MM-dd HH:mm:ss"));
                str.Append(Convert.ToInt32(licData.Product).ToString());
                str.Append(licData.DateWork.ToString("yyyy-MM-dd HH:mm:ss"));
                str.Append(licData.ActiveProtectionDate.ToString("yyyy-MM-dd HH:mm:ss"));
                str.Append(licData.ActiveProtectionType.ToString());
                str.Append(licData.MaxTerminalNumber.ToString());
                str.Append(licData.MaxTableNumber.ToString());
                str.Append(licData.ComercialName);
                str.Append(licData.FiscalName);
                str.Append(licData.Address);
                str.Append(licData.PostalCode);
                str.Append(licData.City);
                str.Append(licData.State);
                str.Append(licData.CountryCode.ToString());
                str.Append(licData.Vat);
                str.Append(licData.ModulesString);
                str.Append(licData.IsDemo.ToString());
                str.Append(licData.PartnerKeyId);
                str.Append(licData.PartnerName);
                str.Append(licData.SubPartnerKeyId);
                str.Append(licData.SubPartnerName);
                str.Append(licData.PhoneNumber);
                str.Append(licData.Email);


                // Extra groups are added by comparing versions with >=, relying on the enum's
                // declared order. So a Version3 licence also appends the Version1 and Version2
                // fields.
                if (licVersion >= XDLicenseVersions.Version1)
                {
                    str.Append(licData.BusinessModel.ToString());
                    str.Append(licData.Revision.ToString());
                    str.Append(licData.RevisionDate.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                if (licVersion >= XDLicenseVersions.Version2)
                {
                    str.Append(licData.XDLicenseVersion.ToString());
                    str.Append(licData.VersionKey.ToString());
                }
                if (licVersion >= XDLicenseVersions.Version3)
                {
                    str.Append(licData.ParentLicenseNumber.ToString());
                    str.Append(licData.Boot004.ToString());
                }

                // Modules are parsed only when this point is reached. An exception earlier skips
                // parsing them.
                licData.ValidLicense = RSAEncryption.Verify(str.ToString(), jsonLic.Signature, Constant.MyXDPublicKey);

                licData.Modules = GetModules(licData.ModulesString);
            }
            catch
            {
                // Any decryption, conversion or verification exception marks the licence invalid,
                // but the fields decrypted so far are still returned.
                licData.ValidLicense = false;
            }
            return licData;
        }

        /// <summary>
        /// Splits on ';' when present, else treats a non-empty string as one name. E.g. "A;B;;A",
        /// with A and B defined, gives modules A and B: the empty entry is skipped and the second A
        /// is dropped by KeyId. An empty string gives an empty list, and a null string throws and
        /// is caught, which also gives an empty list.
        /// </summary>
        public static List<Module> GetModules(string modules)
        {
            try
            {
                string[] lModules = new string[0];

                List<Module> modulesL = new List<Module>();

                if (modules.Contains(';'))
                {
                    lModules = modules.Split(';');
                }


                if (modules.Length > 0 && lModules.Length == 0)
                {
                    lModules = new string[] { modules };
                }

                foreach (string modName in lModules)
                {
                    Module activeModule = null;
                    if (!string.IsNullOrEmpty(modName))
                    {
                        // Enum.TryParse also accepts numeric text such as "99", so IsDefined is
                        // needed to reject numbers with no named member. Unknown names are logged
                        // and skipped.
                        if (Enum.TryParse(modName, out LicenseModules persMod) && Enum.IsDefined(typeof(LicenseModules), persMod))
                        {
                            activeModule = new Module(modName);
                        }
                        else
                        {
                            Log.Write("Módulo não reconhecido: " + modName);
                            continue;
                        }

                        activeModule.Active = true;

                        if (!modulesL.Exists(x => x.KeyId == activeModule.KeyId))
                            modulesL.Add(activeModule);
                    }
                }
                return modulesL;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                return new List<Module>();
            }
        }
    }
}
