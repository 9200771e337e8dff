/*
 * Status form of the scheduler CRM entity, adding a shallow field-by-field copy method.
 */
namespace RalnoRa.Entities
{
    public class SchedulerCrmStatusesBE : SchedulerCrmBE
    {
        public SchedulerCrmStatusesBE Clone()
        {
            var _copy = new SchedulerCrmStatusesBE();
            return (SchedulerCrmStatusesBE)MemberwiseClone();
        }
    }
}
