/*
 * Tracks whether a task's identifier or name changed since construction by hashing those two
 * fields once in the constructor and comparing that snapshot with a fresh hash when HasChanges is
 * called.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Represents a Task data object.
    /// </summary>
    public class CRM_TaskBE
    {
        private int _initialHashCode;

        public CRM_TaskBE()
        {
            // The snapshot is taken while _id is 0 and _name is null, so values assigned later,
            // even by a loader, count as changes.
            _initialHashCode = ComputeStateHash();
        }

        #region properties

        private int _id;
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        #endregion properties

        public CRM_TaskBE Clone()
        {
            return (CRM_TaskBE)MemberwiseClone();
        }

        /// <summary>
        ///  Returns true if the objects hashcode has changed.
        /// </summary>
        ///
        /// <returns>
        /// Boolean.
        /// </returns>
        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;

            return false;
        }

        private int ComputeStateHash()
        {
            return Hash.OfValues(_id, _name);
        }
    }
}
