/*
 * Category form of the scheduler CRM entity, adding a shallow field-by-field copy method.
 */
namespace RalnoRa.Entities
{
    public class SchedulerCrmCategoriesBE : SchedulerCrmBE
    {
        public SchedulerCrmCategoriesBE Clone()
        {
            var _copy = new SchedulerCrmCategoriesBE();
            return (SchedulerCrmCategoriesBE)MemberwiseClone();
        }
    }
}
