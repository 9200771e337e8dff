/*
 * Describes a saved dynamic report: its identity, owner, permissions, and a configuration object
 * that TypeName reads and writes through. While a Report is attached, ReportData gives that
 * report's data serialized with Newtonsoft.Json; otherwise it gives the stored string. Clone
 * copies the object shallowly but gives the copy its own configuration.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    public class ExtraTablesDynamicReport : DynamicReportBase
    {
        #region Declarations

        private int _userId;

        private string _guid;

        private string _name;

        private string _description;

        private int _permissionType;

        private DynamicReport _report;

        private string _reportData;

        private ExtraTablesDynamicReportConfig _configuration;

        private List<UserGroupBE> _permissionGroups = new List<UserGroupBE>();

        #endregion

        #region Builder

        public ExtraTablesDynamicReport()
        {
            // Configuration is created here because TypeName reads and writes through it; if null
            // is assigned to Configuration later, TypeName throws NullReferenceException.
            Configuration = new ExtraTablesDynamicReportConfig();
        }

        #endregion

        #region Atributes

        public override string Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public override string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public override string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string TypeName
        {
            get
            {
                return _configuration.TypeName;
            }
            set
            {
                _configuration.TypeName = value;
            }
        }

        /// <summary>
        /// Report is JsonIgnore, so its content reaches JSON only through ReportData.
        /// </summary>
        [JsonIgnore]
        public DynamicReport Report
        {
            get { return _report; }
            set { _report = value; }
        }

        public override string ReportData
        {
            get
            {
                // While a report is attached, its Data is serialized on every read and the value
                // given to the setter is not returned; setting Report to null makes the stored
                // string visible again.
                if (_report != null)
                {
                    return JsonConvert.SerializeObject(_report.Data);
                }

                return _reportData;
            }
            set { _reportData = value; }
        }

        [Browsable(false)]
        public override int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        [Browsable(false)]
        public override int ReportType
        {
            // Fixed for this class: the enum member cast to int, with no setter.
            get
            {
                return (int)GCReportType.ExtraTablesDynamicReport;
            }
        }

        [DisplayNameLocalized(31782)]
        public override int PermissionType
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

        public ExtraTablesDynamicReportConfig Configuration
        {
            get
            {
                return _configuration;
            }
            set
            {
                _configuration = value;
            }
        }

        [Browsable(false)]
        public override List<UserGroupBE> PermissionGroups
        {
            get { return _permissionGroups; }
            set { _permissionGroups = value; }
        }

        #endregion

        #region Clone

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so Report and the PermissionGroups list stay
        /// shared with the original. Only Configuration gets its own copy, and it must not be null
        /// when Clone is called.
        /// </summary>
        public ExtraTablesDynamicReport Clone()
        {
            ExtraTablesDynamicReport clone = (ExtraTablesDynamicReport)MemberwiseClone();

            clone.Configuration = clone.Configuration.Clone();

            return clone;
        }

        #endregion
    }
}
