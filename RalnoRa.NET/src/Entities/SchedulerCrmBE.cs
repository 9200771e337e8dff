/*
 * Abstract base entity holding the scheduler id, color, display name and CRM id shared by the CRM
 * category and status types, with each property reading and writing its field unchecked.
 */
namespace RalnoRa.Entities
{
    public abstract class SchedulerCrmBE
    {
        private int _schedulerId;
        private string _color;
        private string _displayName;
        private int _crmId;

        #region BusinessEntity Properties

        public int SchedulerId { get => _schedulerId; set => _schedulerId = value; }

        public string Color { get => _color; set => _color = value; }

        public string DisplayName { get => _displayName; set => _displayName = value; }

        public int CrmId { get => _crmId; set => _crmId = value; }

        #endregion BusinessEntity Properties
    }
}
