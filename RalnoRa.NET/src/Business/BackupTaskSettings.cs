using System;
using Newtonsoft.Json;
using RalnoRa.Entities;

namespace RalnoRa.Business
{
    /// <summary>
    /// Persisted settings for the scheduled backup: the directory the backup archive goes to.
    /// </summary>
    public class BackupTaskSettings : IConfig
    {
        public string Id => "BackupTaskSettings";

        public string SecondaryId => null;

        public string Path { get; set; }

        /// <summary>
        /// Copies the values onto this instance and returns false when the JSON fails to parse.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                BackupTaskSettings settings = JsonConvert.DeserializeObject<BackupTaskSettings>(objectString);
                Path = settings.Path;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
