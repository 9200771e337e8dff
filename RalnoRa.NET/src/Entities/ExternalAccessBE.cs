using Newtonsoft.Json;
using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Configuration to connect to the external server
    /// </summary>
    public class ExternalAccessBE : IConfig
    {
        #region Private fields

        /// <summary>
        /// This is the hash code of the object's serialized state taken at construction.
        /// </summary>
        private int _initialHashCode;
        
        string _lic;
        string _server;
        int _port;
        string _userServer;
        string _passServer;
        string _db;
        string _user;
        string _pass;
        bool _isActive;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ExternalAccessBE()
        {
            // Captures the hash code that HasChanges later compares against.
            _initialHashCode = Serialize().GetHashCode();
        }

        #endregion

        #region public fields

        /// <summary>
        /// Id of the configuration
        /// </summary>
        public string Id => "ExternalAccessBE";

        /// <summary>
        /// string used in addition to the Id as key to the queue
        /// </summary>
        public string SecondaryId => "ExternalAccessBE";

        public string Lic
        {
            get { return _lic; }
            set { _lic = value; }
        }

        /// <summary>
        /// name of the server
        /// </summary>
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /// <summary>
        /// port we are using to acces the database
        /// </summary>
        public int Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }

        /// <summary>
        /// user of the server
        /// </summary>
        public string UserServer
        {
            get
            {
                return _userServer;
            }
            set
            {
                _userServer = value;
            }
        }

        /// <summary>
        /// password of the server
        /// </summary>
        public string PassServer
        {
            get { return _passServer; }
            set { _passServer = value; }
        }

        /// <summary>
        /// name of the database
        /// </summary>
        public string DB
        {
            get
            {
                return _db;
            }
            set
            {
                _db = value;
            }
        }

        /// <summary>
        /// user of the database
        /// </summary>
        public string User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
            }
        }

        /// <summary>
        /// password of the database
        /// </summary>
        public string Pass
        {
            get
            {
                return _pass;
            }
            set
            {
                _pass = value;
            }
        }

        /// <summary>
        /// token if the database is active
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
            }
        }

        /// <summary>
        /// Clone object
        /// </summary>
        public ExternalAccessBE Clone()
        {
            return (ExternalAccessBE)MemberwiseClone();
        }

        /// <summary>
        /// Return string with serialized object
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            // this can never be null inside an instance method, so the else branch is never taken.
            if (this != null)
                return JsonConvert.SerializeObject(this);
            else
                return "";
        }

        /// <summary>
        /// Assigns the serialized values to the current object
        /// </summary>
        public bool Deserialize(string objectString)
        {
            ExternalAccessBE _externalAccessBE;

            // Malformed JSON returns false and leaves the current values untouched.
            try
            { _externalAccessBE = JsonConvert.DeserializeObject<ExternalAccessBE>(objectString); }
            catch (Exception) { return false; }


            // Input such as "null" deserializes to null, and the method returns false without
            // copying anything.
            if (_externalAccessBE != null)
            {
                // Fields are copied onto this instance rather than replacing it, so existing
                // references keep seeing the loaded values.
                this.Lic = _externalAccessBE.Lic;
                this.Server = _externalAccessBE.Server;
                this.Port = _externalAccessBE.Port;
                this.UserServer = _externalAccessBE.UserServer;
                this.PassServer = _externalAccessBE.PassServer;
                this.DB = _externalAccessBE.DB;
                this.User = _externalAccessBE.User;
                this.Pass = _externalAccessBE.Pass;
                this.IsActive = _externalAccessBE.IsActive;


                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Check if something has changed in object
        /// </summary>
        public bool HasChanges()
        {
            // This compares the hash of the current serialized state with the value captured in the constructor.
            if (_initialHashCode != Serialize().GetHashCode())
                return true;
            else
                return false;

        }

        #endregion

    }
}
