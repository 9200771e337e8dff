/*
 * Holds one report widget's settings and turns them into JSON and back with Newtonsoft.Json, as an
 * IConfigExtended. Serialize writes this object's public properties; Deserialize parses into a
 * fresh instance and copies each setting onto this one, returning whether that worked. Through
 * IConfig the object reports the fixed key "ReportWidgetConfig", while SecondaryId carries its own
 * Guid as text.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class ReportWidgetConfig : IConfigExtended
    {
        #region Properties

        /// <summary>
        /// Starts as Guid.Empty, so a config never given an Id reports the empty Guid's text as
        /// SecondaryId.
        /// </summary>
        private Guid _id = Guid.Empty;

        public Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        private PermissionTypes _permissionType;

        public PermissionTypes PermissionType
        {
            get
            {
                return _permissionType;
            }
            set
            {
                _permissionType = value;
            }
        }

        private int _userId;

        public int UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
            }
        }

        private int _refreshRate;

        public int RefreshRate
        {
            get
            {
                return _refreshRate;
            }
            set
            {
                _refreshRate = value;
            }
        }

        private int _refreshDivider;

        public int RefreshDivider
        {
            get
            {
                return _refreshDivider;
            }
            set
            {
                _refreshDivider = value;
            }
        }

        private int _reportType;

        public int ReportType
        {
            get
            {
                return _reportType;
            }
            set
            {
                _reportType = value;
            }
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        private string _dynamicReportDataGuid;

        public string DynamicReportDataGuid
        {
            get { return _dynamicReportDataGuid; }
            set { _dynamicReportDataGuid = value; }
        }

        private string _gridLayout;
        public string GridLayout
        {
            get
            {
                return _gridLayout;
            }

            set
            {
                _gridLayout = value;
            }
        }

        #endregion

        #region IConfigExtended Members

        public string SecondaryId
        {
            get { return this._id.ToString(); }
        }

        #endregion

        #region IConfig Members

        /// <summary>
        /// Explicit implementation: through an IConfig reference Id is the fixed type name, while
        /// through the class it is the Guid.
        /// </summary>
        string IConfig.Id
        {
            get { return "ReportWidgetConfig"; }
        }
        #endregion

        #region CTOR

        /// <summary>
        /// RefreshDivider is the only setting given a non-default start value; Newtonsoft builds
        /// instances through this constructor, so JSON lacking RefreshDivider still yields 60.
        /// </summary>
        public ReportWidgetConfig()
        {
            _refreshDivider = 60;
        }
        #endregion

        #region IConfig Members

        public string Serialize()
        {
            if (this == null)
            {
                return "";
            }

            // SecondaryId is public and readable, so it is written into the JSON too; on reading
            // it has no setter and is not restored.
            string jsonString =
                Newtonsoft.Json.JsonConvert.SerializeObject(this);

            return jsonString;
        }

        #endregion

        #region IConfig Members

        /// <summary>
        /// Example: "{\"RefreshRate\":5}" gives a loaded instance with RefreshRate 5,
        /// RefreshDivider 60 from the constructor and Id Guid.Empty, and all three overwrite the
        /// current values.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            ReportWidgetConfig _loadedConfig;

            // Any exception from parsing, such as malformed JSON, returns false before any field
            // of this object is touched.
            try
            {
                _loadedConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<ReportWidgetConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            // Text that parses to a JSON null gives a null instance and returns false, again
            // leaving this object unchanged.
            if (_loadedConfig != null)
            {
                // Settings are copied one by one, so a property added to the class is not restored
                // unless a line for it is added here.
                this.Id = _loadedConfig.Id;
                this.UserId = _loadedConfig.UserId;
                this.PermissionType = _loadedConfig.PermissionType;
                this.RefreshRate = _loadedConfig.RefreshRate;
                this.RefreshDivider = _loadedConfig.RefreshDivider;
                this.ReportType = _loadedConfig.ReportType;
                this.Description = _loadedConfig.Description;

                this.DynamicReportDataGuid = _loadedConfig.DynamicReportDataGuid;
                this.GridLayout = _loadedConfig.GridLayout;

                return true;
            }
            else
            {
                return false;
            }

        }
        #endregion
    }
}
