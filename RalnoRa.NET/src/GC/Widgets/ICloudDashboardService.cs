/*
 * Fetches a cloud dashboard by user id or by dashboard id, lists all dashboards, and fetches
 * widgets by id.
 */
using System.Collections.Generic;

namespace RalnoRa.GC.Widgets
{
	public interface ICloudDashboardService
	{
		CloudDashboard GetCloudDashboard(int userId);
		CloudDashboard GetCloudDashboard(string dashboardId);
		List<CloudDashboard> GetDashboards();
		ICloudWidget GetWidget(string id);
	}
}
