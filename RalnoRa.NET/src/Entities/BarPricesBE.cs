/*
 * Links a bar to a price by id and reports whether its ids differ from their state at construction
 * by comparing hashes of the three fields.
 */
using RalnoRa.DataSync;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(BarPricesSynchronizer))]
    public class BarPricesBE
    {
        private int _initialHashCode;
        public BarPricesBE()
        {
            // The hash is taken while every field is still 0, giving 506447, so HasChanges
            // compares against that all-zero state and not against values assigned later.
            _initialHashCode = ComputeStateHash();
        }
        #region Properties

        public int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public int PriceId
        {
            get { return this._priceId; }
            set { this._priceId = value; }
        }


        #endregion Properties

        #region Variables

        private int _id;
        private int _barId;
        private int _priceId;

        #endregion Variables

        public BarPricesBE Clone()
        {
            // Makes a shallow copy that also copies _initialHashCode, so the clone compares
            // against the same baseline as the original.
            return (BarPricesBE)this.MemberwiseClone();
        }

        /// <summary>
        /// Compares against the hash taken at construction. The hash is computed from the
        /// field values, so the comparison reflects edits to them.
        /// </summary>
        public bool HasChanges()
        {
            if (this._initialHashCode != this.ComputeStateHash())
                return true;
            else
                return false;
        }

        private int ComputeStateHash()
        {
            unchecked
            {
                int hash = 17;
                // Example: Id 1, bar 0 and price 2 give 17*31+1=528, then 528*31+0=16368, then
                // 16368*31+2=507410. The unchecked block lets large ids wrap around instead of
                // throwing.
                hash = hash * 31 + this._id;
                hash = hash * 31 + this._barId;
                hash = hash * 31 + this._priceId;
                return hash;
            }
        }
    }
}
