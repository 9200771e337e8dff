/*
 * Keeps one card-number and employee pairing with a sync timestamp, and reports whether its
 * tracked fields differ from their values at construction. The constructor stores a hash of
 * CardNumber, EmployeeId and SyncStamp; HasChanges recomputes it and compares. Id and
 * EmployeeDescriptionHolder are not part of the hash, so changing them alone is not reported.
 */
using System;

namespace RalnoRa.Entities
{
    public class CloakRoomBE
    {
        private int _initialHashCode;

        public CloakRoomBE()
        {
            // Runs before any property is set, so the baseline is the hash of the defaults:
            // 17*31=527, 527*31=16337, 16337*31=506447, plus the hash of default(DateTime).
            _initialHashCode = ComputeStateHash();
        }

        private int _id;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private int _cardNumber;

        public int CardNumber
        {
            get { return _cardNumber; }
            set { _cardNumber = value; }
        }

        private int _employeeId;

        public int EmployeeId
        {
            get { return _employeeId; }
            set { _employeeId = value; }
        }

        private DateTime _syncStamp;

        public DateTime SyncStamp
        {
            get { return _syncStamp; }
            set { _syncStamp = value; }
        }
        private string _employeeDescriptionHolder;

        public string EmployeeDescriptionHolder
        {
            get { return _employeeDescriptionHolder; }
            set { _employeeDescriptionHolder = value; }
        }      

        /// <summary>
        /// Derived from SyncStamp as a 24-hour "HH:mm" string, for example 14:05; the setter
        /// discards the value so a binding can write without effect.
        /// </summary>
        public string TimeHolder
        {
            get { return _syncStamp.ToString("HH:mm"); }
            set { return; }
        }

        /// <summary>
        /// MemberwiseClone also copies _initialHashCode, so the copy measures its changes against
        /// the original object's construction baseline, not its own state at cloning time.
        /// </summary>
        public CloakRoomBE Clone()
        {
            return (CloakRoomBE)this.MemberwiseClone();
        }

        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;
            else
                return false;
        }

        private int ComputeStateHash()
        {
            // unchecked lets the multiply-and-add wrap around on overflow instead of throwing in a
            // checked build context.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + _cardNumber;
                hash = hash * 31 + _employeeId;
                hash = hash * 31 + _syncStamp.GetHashCode();
                return hash;
            }
        }
    }
}
