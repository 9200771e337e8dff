/*
 * Holds the online shop integration settings and round-trips them as JSON for IConfig storage,
 * under a fixed Id with an empty SecondaryId. Deserialize parses into a temporary instance and
 * copies its values onto this one, so callers already holding this object see the loaded values.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class OnlineShopIntegrationSettings : IConfig
    {
        public string Id
        {
            get { return "OnlineShopIntegrationSettings"; }
        }

        public string SecondaryId
        {
            get { return ""; }
        }

        public int SerieId { get; set; }
        public int DocumentTypeId { get; set; }
        public int DefaultGroupId { get; set; }
        public int DefaultSalesmanId { get; set; }
        public int PriceLine { get; set; }
        public bool AutoSyncOrders { get; set; }
        public int SyncMinutesInterval { get; set; }
        public bool AutoSyncItems { get; set; }
        public int SyncTerminal { get; set; }
        public int DefaultWarehouse { get; set; }
        public bool SharedWarehouse { get; set; }
        public bool SendItemMainImage { get; set; }
        public DateTime SyncStamp { get; set; }
        
        public bool OnlyResendUpdated { get; set; }
        
        public bool AutoCreateCustomer { get; set; }

        /// <summary>
        /// Because this property is internal, Json.NET's default contract leaves it out of
        /// Serialize, and Deserialize does not copy it, so it keeps whatever value this instance
        /// already has.
        /// </summary>
        internal bool SilentMode { get; set; }


        /// <summary>
        /// These defaults also fill any key missing from stored JSON, because Json.NET builds the
        /// temporary instance with this constructor. A 15-minute interval clears OnlineShop's
        /// minimum of 5.
        /// </summary>
        public OnlineShopIntegrationSettings()
        {
            PriceLine = 1;
            SyncMinutesInterval = 15;
            SyncTerminal = 1;
            SendItemMainImage = true;
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Returns false and leaves every property unchanged when the text is not valid JSON or
        /// deserializes to null, as the literal "null" does. Otherwise it copies each public
        /// setting, skipping SilentMode, and returns true.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            OnlineShopIntegrationSettings settings;
            try
            {
                settings = JsonConvert.DeserializeObject<OnlineShopIntegrationSettings>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (settings == null)
            {
                return false;
            }

            SerieId = settings.SerieId;
            DocumentTypeId = settings.DocumentTypeId;
            DefaultGroupId = settings.DefaultGroupId;
            DefaultSalesmanId = settings.DefaultSalesmanId;
            PriceLine = settings.PriceLine;
            AutoSyncOrders = settings.AutoSyncOrders;
            AutoSyncItems = settings.AutoSyncItems;
            SyncMinutesInterval = settings.SyncMinutesInterval;
            SyncTerminal = settings.SyncTerminal;
            DefaultWarehouse = settings.DefaultWarehouse;
            SendItemMainImage = settings.SendItemMainImage;
            SharedWarehouse = settings.SharedWarehouse;
            SyncStamp = settings.SyncStamp;
            OnlyResendUpdated = settings.OnlyResendUpdated;
            AutoCreateCustomer = settings.AutoCreateCustomer;
            
            return true;
        }
    }
}
