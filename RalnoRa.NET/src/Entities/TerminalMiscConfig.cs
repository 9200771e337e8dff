/*
 * Serializes itself whole to JSON and reads back with PopulateObject, so an existing instance is
 * filled in place.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using RalnoRa.Utils;

    /// <summary>
    /// Terminal settings kept as one JSON config, with SecondaryId set to the terminal id.
    /// </summary>
    public class TerminalMiscConfig : IConfig
    {
        public TerminalMiscConfig()
        {
            // The list is created here, so a config whose JSON lacks it still has an empty list.
            // Newtonsoft adds JSON items to an existing list rather than replacing it, so
            // populating an instance that already has entries appends to them.
            PriceTablePrioritiesList = new List<PriceTablePriorities>();
        }

        public bool HideCashierOpeningValue { get; set; }
        public List<PriceTablePriorities> PriceTablePrioritiesList { get; set; }
        public bool ExcludeResourcesFromBackup { get; set; }
        public string ExportSAFTPath { get; set; }

        #region IConfig Members

        /// <summary>
        /// Id is fixed and read-only, so it is written to the JSON but never read back. SecondaryId
        /// is written and read like the settings.
        /// </summary>
        public string Id
        {
            get { return "TerminalMiscConfig"; }
        }

        public string SecondaryId { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public bool Deserialize(string objectString)
        {
            try
            {
                // Properties missing from the JSON keep their current values. A parse error is
                // logged and gives false.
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

        public int DokTotalPrinter { get; set; }
        public string TerminalAplicationSeriesCriteria { get; set; }
    }
}
