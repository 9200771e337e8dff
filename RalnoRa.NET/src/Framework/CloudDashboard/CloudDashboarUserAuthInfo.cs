/*
 * A plain settable container for a user ID, hashed password and store ID.
 */
namespace RalnoRa.Framework.CloudDashboard
{
    public class CloudDashboarUserAuthInfo
    {
        public int UserId { get; set; }
        public string HashedPassword { get; set; }
        public int StoreId { get; set; }
    }
}
