using System.ComponentModel.Composition;

using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// Exported through MEF, so each implementer is discoverable and builds a report's menu group.
    /// </summary>
    [InheritedExport(typeof(IReportMenu))]
    public interface IReportMenu
    {
        MenuGroup GetMenuOptions(ReportBase report, string viewId);
    }
}
