/*
 * Mutable dashboard record: string Guid, name, description, configuration text, user id,
 * permission type, ribbon flag and thumbnail.
 */
namespace RalnoRa.Data
{
    public interface IDynamicDashboardProviderData
    {
        string Guid { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string DashboardConfig { get; set; }
        int UserId { get; set; }
        int PermissionType { get; set; }
        bool AddToRibbon { get; set; }
        string Thumbnail { get; set; }
    }
}
