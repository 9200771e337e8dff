namespace RalnoRa.Entities
{
    /// <summary>
    /// A CRM state entry. HasChanges compares the current hash code against the one taken at
    /// construction.
    /// </summary>
    public class CrmState
    {
        int _initialHashCode;
        int _id;
        string _state;

        public CrmState()
        {
            // Captured before any property is set, so it reflects the object in its
            // just-constructed state.
            _initialHashCode = GetHashCode();
        }

        public int Id { get { return _id; } set { _id = value; } }
        public string State { get { return _state; } set { _state = value; } }

        /// <summary>
        /// Copies the captured hash too, so the clone is compared against the source's
        /// construction-time value.
        /// </summary>
        public CrmState Clone()
        {
            return (CrmState)MemberwiseClone();
        }
        public bool HasChanges()
        {
            if (_initialHashCode != GetHashCode())
                return true;

            return false;
        }
    }
}
