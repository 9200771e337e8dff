using System.ComponentModel.Composition;

using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Reports.Extendable
{
    /// <summary>
    /// InheritedExport makes MEF discover every class that implements this interface as a report
    /// plugin.
    /// </summary>
    [InheritedExport(typeof(IReportPlugin))]
    public interface IReportPlugin
    {
        /// <summary>
        /// Tells the host which application may load the report this plugin provides.
        /// </summary>
        ReportPluginTarget RunsOn { get; }

        ReportBase GetReportBase();
    }

    public enum ReportPluginTarget
    {
        /// <summary>
        /// Running only on XRest APP
        /// </summary>
        XRest = 0,

        /// <summary>
        /// Running only in XDGC
        /// </summary>
        XDGC = 1,

        /// <summary>
        /// Running on ever APP
        /// </summary>
        All = 2
    }
}
