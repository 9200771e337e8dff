/*
 * Holds the GDPR options: the on switch, which logs to keep, the minimum password score, an
 * optional backup password, the business name, consent question texts and a footer message. It is
 * persisted as JSON through IConfig, and both Deserialize and Fill copy another instance's values
 * into this one, so bound UI keeps the same object. Reading or writing Active raises a change
 * notice for ShowUIControls through BindableBase, since that flag depends on _active and the GDPR
 * licence module. GenerateBatchId derives an identifier from the question and footer texts, so
 * changed wording yields a different id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.License;
using System.Diagnostics;

namespace RalnoRa.Entities
{
    public class GDPRSettings : BindableBase,IConfig
    {
        bool _active;
        bool _useFunctionLog;
        bool _useOperationLog;
        bool _useExportLog;
        /// <summary>
        /// Under an attached debugger the default is Blank, otherwise VeryWeak; a value read from
        /// stored JSON replaces either.
        /// </summary>
        private PasswordScore _minimumPasswordScore = Debugger.IsAttached ? PasswordScore.Blank : PasswordScore.VeryWeak;
        private bool _useBackupPassword;
        private string _backupPassword;
        private string _businessName;
        private bool _databaseConfigSent;
        /// <summary>
        /// Starts empty so GenerateBatchId can enumerate it on a new instance.
        /// </summary>
        private Dictionary<int, string> _questions = new Dictionary<int, string>();
        private string _footerMessage;

        public GDPRSettings()
        {

        }

        public string BusinessName
        {
            get
            {
                return _businessName;
            }

            set
            {
                _businessName = value;
            }
        }

        public bool UseFunctionLog
        {
            get
            {
                return _useFunctionLog;
            }

            set
            {
                _useFunctionLog = value;
            }
        }

        public bool UseOperationLog
        {
            get
            {
                return _useOperationLog;
            }

            set
            {
                _useOperationLog = value;
            }
        }

        public bool UseExportLog
        {
            get
            {
                return _useExportLog;
            }

            set
            {
                _useExportLog = value;
            }
        }

        public PasswordScore MinimumPasswordScore
        {
            get { return _minimumPasswordScore; }
            set
            {
                _minimumPasswordScore = value;
            }
        }

        public bool UseBackupPassword
        {
            get
            {
                return _useBackupPassword;
            }

            set
            {
                _useBackupPassword = value;
            }
        }

        public string BackupPassword
        {
            get
            {
                return _backupPassword;
            }

            set
            {
                _backupPassword = value;
            }
        }

        /// <summary>
        /// Read from the global configuration on each access and excluded from JSON, so it is
        /// neither stored in nor restored from this record.
        /// </summary>
        [JsonIgnore]
        public Guid DatabaseIdentifier
        {
            get
            {
                return GlobalVars.GlobalXConfigBE.DatabaseIdentifier;
            }
        }

        public bool DatabaseConfigSent
        {
            get
            {
                return _databaseConfigSent;
            }

            set
            {
                _databaseConfigSent = value;
            }
        }

        public Dictionary<int,string> Questions { get => _questions; set => _questions = value; }

        /// <summary>
        /// Concatenates, in dictionary enumeration order, the lowercased text of each non-blank
        /// question, then the lowercased footer, and hashes the result through Hash.GetHash with
        /// the MD5UTF8 type. For questions {1: "Email", 2: " "} and footer "Thanks" the hashed text
        /// is "emailthanks". Case changes alone give the same id, and if every text is blank an
        /// empty string is returned instead of a hash.
        /// </summary>
        public string GenerateBatchId()
        {
            string plainText = string.Empty;
            
            foreach (KeyValuePair<int,string> question in _questions)
            {
                // Whitespace-only questions are skipped, but kept texts are not trimmed, so
                // spacing inside them changes the id.
                if (!string.IsNullOrWhiteSpace(question.Value))
                {
                    plainText += question.Value.ToLower();
                }
            }

            if (!string.IsNullOrWhiteSpace(_footerMessage))
            {
                plainText += _footerMessage.ToLower();
            }

            if (string.IsNullOrWhiteSpace(plainText))
            {
                return string.Empty;
            }
            else
            {
                return Hash.GetHash(plainText, Hash.HashType.MD5UTF8, Encoding.UTF8);
            }
            
        }

        public string FooterMessage { get => _footerMessage; set => _footerMessage = value; }

        /// <summary>
        /// Copies every stored setting from copy into this instance; the Questions dictionary is
        /// shared by reference, so later edits through either instance show in both.
        /// DatabaseIdentifier needs no copy because it comes from global configuration.
        /// </summary>
        public void Fill(GDPRSettings copy)
        {
            // Set through the property so the ShowUIControls notice is raised; the other values go
            // straight to the fields and raise none.
            Active=copy.Active;
            _useFunctionLog = copy.UseFunctionLog;
            _useOperationLog = copy.UseOperationLog;
            _useExportLog = copy.UseExportLog;
            _minimumPasswordScore = copy.MinimumPasswordScore;
            _useBackupPassword = copy.UseBackupPassword;
            _backupPassword = copy.BackupPassword;
            _businessName = copy.BusinessName;
            _databaseConfigSent = copy.DatabaseConfigSent;
            _questions = copy.Questions;
            _footerMessage = copy.FooterMessage;
        }

        #region Implementation of IConfig

        [JsonIgnore]
        public string Id => "GDPRSettings";

        [JsonIgnore]
        public string SecondaryId => "";

        /// <summary>
        /// Both getter and setter raise ShowUIControls; the setter does so after storing the value,
        /// so listeners read the new state.
        /// </summary>
        public bool Active
        {
            get
            {
                RaisePropertyChanged("ShowUIControls");
                return _active;
            }
            set
            {
                _active = value;
                RaisePropertyChanged("ShowUIControls");
            }
        }

        [JsonIgnore]
        public bool ShowUIControls => _active && XDLicence.IsModuleActive(LicenseModules.GDPR);

        [JsonIgnore]
        public bool GDPR2Active => XDLicence.IsModuleActive(LicenseModules.GDPR2);

        public bool Deserialize(string objectString)
        {
            GDPRSettings config;
            try
            {
                // Parses into a new instance so invalid JSON leaves this object unchanged; the
                // exception is swallowed and reported as false.
                config = JsonConvert.DeserializeObject<GDPRSettings>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (config != null)
            {
                BusinessName = config.BusinessName;
                UseFunctionLog = config.UseFunctionLog;
                UseOperationLog = config.UseOperationLog;
                UseExportLog = config.UseExportLog;
                MinimumPasswordScore = config.MinimumPasswordScore;
                UseBackupPassword = config.UseBackupPassword;
                BackupPassword = config.BackupPassword;
                DatabaseConfigSent = config.DatabaseConfigSent;
                Questions = config.Questions;
                FooterMessage = config.FooterMessage;
                // Assigned last, so the ShowUIControls notice fires after all other values are in
                // place.
                Active = config.Active;

                return true;
            }

            // A null parse result, such as the JSON literal null, leaves the settings unchanged.
            return false;
        }

        public string Serialize()
        {
            if (this != null)
            {
                // Properties marked JsonIgnore (ShowUIControls, GDPR2Active, DatabaseIdentifier,
                // Id and SecondaryId) are left out of the output.
                return JsonConvert.SerializeObject(this);
            }
            else
            {
                return "";
            }
        }

        #endregion
    }
}
