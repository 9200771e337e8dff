namespace RalnoRa.Entities
{
    /// <summary>
    /// A category of appointments.
    /// </summary>
    public class SchedulerCategoryBE
    {
    }
}
