using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// One row of a pizza config, linked to it by PizzaConfigId.
    /// </summary>
    public class PizzaConfigItemBE
    {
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
            _initialHashCode = GetHashCode();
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
            if (_initialHashCode != GetHashCode())
                return true;

            return false;
        }

    }
}
