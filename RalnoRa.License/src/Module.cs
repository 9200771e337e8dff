using RalnoRa.License.Utils;

namespace RalnoRa.License
{
    /// <summary>
    /// Class used for the modules
    /// To each module will be added the description 
    /// of the module
    /// As it will depend on the language of the application
    /// we will get the description of each module at the end
    /// To each module will be added a bool flag telling if the 
    /// module is active or not
    /// </summary>
    public class Module
    {
        private string _description;
        private string _pt;

        public string KeyId { get; set; }

        /// <summary>
        /// An empty or null description falls back to the text built from KeyId in the constructor.
        /// The fallback is then cached in _description, so later reads return it directly.
        /// </summary>
        public virtual string Description
        {
            get
            {
                if (string.IsNullOrEmpty(_description))
                {
                    _description = _pt;
                }

                return _description;
            }

            set { _description = value; }
        }

        public bool Active { get; set; }

        public Module(string keyId)
        {
            Active = false;

            KeyId = keyId;

            // A null or empty key leaves _pt unset, so Description stays null until it is
            // assigned. A key that is not numeric throws FormatException from Convert.ToInt32.
            if (!string.IsNullOrEmpty(keyId))
            {
                LicenseModules licenseModules = (LicenseModules)System.Convert.ToInt32(keyId);
                _pt = licenseModules.ToText();
            }
        }

        public Module()
        {
        }

        /// <summary>
        /// Shallow copy. Every field is a string, bool or private string, so the clone can be
        /// changed without touching the original.
        /// </summary>
        public Module Clone()
        {
            return (Module)this.MemberwiseClone();
        }
    }
}
