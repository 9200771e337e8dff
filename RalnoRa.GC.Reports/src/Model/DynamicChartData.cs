/*
 * Models a saved dynamic chart: its name, description, report data, owner id, permission type and
 * groups, plus a settings object that follows the chart's guid. Display attributes decide which
 * properties appear as selectable columns and which stay hidden. Settings-dependent members
 * (ribbon flag, selected report guid) fall back to fixed values when no settings object is
 * present. A second class carries one chart point as untyped argument, value and series.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Saved chart definition with owner and permission data, unique by Guid.
    /// </summary>
    [ClassTranslation(31824)]
    [DescriptionField("Name")]
    [UniqueKeyId(new[] { "Guid" })]
    public class DynamicChartData : DynamicReportBase
    {
        // Defaults to 0 until an owner is assigned.
        private int _userId = 0;
        private string _guid;
        private string _name;
        private string _reportData;
        private string _description;
        private int _permissionType;
        private DynamicChartSettings _settings;
        // Starts as an empty list; the setter replaces it by reference, so a null assignment is
        // kept as null.
        private List<UserGroupBE> _permissionGroups = new List<UserGroupBE>();

        // The guid is set before the settings exist, so it is passed explicitly; afterwards the
        // Guid setter keeps the settings in step.
        public DynamicChartData()
        {
            Guid = System.Guid.NewGuid().ToString();
            _settings = new DynamicChartSettings(Guid);
        }

        [Browsable(false)]
        public override string Guid
        {
            get { return _guid; }
            set
            {
                // During construction _settings is still null here, so the sync below is skipped;
                // it also stays skipped if SettingsEntity was set to null.
                _guid = value;
                if (_settings != null)
                {
                    _settings.DynamicChartGuid = value;
                }
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.ColumnSelector)]
        [DisplayNameLocalized(31236)]
        [ColumnWidth(200)]
        public override string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [Browsable(false)]
        public override string ReportData
        {
            get { return _reportData; }
            set { _reportData = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.ColumnSelector)]
        [DisplayNameLocalized(31072)]
        [ColumnWidth(400)]
        public override string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        // Assigning a settings object does not copy Guid into it; only later Guid assignments do.
        [Browsable(false)]
        public DynamicChartSettings SettingsEntity
        {
            get { return _settings; }
            set { _settings = value; }
        }

        // Fixed for this class, so every instance reports the dynamic chart type.
        [Browsable(false)]
        public override int ReportType => (int)GCReportType.DynamicChart;

        [DisplayNameLocalized(31782)]
        public override int PermissionType
        {
            get { return _permissionType; }
            set { _permissionType = value; }
        }

        [Browsable(false)]
        public override int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        [Browsable(false)]
        public bool AddToRibbon
        {
            // With no settings the chart is shown in the ribbon.
            get { return _settings == null || _settings.AddToRibbon; }
        }

        [Browsable(false)]
        [JsonIgnore]
        public string MenuGuid
        {
            // Builds a compact menu id from the guid: base64 without padding, with '/' and '+'
            // replaced by words. An unparsable guid gives the id of Guid.Empty, so such charts all
            // share one menu id.
            get
            {
                System.Guid newGuid = System.Guid.Empty;
                System.Guid.TryParse(_guid, out newGuid);
                // A guid is 16 bytes, which base64 encodes as 24 characters ending in "==", so the
                // trimmed id is 22 characters before the word replacements make it longer.
                return System.Convert.ToBase64String(newGuid.ToByteArray()).Trim('=').Replace("/", "separator").Replace("+", "plus");
            }
        }

        // Reads through to the settings, giving an empty string rather than null when none exist.
        public string SelectedDynamicReportGuid
        {
            get
            {
                if (_settings != null)
                {
                    return _settings.DynamicReportGuid;
                }
                return string.Empty;
            }
        }

        [Browsable(false)]
        public override List<UserGroupBE> PermissionGroups
        {
            get
            {
                return _permissionGroups;
            }
            set
            {
                _permissionGroups = value;
            }
        }
    }

    /// <summary>
    /// Properties are object-typed, so any argument, value or series type is accepted without
    /// conversion.
    /// </summary>
    public class DynamicChartReportData
    {
        public object Argument { get; set; }
        public object Value { get; set; }
        public object Serie { get; set; }
    }
}
