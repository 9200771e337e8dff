/*
 * Holds a username and password pair for login as JSON-style lowercase properties.
 */
namespace RalnoRa.Entities.AirMenu
{
    public class AmJSONLogin
    {
        private string _username;
        private string _password;

        public string username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }

        public string password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        /// <summary>
        /// Starts both values as empty strings rather than null, so they can be serialized or
        /// compared without a null check.
        /// </summary>
        public AmJSONLogin()
        {
            _username = "";
            _password = "";
        }

        /// <summary>
        /// Stores the arguments unchanged, and null values are kept as null.
        /// </summary>
        public AmJSONLogin(string mUsername, string mPassword)
        {
            _username = mUsername;
            _password = mPassword;
        }
    }
}
