/*
 * Collects menu groups for a report and view from every lazily created plugin in ReportPlugins,
 * skipping plugins that return null. If ReportPlugins is unset, the result is an empty MenuGroups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    public static class ReportExtensions
    {
        public static IEnumerable<Lazy<IReportMenu>> ReportPlugins;

        public static MenuGroups GetMenuOptions(ReportBase report, string viewId)
        {

            MenuGroups menuGroups = new MenuGroups();
            try
            {
                if (ReportPlugins != null)
                {
                    foreach (var plugin in ReportPlugins)
                    {
                        // Reading Value creates the plugin on first use. A throw here ends the
                        // loop, but groups added before it are still returned.
                        var menuGroup = plugin.Value.GetMenuOptions(report, viewId);
                        if (menuGroup != null)
                            menuGroups.Items.Add(menuGroup);
                    }

                }
            }
            catch
            {
                //Inside report interpreter
            }
            return menuGroups;
        }
    }

}
