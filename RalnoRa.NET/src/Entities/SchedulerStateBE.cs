namespace RalnoRa.Entities
{
    /// <summary>
    /// A state of appointments.
    /// </summary>
    public class SchedulerStateBE
    {
    }
}
