/*
 * Names a dashboard and holds its report widgets, which are hidden from property grids.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace RalnoRa.GC.Reports.Model
{
    public class DashboardData
	{
		public string Name { get; set; }

		[Browsable(false)]
		public List<ReportBase> ReportWidgets { get; set; }
    }
}
