/*
 * Describes a stored dynamic report: its identity, name, description, report data string,
 * read-only type, owning user and permission groups.
 */
using System;
using System.Collections.Generic;

using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Reports.Data
{
    public interface IDynamicReportProviderData
    {
        string Guid { get; set; }

        string Name { get; set; }

        string Description { get; set; }

        string ReportData { get; set; }

        int ReportType { get; }

        int UserId { get; set; }

        int PermissionType { get; set; }

        List<UserGroupBE> PermissionGroups { get; set; }
    }
}
