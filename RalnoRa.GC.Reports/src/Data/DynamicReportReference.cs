/*
 * A plain holder for one row of the dynamicreportreference table: the report that refers, the
 * report it refers to, and the report type stored with the link. GetAllReferences in the generic
 * provider fills it from a data row.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Data
{
    /// <summary>
    /// Object to hold a dynamic report reference record
    /// </summary>
    public class DynamicReportReference
    {
        /// <summary>
        /// When GetAllReferences finds a NULL column, the matching field keeps the default set
        /// here; for the report type that is the enum's zero value.
        /// </summary>
        private Guid _dynamicReportGuid = new Guid();
        private Guid _referenceGuid = new Guid();
        private GCReportType _reportType = new GCReportType();

        public Guid DynamicReportGuid
        {
            get
            {
                return _dynamicReportGuid;
            }
            set
            {
                _dynamicReportGuid = value;
            }
        }

        public Guid ReferenceGuid
        {
            get
            {
                return _referenceGuid;
            }
            set
            {
                _referenceGuid = value;
            }
        }

        public GCReportType ReportType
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
    }
}
