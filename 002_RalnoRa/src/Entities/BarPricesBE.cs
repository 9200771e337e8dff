using RalnoRa.DataSync;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(BarPricesSynchronizer))]
    public class BarPricesBE
    {
        private int _initialHashCode;
        /// <summary>
        /// Records the starting hash so HasChanges can detect edits.
        /// </summary>
        public BarPricesBE()
        {
            _initialHashCode = GetHashCode();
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
            return (BarPricesBE)this.MemberwiseClone();
        }

        /// <summary>
        /// Compares against the hash taken at construction. GetHashCode is not overridden here, so
        /// the comparison depends on the default object hash rather than on the field values.
        /// </summary>
        public bool HasChanges()
        {
            if (this._initialHashCode != this.GetHashCode())
                return true;
            else
                return false;
        }
    }
}
