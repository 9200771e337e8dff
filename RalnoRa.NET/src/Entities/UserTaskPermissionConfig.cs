namespace RalnoRa.Entities
{
    using RalnoRa.Utils;

    /// <summary>
    /// What one user may do with one task resource (a row of usertaskpermission).
    /// </summary>
    public class UserTaskPermissionConfig
    {
        public int UserId { get; set; }
        public int TaskResourceId { get; set; }
        public UserTaskPermission Permission { get; set; }
    }
}
