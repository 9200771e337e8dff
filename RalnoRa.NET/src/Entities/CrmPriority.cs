/*
 * Holds a CRM priority's id and text and reports whether they differ from their default state. It
 * does this by comparing a hash taken in the constructor with a fresh one.
 */
namespace RalnoRa.Entities
{
    public class CrmPriority
    {
        int _initialHashCode;
        int _id;
        string _priority;

        public CrmPriority()
        {
            _initialHashCode = ComputeStateHash();
        }

        public int Id { get { return _id; } set { _id = value; } }
        public string Priority { get { return _priority; } set { _priority = value; } }

        public CrmPriority Clone()
        {
            return (CrmPriority)MemberwiseClone();
        }
        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;

            return false;
        }

        /// <summary>
        /// With default fields, id 0 and null text hash to 0. Id 5 with null text gives 5 * 397 =
        /// 1985, so HasChanges returns true.
        /// </summary>
        private int ComputeStateHash()
        {
            unchecked
            {
                return (_id * 397) ^ (_priority == null ? 0 : _priority.GetHashCode());
            }
        }
    }
}
