/*
 * Holds one configurable row of a pizza config: the item it points to, two descriptions, a price
 * and a numeric type. Change tracking hashes all seven values in the constructor and compares that
 * hash with a fresh one in HasChanges, so only edits made after construction count.
 */
using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// One row of a pizza config, linked to it by PizzaConfigId.
    /// </summary>
    public class PizzaConfigItemBE
    {
        /// <summary>
        /// Holds the hash of the all-default state, because the constructor runs before any
        /// property is set; an object filled in through its setters therefore reports changes at
        /// once.
        /// </summary>
        private int _initialHashCode;
        private int _id;
        private int _pizzaConfigId;
        private string _itemKeyId;
        private string _itemDescription;
        private string _description;
        private decimal _price;
        private int _type;

        public PizzaConfigItemBE()
        {
            _initialHashCode = ComputeStateHash();
        }


        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public int PizzaConfigId
        {
            get { return _pizzaConfigId; }
            set { _pizzaConfigId = value; }
        }

        public string ItemKeyId
        {
            get { return _itemKeyId; }
            set { _itemKeyId = value; }
        }

        public string ItemDescription
        {
            get { return _itemDescription; }
            set { _itemDescription = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public decimal Price
        {
            get { return _price; }
            set { _price = value; }
        }

        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Shallow copy with the same stored starting hash.
        /// </summary>
        public PizzaConfigItemBE Clone()
        {
            return (PizzaConfigItemBE)MemberwiseClone();
        }

        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;

            return false;
        }

        private int ComputeStateHash()
        {
            // unchecked lets the running total wrap on overflow instead of throwing.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + _id;
                hash = hash * 31 + _pizzaConfigId;
                hash = hash * 31 + (_itemKeyId == null ? 0 : _itemKeyId.GetHashCode());
                hash = hash * 31 + (_itemDescription == null ? 0 : _itemDescription.GetHashCode());
                hash = hash * 31 + (_description == null ? 0 : _description.GetHashCode());
                // Decimal hashing follows decimal equality, so 1.0m and 1.00m hash alike and a
                // change only to the scale of Price goes unnoticed.
                hash = hash * 31 + _price.GetHashCode();
                hash = hash * 31 + _type;
                return hash;
            }
        }

    }
}
