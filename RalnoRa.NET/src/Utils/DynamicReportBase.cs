using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A stored user-defined report or chart: its definition (ReportData, serialized by the
    /// subclass) with the owner and who else may open it. The report library's provider stores
    /// and reads these through the Get/SaveReports delegates, which also carry it as is (its
    /// portable form, with a chart's settings as JSON in ExtraData).
    /// </summary>
    public class DynamicReportBase
    {
        public virtual string Guid { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        public virtual string ReportData { get; set; }

        public virtual int ReportType { get; set; }

        /// <summary>
        /// Id of the user who owns the report.
        /// </summary>
        public virtual int UserId { get; set; }

        /// <summary>
        /// Who besides the owner may use it; PermissionGroups lists the groups when the type
        /// names groups.
        /// </summary>
        public virtual int PermissionType { get; set; }

        public virtual List<UserGroupBE> PermissionGroups { get; set; }

        /// <summary>
        /// Data that travels with the report outside its definition (a chart's settings as JSON).
        /// </summary>
        public virtual string ExtraData { get; set; }
    }
}
