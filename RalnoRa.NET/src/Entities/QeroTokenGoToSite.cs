/*
 * Wraps the single string read from the JSON key token; Newtonsoft.Json builds it with the
 * parameterless constructor, and Token stays null when the key is absent.
 */
namespace RalnoRa.Entities
{
    using Newtonsoft.Json;

    public class QeroTokenGoToSite
    {
        #region Fields

        private string _token;

        #endregion

        #region Properties

        [JsonProperty("token")]
        public string Token
        {
            get
            {
                return _token;
            }
            set
            {
                _token = value;
            }
        }

        #endregion

        #region Construtor

        public QeroTokenGoToSite() { }

        #endregion

    }
}
