/*
 * Holds one database resource option, whether original pictures are saved to the database, which
 * defaults to true. The option is moved to and from JSON through Newtonsoft.Json to meet the
 * IConfig contract.
 */
using System;

namespace RalnoRa.Entities
{
    public class DatabaseResourcesConfig : IConfig
    {
        public string Id
        {
            get
            {
                return "DatabaseResourcesConfig";
            }
        }

        public string SecondaryId
        {
            get
            {
                return "";
            }
        }

        public bool SaveOriginalPicToDatabase
        {
            get;
            set;
        }
        
        public DatabaseResourcesConfig()
        {
            SaveOriginalPicToDatabase = true;
        }
        
        public string Serialize()
        {
            if (this != null)
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }

            return "";
        }

        /// <summary>
        /// Only SaveOriginalPicToDatabase is copied back. A parse error or a null result returns
        /// false and leaves this instance unchanged. The temporary instance runs the constructor,
        /// so input "{}" sets the flag to true and returns true.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            DatabaseResourcesConfig ret;

            try
            {
                ret = Newtonsoft.Json.JsonConvert.DeserializeObject<DatabaseResourcesConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (ret != null)
            {
                this.SaveOriginalPicToDatabase = ret.SaveOriginalPicToDatabase;
                return true;
            }

            return false;
        }
    }
}
