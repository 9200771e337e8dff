/*
 * Flattens a menu item into the lowercase properties used in JSON: plu, family, title,
 * description, price, menuRelation, tax and auxPrice. It also keeps a reference to the source
 * ItemBE. The only constructor fills everything except referencePrice and auxPrice, which stay
 * false and 0 until set.
 */
namespace RalnoRa.Entities.AirMenu
{
    public class AmJSONItem
    {
        private string _plu;
        private string _title;
        private string _description;
        private int _family;
        private decimal _price;
        private string _menuRelation;
        private decimal _tax;
        private decimal _auxPrice;
        /// <summary>
        /// Reached only through the Item property, whose setter is internal, so outside the
        /// assembly only the constructor can supply it.
        /// </summary>
        private ItemBE _item;

        public string plu
        {
            get
            {
                return _plu;
            }
            set
            {
                _plu = value;
            }
        }

        public int family
        {
            get
            {
                return _family;
            }
            set
            {
                _family = value;
            }
        }

        public string title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public decimal price
        {
            get => _price;
            set => _price = value;
        }

        /// <summary>
        /// Not set by the constructor, so it stays false unless a caller sets it.
        /// </summary>
        public bool referencePrice { get; set; }

        public string menuRelation
        {
            get
            {
                return _menuRelation;
            }
            set
            {
                _menuRelation = value;
            }
        }

        public decimal tax
        {
            get
            {
                return _tax;
            }
            set
            {
                _tax = value;
            }
        }

        /// <summary>
        /// Not set by the constructor, so it stays 0 unless a caller sets it.
        /// </summary>
        public decimal auxPrice
        {
            get
            {
                return _auxPrice;
            }
            set
            {
                _auxPrice = value;
            }
        }

        /// <summary>
        /// Original item. Do not use in serialization.
        /// </summary>
        public ItemBE Item { get => _item; internal set => _item = value; }

        /// <summary>
        /// mParent is stored as the family value, so it should be the parent family's id. The item
        /// argument is stored as is, and null is accepted.
        /// </summary>
        public AmJSONItem(string mPlu, int mParent, string mTitle, string mDescription, decimal mPrice, string menuRelation, decimal tax, ItemBE item)
        {
            _plu = mPlu;
            _family = mParent;
            _title = mTitle;
            _description = mDescription;
            _price = mPrice;
            _menuRelation = menuRelation;
            _tax = tax;
            _item = item;
        }
    }
}
