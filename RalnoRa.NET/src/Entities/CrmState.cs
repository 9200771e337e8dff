/*
 * Holds a CRM state's id and text and detects edits by comparing a hash taken in the constructor
 * with the current one.
 */
namespace RalnoRa.Entities
{
    public class CrmState
    {
        int _initialHashCode;
        int _id;
        string _state;

        public CrmState()
        {
            _initialHashCode = ComputeStateHash();
        }

        public int Id { get { return _id; } set { _id = value; } }
        public string State { get { return _state; } set { _state = value; } }

        public CrmState Clone()
        {
            return (CrmState)MemberwiseClone();
        }
        /// <summary>
        /// unchecked lets _id * 397 wrap on overflow instead of throwing. For example, id 2 with
        /// null state gives 794.
        /// </summary>
        private int ComputeStateHash()
        {
            return unchecked((_id * 397) ^ (_state == null ? 0 : _state.GetHashCode()));
        }

        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;

            return false;
        }
    }
}
