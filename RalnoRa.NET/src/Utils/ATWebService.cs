using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Newtonsoft.Json;
using RestSharp;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Builds the UsernameToken credentials and SOAP header for the AT web services;
    /// BuildCredentials must run before either header method, or the encrypted fields are empty.
    /// </summary>
    public class ATWebService
    {
        private string _atUser;
        private string _atPass;
        private string _encryptedATPassword = "";
        private string _certificatePassword = "CERTIFICATE_PASSWORD";
        /// <summary>
        /// The default certificate file depends on which program is licensed.
        /// </summary>
        private string _certificatePath = (XDLicence.DefaultXDProg == RalnoRa.License.XDProg.Banana) ? "510221238.pfx" : "503907049.pfx";
        public string _publicKeyPath = "ChavePublicaAT.cer";
        private String _creationDateEncrypted = "";
        private String _encryptedSymmetricKey = "";

        public ATWebService() { }

        public string ATUser
        {
            get { return _atUser; }
            set { _atUser = value; }
        }

        public string ATPass
        {
            get { return _atPass; }
            set { _atPass = value; }
        }

        public string CertificatePassword
        {
            get { return _certificatePassword; }
            set { _certificatePassword = value; }
        }

        public string CertificatePath
        {
            get { return _certificatePath; }
            set { _certificatePath = value; }
        }

        public string EncryptedATPassword
        {
            get { return _encryptedATPassword; }
        }

        public string PublicKeyPath
        {
            get
            {
                return _publicKeyPath;
            }
        }

        /// <summary>
        /// Generates the encrypted version of the user's AT password and the other data needed for the UsernameToken certificate authentication to be sent with
        /// the AT web services request.
        /// The AT requires the password to be encrypted with PKCS#5 and transmited in base64 without linebreaks
        /// The date must be in UTC time and the same Nonce must be used to encrypt data, therefore the Nonce is also sent in RSA and base64 without linebreaks.
        /// </summary>
        public void BuildCredentials()
        {
            X509Certificate2 cert = new X509Certificate2(_publicKeyPath);
            string publicKey = cert.PublicKey.Key.ToXmlString(false);

            //get time in UTC time format
            String timestamp;
            try
            {
                // The network time is preferred so the Created value matches the server clock; the
                // local UTC clock is the fallback. "s" plus "Z" gives, for example,
                // 2020-01-31T14:05:00Z.
                timestamp = NetworkUtils.GetUtcNetworkTime().ToString("s") + "Z";
            }
            catch (Exception)
            {
                Log.Write("Failed to obtain time from network");
                timestamp = DateTime.UtcNow.ToString("s") + "Z";
            }

            //create stream symmetric key for encrypting date and password
            RijndaelManaged rijManaged = new RijndaelManaged();
            rijManaged.GenerateKey();
            rijManaged.Mode = CipherMode.ECB;
            rijManaged.Padding = PaddingMode.PKCS7;

            // The symmetric key actually used is built from the Rijndael IV, a fresh random
            // 16-byte value, which is used both as key and as IV; in ECB mode the IV has no
            // effect.
            var objSymmetricKey = SymmetricAlgorithm.Create();
            objSymmetricKey.Key = rijManaged.IV;
            objSymmetricKey.IV = rijManaged.IV;
            objSymmetricKey.Mode = CipherMode.ECB;

            //encrypt password
            MemoryStream passwordEncryptianOutput = new MemoryStream();
            // Disposing the writer flushes the CryptoStream and writes the final padded block; the
            // MemoryStream is read only after that.
            using (StreamWriter encryptionWriter = new StreamWriter(new CryptoStream(passwordEncryptianOutput,
                objSymmetricKey.CreateEncryptor(objSymmetricKey.Key, objSymmetricKey.IV), CryptoStreamMode.Write)))
            {
                encryptionWriter.Write(_atPass);
            }

            //encrypt date
            MemoryStream dateEncryptionOutput = new MemoryStream();
            using (StreamWriter encryptionWriter = new StreamWriter(new CryptoStream(dateEncryptionOutput,
                objSymmetricKey.CreateEncryptor(objSymmetricKey.Key, objSymmetricKey.IV), CryptoStreamMode.Write)))
            {
                encryptionWriter.Write(timestamp);
            }

            //convert password to base64
            _encryptedATPassword = System.Convert.ToBase64String(passwordEncryptianOutput.ToArray());

            //convert date to base64
            _creationDateEncrypted = System.Convert.ToBase64String(dateEncryptionOutput.ToArray());

            //encrypt symmetric key using public key
            var publicKeyProvider = new RSACryptoServiceProvider();
            publicKeyProvider.FromXmlString(publicKey);

            // The same key that encrypted the password and the date is sent as the Nonce,
            // encrypted with the AT public key and PKCS#1 v1.5 padding (false selects it over
            // OAEP).
            byte[] encryptedKeyBytes = publicKeyProvider.Encrypt(objSymmetricKey.Key, false);

            //convert key to base64
            _encryptedSymmetricKey = System.Convert.ToBase64String(encryptedKeyBytes);
        }


        /// <summary>
        /// Gets the header to be used in the AT's web soap requests. Provides required credentials.
        /// </summary>
        /// <returns></returns>
        public string GenerateHeaderXmlString()
        {
		    // The values are escaped because they are concatenated into XML; the returned string
		    // ends after the Header, so the caller appends the Body and closes the Envelope.
		    return "" +
		          "<?xml version='1.0' encoding='UTF-8'  standalone='no'?>" +
                  "<S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\">" +
                    "<S:Header>" +
                    "<wss:Security xmlns:wss=\"http://schemas.xmlsoap.org/ws/2002/12/secext\">" +
                        "<wss:UsernameToken>" +
                        "<wss:Username>" + SecurityElement.Escape(_atUser) + "</wss:Username>" +
                        "<wss:Password>" + SecurityElement.Escape(_encryptedATPassword) + "</wss:Password>" +
                        "<wss:Nonce>" + SecurityElement.Escape(_encryptedSymmetricKey) + "</wss:Nonce>" +
                        "<wss:Created>" + SecurityElement.Escape(_creationDateEncrypted) + "</wss:Created>" +
                        "</wss:UsernameToken>" +
                    "</wss:Security>" +
                    "</S:Header>";
        }

        /// <summary>
        /// Gets the header to be used in the AT's Series/Documents web service requests. Provides required credentials.
        /// </summary>
        /// <returns></returns>
        public string GenerateHeaderXmlStringToSeries()
        {
		    // Same credentials as GenerateHeaderXmlString, with mustUnderstand set on Security and
		    // the namespaces the Series service takes.
		    return "" +
                  "<?xml version='1.0' encoding='UTF-8'  standalone='no'?>" +
                  "<S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                    "<S:Header>" +
                    "<wss:Security xmlns:wss=\"http://schemas.xmlsoap.org/ws/2002/12/secext\" S:mustUnderstand=\"1\">" +
                        "<wss:UsernameToken>" +
                        "<wss:Username xmlns=\"http://schemas.xmlsoap.org/ws/2002/12/secext\">" + SecurityElement.Escape(_atUser) + "</wss:Username>" +
                        "<wss:Password xmlns=\"http://schemas.xmlsoap.org/ws/2002/12/secext\">" + SecurityElement.Escape(_encryptedATPassword) + "</wss:Password>" +
                        "<wss:Nonce xmlns=\"http://schemas.xmlsoap.org/ws/2002/12/secext\">" + SecurityElement.Escape(_encryptedSymmetricKey) + "</wss:Nonce>" +
                        "<wss:Created xmlns=\"http://schemas.xmlsoap.org/ws/2002/12/secext\">" + SecurityElement.Escape(_creationDateEncrypted) + "</wss:Created>" +
                        "</wss:UsernameToken>" +
                    "</wss:Security>" +
                    "</S:Header>";
        }
    }
}
