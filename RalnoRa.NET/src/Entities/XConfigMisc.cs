/*
 * Keeps company settings as one JSON text. Serialize writes the public properties with Json.NET,
 * and Deserialize fills this same instance from such text. Id always returns the same fixed text.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using RalnoRa.Utils;

    /// <summary>
    /// Company settings that have no column in XConfig, kept as one JSON config.
    /// </summary>
    public class XConfigMisc : IConfig
    {
        /// <summary>
        /// Creates the list and the auto-creation settings up front, so they are not null when the
        /// JSON lacks them. Because PopulateObject reuses existing objects by default, the JSON's
        /// list entries are added to this list.
        /// </summary>
        public XConfigMisc()
        {
            PriceTablePrioritiesList = new List<PriceTablePriorities>();
            ItemAutoCreationSettings = new ItemAutoCreationSettings();
        }

        public AOTaxRegime AOTaxRegime { get; set; }
        public bool CalculateItemAveragePriceByComposition { get; set; }
        public ConfigPriorities ConfigPriority { get; set; }
        public int DeductibleTax { get; set; }
        public string DefaultNetworkIP { get; set; }
        public int DefaultNetworkPort { get; set; }
        public ItemAutoCreationSettings ItemAutoCreationSettings { get; set; }
        public string ItemContractDocumentType { get; set; }
        public string MBReferenceServiceId { get; set; }
        public string NameTable1 { get; set; }
        public string NameTable2 { get; set; }
        public string NameTable3 { get; set; }
        public List<PriceTablePriorities> PriceTablePrioritiesList { get; set; }
        public bool PrintQRCode { get; set; }
        public int StockQuantityDecimalsPlaces { get; set; }
        public int SyncType { get; set; }
        public bool UsingAdvancedNetworkConfiguration { get; set; }
        public bool VisibleTable1 { get; set; }
        public bool VisibleTable2 { get; set; }
        public bool VisibleTable3 { get; set; }

        #region IConfig Members

        /// <summary>
        /// Serialize writes this get-only value into the JSON too, but PopulateObject cannot set it
        /// back, so it stays fixed after Deserialize.
        /// </summary>
        public string Id
        {
            get { return "XConfigMisc"; }
        }

        public string SecondaryId { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Properties missing from the text keep their current values. On bad JSON the exception is
        /// logged and false is returned, and any properties read before the failure stay set.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                JsonConvert.PopulateObject(objectString, this);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        #endregion
    }
}
