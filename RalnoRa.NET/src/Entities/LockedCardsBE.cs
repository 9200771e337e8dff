/*
 * Holds a locked card record that can tell whether it was edited: the constructor stores a hash of
 * Id, KeyId, Description and LockedDate, and HasChanges compares a fresh hash against it.
 * LockedDateHolder exposes LockedDate as fixed-format text.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(RalnoRa.DataSync.LockedCardsSynchronizer))]
    public class LockedCardsBE
    {
        #region Atributos
        private int _id;
        private string _keyId;
        private string _description;
        private DateTime _lockedDate;
        private int _initialHashCode = 0;
        private string _lockedDateHolder;
        #endregion

        #region Constructors
        public LockedCardsBE()
        {
            // All fields are still at their defaults here, so the baseline is the hash of an empty
            // record, with LockedDate at DateTime.MinValue.
            _initialHashCode = ComputeStateHash();
        }
        #endregion

        #region Properties
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string KeyId
        {
            get { return _keyId; }
            set { _keyId = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public DateTime LockedDate
        {
            get
            {
                return _lockedDate;
            }
            set
            {
                _lockedDate = value;
            }
        }
        /// <summary>
        /// Text form of LockedDate, written as dd-MM-yyyy, for example 05-03-2021. When set, text
        /// is read in that same form, and text that does not parse leaves LockedDate unchanged.
        /// </summary>
        public string LockedDateHolder
        {
            get
            {
                // Only the date part is written, so the time of day is lost, and reading the text
                // back through the setter gives midnight.
                return _lockedDate.ToString("dd-MM-yyyy");
            }
            set
            {
                DateTime date;
                if (DateTime.TryParseExact(value, "dd-MM-yyyy", null, System.Globalization.DateTimeStyles.None, out date))
                {
                    _lockedDate = date;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shallow copy. It also copies the captured initial hash.
        /// </summary>
        public LockedCardsBE Clone()
        {
            LockedCardsBE clone = (LockedCardsBE)this.MemberwiseClone();

            return clone;
        }

        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
            {
                return true;
            }
            return false;
        }

        private int ComputeStateHash()
        {
            // LockedDate is hashed with its time, so setting LockedDateHolder to the same day can
            // still count as a change, for example when the old value was 05-03-2021 at 14:30 and
            // the new one is midnight.
            return Hash.OfValues(_id, _keyId, _description, _lockedDate);
        }
        #endregion
    }
}
