namespace RalnoRa.Business
{
    using System;
    using Newtonsoft.Json;
    using RalnoRa.Entities;

    /// <summary>
    /// Settings of the cloud backup (Dropbox), kept in the Config table: what goes into the
    /// backup, how often it runs, when it last ran, and the account the backups go to.
    /// </summary>
    public class DropboxBackupConfig : IConfig
    {
        public string Id => "DropboxBackupConfig";

        public string SecondaryId => null;

        /// <summary>
        /// Days between two backups; zero or less turns the scheduled backup off.
        /// </summary>
        public int BackupEveryNDays { get; set; }

        public DateTime LastBackup { get; set; }

        public bool AskForConfirmation { get; set; }

        public bool BackupDatabase { get; set; } = true;

        public bool BackupDocLayouts { get; set; }

        public bool BackupUserImages { get; set; }

        /// <summary>
        /// The account's access token; empty while no account is connected.
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// Addresses of the Dropbox API (RPC calls) and of its content service (upload and
        /// download).
        /// </summary>
        public string ApiUrl { get; set; } = "https://api.dropboxapi.com/2/";

        public string ContentUrl { get; set; } = "https://content.dropboxapi.com/2/";

        /// <summary>
        /// Copies the values onto this instance and returns false when the JSON fails to parse.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                DropboxBackupConfig config = JsonConvert.DeserializeObject<DropboxBackupConfig>(objectString);
                BackupEveryNDays = config.BackupEveryNDays;
                LastBackup = config.LastBackup;
                AskForConfirmation = config.AskForConfirmation;
                BackupDatabase = config.BackupDatabase;
                BackupDocLayouts = config.BackupDocLayouts;
                BackupUserImages = config.BackupUserImages;
                AccessToken = config.AccessToken;
                ApiUrl = config.ApiUrl;
                ContentUrl = config.ContentUrl;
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
