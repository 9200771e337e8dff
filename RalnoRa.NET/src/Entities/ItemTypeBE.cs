using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Item type as an id and description pair.
    /// </summary>
    public class ItemTypeBE
    {
        /// <summary>
        /// The item types that are told apart by number (ItemBE.ItemType), with the numbers of
        /// RalnoRa.Utils.ItemType (Service, ShipmentCosts).
        /// </summary>
        public enum ItemTypeEnum
        {
            Service = 5,
            Freight = 10
        }

        private int _initialHashCode;
        private int _id;
        private string _description;

        public ItemTypeBE(int Id, string Description)
        {
            _id = Id;
            _description = Description;
        }

        public ItemTypeBE()
        {
            // Only the parameterless constructor records the starting hash; the other leaves it at
            // zero.
            _initialHashCode = ComputeStateHash();
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Shallow copy; strings are shared, which is harmless since they cannot change.
        /// </summary>
        public ItemTypeBE Clone()
        {
            return (ItemTypeBE)MemberwiseClone();
        }

        /// <summary>
        /// Compares the hash of the field values taken at construction with the current one.
        /// </summary>
        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;

            return false;
        }

        private int ComputeStateHash()
        {
            return Hash.OfValues(_id, _description);
        }
    }
}
