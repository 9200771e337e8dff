/*
 * Warehouse record with an id, a description and four stock-handling flags, tagged with attributes
 * for data sync, translation, a unique key on Id and list display. Change tracking works by
 * hashing all six fields in the constructor and comparing that baseline with a fresh hash in
 * HasChanges. The baseline is taken while every field still has its default, so any value set
 * after construction, including by an object initializer or a JSON load, counts as a change.
 */
using RalnoRa.Utils;
using Newtonsoft.Json;
using RalnoRa.DataSync;

namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(WarehouseSynchronizer))]
    [ClassTranslation(31874)]
    [UniqueKeyId(new string[] { "Id" })]
    public class WarehouseBE : ExtendableObject
    {
        // Baseline for HasChanges; it is assigned only in the constructor and never refreshed, so
        // saving does not reset it.
        private int _initialHashCode;

        private int _id;

        private string _description;

        private bool _allowWarningMinStock;

        private bool _allowNegativeStock;

        private bool _showNegativeStockWarning;

        private bool _autoFillBatches;

        public WarehouseBE()
        {
            // At this point _id is 0, _description is null and every flag is false, so the
            // baseline is the hash of those defaults.
            this._initialHashCode = this.ComputeStateHash();
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(31872)]
        public int Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(200)]
        [DisplayNameLocalized(31873)]
        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }

        public bool AllowWarningMinStock
        {
            get
            {
                return this._allowWarningMinStock;
            }
            set
            {
                this._allowWarningMinStock = value;
            }
        }

        public bool AllowNegativeStock
        {
            get
            {
                return this._allowNegativeStock;
            }
            set
            {
                this._allowNegativeStock = value;
            }
        }

        public bool ShowNegativeStockWarning
        {
            get
            {
                return this._showNegativeStockWarning;
            }
            set
            {
                this._showNegativeStockWarning = value;
            }
        }

        public bool AutoFillBatches
        {
            get
            {
                return this._autoFillBatches;
            }
            set
            {
                this._autoFillBatches = value;
            }
        }

        public WarehouseBE Clone()
        {
            // MemberwiseClone copies every field, _initialHashCode included, so the clone is
            // checked against the same constructor baseline as its source rather than against its
            // own state at cloning time.
            return (WarehouseBE)MemberwiseClone();
        }

        // True only when the current hash of the fields differs from the value captured in the
        // constructor. Any change that leaves the hash equal reads as unchanged.
        public bool HasChanges()
        {
            if (this._initialHashCode != this.ComputeStateHash()) return true;
            return false;
        }

        // A field added to the class but not passed here goes unnoticed by HasChanges.
        private int ComputeStateHash()
        {
            return Hash.OfValues(_id, _description, _allowWarningMinStock, _allowNegativeStock, _showNegativeStockWarning,
                _autoFillBatches);
        }
    }
}
