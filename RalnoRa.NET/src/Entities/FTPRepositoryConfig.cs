/*
 * Holds the settings for copying documents and backups to an FTP server, persisted as JSON through
 * IConfig. The constructor sets the defaults: PDF output on and an empty document type list.
 * Deserialize copies a parsed instance into this one field by field. The connection and inclusion
 * fields are always copied, while the grouping, output format, backup and per-type fields are
 * copied only when the GDPR2 licence module is active and are otherwise reset to the constructor
 * defaults. Serialize writes the public properties, including the fixed Id and SecondaryId.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;
using RalnoRa.License;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    public class FTPRepositoryConfig : IConfig
    {

        /// <summary>
        /// Newtonsoft builds deserialized instances through this constructor, so JSON that omits
        /// SaveDocumentAsPDF or IncludedDocumentTypeIdList keeps these defaults.
        /// </summary>
        public FTPRepositoryConfig()
        {
            SaveDocumentAsPDF = true;
            IncludedDocumentTypeIdList = new List<int>();
        }

        #region public

        /// <summary>
        /// Fixed key under which this record is stored; it has no setter, so a JSON value for it is
        /// ignored on read.
        /// </summary>
        public string Id
        {
            get
            {
                return "FtpRepositoryConfig";
            }
        }

        public string SecondaryId
        {
            get
            {
                return "";
            }
        }

        public bool Active
        {
            get;
            set;
        }

        public string ServerAddress
        {
            get;
            set;
        }

        public string ServerUser
        {
            get;
            set;
        }

        public string ServerPassword
        {
            get;
            set;
        }

        public bool IncludeSales
        {
            get;
            set;
        }

        public bool IncludePurchases
        {
            get;
            set;
        }

        public bool IncludeReceipts
        {
            get;
            set;
        }

        public bool MaintainDocumentHistory
        {
            get;
            set;
        }

        public bool GroupDocumentsByKeyId
        {
            get;
            set;
        }

        public bool SaveDocumentAsPDF
        {
            get;
            set;
        }

        public bool SaveDocumentAsJSON
        {
            get;
            set;
        }

        public bool SaveDatabaseBackup
        {
            get;
            set;
        }

        public bool ConfigIncludedByDocumentType
        {
            get;
            set;
        }

        /// <summary>
        /// Only taken from stored data when the GDPR2 module is active;
        /// ConfigIncludedByDocumentType is gated the same way.
        /// </summary>
        public List<int> IncludedDocumentTypeIdList
        {
            get;
            set;
        }

        #endregion

        #region IConfig Members

        public bool Deserialize(string objectString)
        {
            FTPRepositoryConfig ftpRepositoryConfig = null;

            try
            {
                // Reads into a temporary instance so a malformed string changes nothing here; the
                // exception is swallowed and reported as false without logging.
                ftpRepositoryConfig = JsonConvert.DeserializeObject<FTPRepositoryConfig>(objectString);
            }
            catch (System.Exception)
            {
                return false;
            }
            

            if (ftpRepositoryConfig != null)
            {
                Active = ftpRepositoryConfig.Active;
                IncludePurchases = ftpRepositoryConfig.IncludePurchases;
                IncludeReceipts = ftpRepositoryConfig.IncludeReceipts;
                IncludeSales = ftpRepositoryConfig.IncludeSales;
                MaintainDocumentHistory = ftpRepositoryConfig.MaintainDocumentHistory;
                ServerAddress = ftpRepositoryConfig.ServerAddress;
                ServerPassword = ftpRepositoryConfig.ServerPassword;
                ServerUser = ftpRepositoryConfig.ServerUser;
  
                // The licence check runs on every load, so with the module inactive the gated
                // fields are reset whenever the config is read, whatever the stored JSON holds for
                // them.
                if (XDLicence.IsModuleActive(LicenseModules.GDPR2))
                {
                    GroupDocumentsByKeyId = ftpRepositoryConfig.GroupDocumentsByKeyId;
                    SaveDocumentAsPDF = ftpRepositoryConfig.SaveDocumentAsPDF;
                    SaveDocumentAsJSON = ftpRepositoryConfig.SaveDocumentAsJSON;
                    SaveDatabaseBackup = ftpRepositoryConfig.SaveDatabaseBackup;
                    ConfigIncludedByDocumentType = ftpRepositoryConfig.ConfigIncludedByDocumentType;
                    IncludedDocumentTypeIdList = ftpRepositoryConfig.IncludedDocumentTypeIdList;
                }
                else
                {
                    // These values mirror the constructor defaults: PDF stays on, JSON output,
                    // backup and grouping stay off, and the type list is replaced by a new empty
                    // list.
                    GroupDocumentsByKeyId = false;
                    SaveDocumentAsPDF = true;
                    SaveDocumentAsJSON = false;
                    SaveDatabaseBackup = false;
                    ConfigIncludedByDocumentType = false;
                    IncludedDocumentTypeIdList = new List<int>();
                }

                return true;
            }

            // Reached when the text parses to null, for example the JSON literal null; the current
            // values are kept.
            return false;
        }

        public string Serialize()
        {
            if (this != null)
            {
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
