using System;
using Newtonsoft.Json;

namespace RalnoRa.Entities.SIBS
{
    /// <summary>
    /// The shop's account with the SIBS payment gateway, stored through ConfigProvider under the
    /// config id "SIBSPayment": the user name (the licence number), its passwords, the session
    /// token and the user's key (RowKey) the gateway gave at login.
    /// </summary>
    public class SIBSPayment : IConfig, ICloneable
    {
        public const string IConfigId = "SIBSPayment";

        public string Name { get; set; }
        public string Password { get; set; }
        public string MainPassword { get; set; }
        public string Token { get; set; }
        public string RowKey { get; set; }

        string IConfig.Id => IConfigId;

        string IConfig.SecondaryId => string.Empty;

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Copies the stored values into this instance; false on malformed text.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var loaded = JsonConvert.DeserializeObject<SIBSPayment>(objectString);
                if (loaded == null)
                    return false;

                Name = loaded.Name;
                Password = loaded.Password;
                MainPassword = loaded.MainPassword;
                Token = loaded.Token;
                RowKey = loaded.RowKey;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
