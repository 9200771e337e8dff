/*
 * Holds the client id, secret key and token for the payment service as an IConfig saved as plain
 * JSON. Deserialize copies the three values from parsed text into this instance. Validate reports
 * each one that is empty before the settings are used.
 */
using Newtonsoft.Json;
using RalnoRa.Utils;

namespace RalnoRa.Entities.Guita
{
    // ReSharper disable UnusedAutoPropertyAccessor.Global
    public class GuitaPaymentConfig : IConfig
    {

        /// <summary>
        /// Returned as SecondaryId, and the same for every instance.
        /// </summary>
        private readonly string _description = "GUITA";

        public string ClientId { get; set; }
        public string SecretKey { get; set; }
        public string Token { get; set; }
        public string Id { get { return "GuitaPaymentConfig"; } }
        public string SecondaryId { get { return _description; } }

        /// <summary>
        /// Returns false and logs the exception on malformed text. Returns false without changing
        /// anything when the text parses to null, for example "null".
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                GuitaPaymentConfig config = JsonConvert.DeserializeObject<GuitaPaymentConfig>(objectString);
                if (config != null)
                {
                    ClientId = config.ClientId;
                    SecretKey = config.SecretKey;
                    Token = config.Token;
                    return true;
                }

                return false;

            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Adds one line per missing value, so all gaps are reported at once. For example, with
        /// only Token empty, errorMessage becomes "Indique o Token\n" and the result is false.
        /// </summary>
        public bool Validate(out string errorMessage)
        {
            errorMessage = "";
            if (string.IsNullOrEmpty(ClientId))
                errorMessage += "Indique o Client Id\n";
            if (string.IsNullOrEmpty(SecretKey))
                errorMessage += "Indique o Secret Key\n";
            if (string.IsNullOrEmpty(Token))
                errorMessage += "Indique o Token\n";

            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Id and SecondaryId are get-only, so they are written to the JSON but cannot be set when
        /// it is read back.
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
