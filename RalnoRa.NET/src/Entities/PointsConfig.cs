/*
 * Holds one points rule: its identity, list order, description, active date window, criteria
 * object and flags for cumulation and decimal points. Attributes mark which properties show in
 * lists and quick searches, their column widths and localized names, and which synchronizer
 * handles the type. The read-only holder properties turn Active and the dates into display
 * strings. Clone gives a shallow copy.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(RalnoRa.DataSync.Syncers.PointsConfigSynchronizer))]
    [ClassTranslation(0x9035)]
    public class PointsConfig
    {
        /// <summary>
        /// Each new instance gets a fresh Guid as its Id, and decimal points are off unless set
        /// later.
        /// </summary>
        public PointsConfig()
        {
            Id = Guid.NewGuid();
            AllowDecimalPoints = false;
        }


        [Browsable(false)]
        public System.Guid Id { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100.0)]
        [DisplayNameLocalized(0x9036, null)]
        public int Order { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(250.0)]
        [DisplayNameLocalized(0x9037, null)]
        public string Description { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool IsPreCompiled { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public string PreCompiledType { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100.0)]
        [DisplayNameLocalized(0x9038, null)]
        public DateTime StartDate { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100.0)]
        [DisplayNameLocalized(0x9039, null)]
        public DateTime EndDate { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public IPointsCriteria Criteria { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(50.0)]
        [DisplayNameLocalized(0x903a, null)]
        public bool Active { get; set; }

        public string ActiveHolder
        {
            get
            {
                // Active maps to one of two translated texts taken from the language table.
                return Active ? Language.Translate(22) : Language.Translate(23);
            }
        }

        public string StartDateHolder
        {
            get
            {
                // Minutes precision with a 24-hour clock, e.g. 2:05 PM shows as 14:05 after the
                // date.
                return StartDate.ToString("yyyy-MM-dd HH:mm");
            }
        }

        public string EndDateHolder
        {
            get
            {
                return EndDate.ToString("yyyy-MM-dd HH:mm");
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool Cumulative { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public PointsConfigCriteriaType CriteriaType { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool AllowDecimalPoints { get; set; }

        public PointsConfig Clone()
        {
            // Shallow copy: the clone keeps the same Id and shares the same Criteria object, so
            // changes to that object show through both copies.
            return (PointsConfig)this.MemberwiseClone();
        }
    }
}
