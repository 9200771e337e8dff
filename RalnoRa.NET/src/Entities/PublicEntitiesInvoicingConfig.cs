/*
 * Keeps three on/off settings as a config object that writes itself to JSON and reads JSON back
 * into its own properties, under a fixed Id.
 */
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa;

using Dapper;
using RalnoRa.DataSync.Syncers;

namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(PublicEntitiesInvoicingConfigSynchronizer))]
    public class PublicEntitiesInvoicingConfig : IConfig
    {

        public bool Active { get; set; }
        public bool AskBeforeSubmitting { get; set; }
        public bool DoNotAttachPdfFile { get; set; }

        #region IConfig
        public string Id { get { return "PublicEntitiesInvoicingConfig"; } }
        public string SecondaryId { get { return string.Empty; } }
        /// <summary>
        /// Parses into a temporary instance and copies the three flags across; text that parses to
        /// null still returns true and leaves the flags unchanged, while any parse error returns
        /// false.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var Config = JsonConvert.DeserializeObject<PublicEntitiesInvoicingConfig>(objectString);

                if (Config != null)
                {
                    this.Active = Config.Active;
                    this.AskBeforeSubmitting = Config.AskBeforeSubmitting;
                    this.DoNotAttachPdfFile = Config.DoNotAttachPdfFile;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string Serialize()
        {
            // Id and SecondaryId are written too, but they have no setters, so Deserialize cannot
            // change them.
            return JsonConvert.SerializeObject(this);
        }
        #endregion IConfig
    }
}
